/*
 * Charges 200 gold for a rescue. When enabled, the call button is interactable only if gold
 * exceeds 200.
 */
using UnityEngine;
using UnityEngine.UI;

public class RescueLogic : MonoBehaviour {

    public Button callButton;

    void OnEnable()
    {
        callButton.interactable = PlayerData.Gold > 200;
    }

    public void PayForRescue()
    {
        PlayerData.Gold -= 200;
    }
}
