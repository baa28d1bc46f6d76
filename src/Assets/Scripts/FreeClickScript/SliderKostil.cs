/*
 * Hides the slider's "Fill Area" child while the value is below 0.02 and shows it otherwise. The
 * listener is added while the component is enabled and removed when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderKostil : MonoBehaviour
{

    // Use this for initialization
    void OnEnable()
    {
        var fillArea = transform.FindChild("Fill Area");
        Slider slider = GetComponent<Slider>();
        slider.onValueChanged.AddListener((val) => {
            // Visibility changes only when the value changes, not when the component is enabled.
            // For example, 0.01 hides the fill, and 0.02 or more shows it.
            if(val < 0.02f)
            {
                fillArea.gameObject.SetActive(false);
            }
            else
            {
                fillArea.gameObject.SetActive(true);
            }
        });
    }

    void OnDisable()
    {
        Slider slider = GetComponent<Slider>();
        // This clears every listener added at runtime, not only the one from OnEnable.
        slider.onValueChanged.RemoveAllListeners();
    }
}
