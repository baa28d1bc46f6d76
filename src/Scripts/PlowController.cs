/*
 * Drives the plow's "Active" animator bool from a GUI button and keeps the button sprite in step
 * with it. Start finds the plow instrument, its Animator and the PlowButton under the plow GUI. It
 * also subscribes to the fields controller's TrailerUnpluged event.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlowController : MonoBehaviour {
    const string PLOW_ANIM_STATE = "Active";
    public Sprite workState;
    public Sprite driveState;
    private Button plowButton;
    private TraktorInstrument plowInstrument;
    private Animator plowAnimation;
	
    // Use this for initialization
    void Start () {
        plowInstrument = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Plow);
        plowAnimation = plowInstrument.gameObject.GetComponent<Animator>();
        plowButton = GameManager.instance.individualPlowGUI.Find("PlowButton").GetComponent<Button>();
        plowButton.onClick.AddListener(PlowButtonHandler);
        GameManager.instance.fieldsController.TrailerUnpluged += TrailerUnplugedHandler;
        

    }

    void TrailerUnplugedHandler()
    {
        // Reuses the button handler to switch an active plow off, so the sprite is updated as
        // well. An already inactive plow is left alone.
        if( plowAnimation.GetBool(PLOW_ANIM_STATE))
        {
            PlowButtonHandler();
        }
    }

    void PlowButtonHandler()
    {
        // Toggles the "Active" bool, then reads it back. If the plow is now inactive the button
        // shows workState; if it is active the button shows driveState.
        plowAnimation.SetBool(PLOW_ANIM_STATE, !plowAnimation.GetBool(PLOW_ANIM_STATE));
        if (!plowAnimation.GetBool(PLOW_ANIM_STATE))
        {
            plowButton.image.overrideSprite = workState;
        }
        else
        {
            plowButton.image.overrideSprite = driveState;
        }
    }
}
