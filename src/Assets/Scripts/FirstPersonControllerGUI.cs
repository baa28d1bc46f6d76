/*
 * Shows the player canvas while this component is enabled, and hides it along with the joystick
 * and look images when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstPersonControllerGUI : MonoBehaviour {

    public Image joystick;
    public Image lookImage;
    public GameObject playerCanvas;

    void OnEnable()
    {
        ChangeGUI(true);

    }
    void OnDisable()
    {
        ChangeGUI(false);
        joystick.enabled = false;
        lookImage.enabled = false;
    }

    void ChangeGUI(bool changeToState)
    {
        // The canvas is optional; without one only the images change.
        if (playerCanvas)
        {
            playerCanvas.SetActive(changeToState);
        }
    }
}
