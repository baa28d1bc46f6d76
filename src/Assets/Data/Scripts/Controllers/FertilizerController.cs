/*
 * Lets a UI button switch the fertilizer instrument's trigger collider on and off. On start it
 * gets the fertilizer instrument from the fields controller, keeps one of its trigger colliders,
 * disables it and registers the button handler. Each click then toggles the trigger one frame
 * later and swaps the button sprite to match.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FertilizerController : MonoBehaviour {
    const string FERTILIZE_ANIM_STATE = "Active";
    public Sprite workState;
    public Sprite driveState;

    Button fertilizerButton;
    TraktorInstrument fertilizerInstrument;
    Collider fertilizeTrigger;

    // Use this for initialization
    void Start () {
        //get fertilizer trigger
        fertilizerInstrument = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Fertilizer);
        // If more than one collider is a trigger, the last one found is kept.
        foreach (var findedCollider in fertilizerInstrument.transform.GetComponents<Collider>())
        {
            if (findedCollider.isTrigger)
            {
                fertilizeTrigger = findedCollider;
            }
        }

        //enable of disable fertilizing
        fertilizeTrigger.enabled = false;
        fertilizerButton = GameManager.instance.individualFertilizerGUI.Find("FertilizeButton").GetComponent<Button>();

        fertilizerButton.onClick.AddListener(FertilizerButtonHandler);
    }

    void FertilizerButtonHandler()
    {
        StartCoroutine(SetTrigger());
    }

    IEnumerator SetTrigger()
    {
        // Waits one frame before toggling the trigger.
        yield return null;
        fertilizeTrigger.enabled = !fertilizeTrigger.enabled;
        // The sprite follows the new state: workState while the trigger is disabled, driveState
        // while it is enabled.
        if (!fertilizeTrigger.enabled)
        {
            fertilizerButton.image.overrideSprite = workState;
        }
        else
        {
            fertilizerButton.image.overrideSprite = driveState;
        }
    }

}
