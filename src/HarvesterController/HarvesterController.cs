/*
 * Wires the harvester's two on-screen buttons to its animations. Start looks up the harvester
 * instrument through the fields controller. It takes the reel Animator from the instrument's
 * parent and the tube Animator from a "HarvesterTube" child of that parent, and finds both buttons
 * by name under the harvester GUI. Each handler flips the shared "Active" animator bool and sets
 * its trigger collider to the new value, so the collider is enabled only while its part is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class HarvesterController : MonoBehaviour {
	private const string ACTIVE_ANIM_STATE = "Active";

	public Sprite workState;
	public Sprite driveState;
	
	
	private Button fillTubeButton;
	private Animator fillTubeAnimation;
	private Collider triggerFillContainer;
	
	private Button setReelToWorkStateButton;
	private Animator reelAnimator;
	private Collider triggerReel;


	private void Start () {
		InitFillTube ();
		InitReel ();
	}

	private void InitReel() {
		reelAnimator = GameManager.instance.fieldsController.GetInstrumentOfType (TraktorInstrumentType.Harvester).gameObject.transform.parent.
			GetComponent<Animator> ();
		triggerReel = GameManager.instance.fieldsController.GetInstrumentOfType (TraktorInstrumentType.Harvester).gameObject.GetComponent<Collider>();

		setReelToWorkStateButton = GameManager.instance.individualHarvesterGUI.Find ("ReelToWorkStateButton").
			GetComponent<Button> ();
		setReelToWorkStateButton.onClick.AddListener (SetReelToWorkButtonHandler);
	}
	
	private void SetReelToWorkButtonHandler() {
		bool isReelActive = reelAnimator.GetBool(ACTIVE_ANIM_STATE);
		reelAnimator.SetBool(ACTIVE_ANIM_STATE, !isReelActive);
		triggerReel.enabled = !isReelActive;

		// An inactive reel shows workState on the button and an active one shows driveState.
		if (!reelAnimator.GetBool (ACTIVE_ANIM_STATE))
			setReelToWorkStateButton.image.overrideSprite = workState;
		else
			setReelToWorkStateButton.image.overrideSprite = driveState;
	}

	private void InitFillTube () {
		fillTubeAnimation = GameManager.instance.fieldsController.GetInstrumentOfType (TraktorInstrumentType.Harvester).transform.parent.
				Find("HarvesterTube").GetComponent<Animator>();
		triggerFillContainer = fillTubeAnimation.transform.GetComponentInChildren<Collider>();

		fillTubeButton = GameManager.instance.individualHarvesterGUI.Find ("FillTubeButton").GetComponent<Button> ();
		fillTubeButton.onClick.AddListener (FillTubeButtonHandler);
    }
    
    private void FillTubeButtonHandler () {
		bool isFillTubeClose = fillTubeAnimation.GetBool(ACTIVE_ANIM_STATE);
		fillTubeAnimation.SetBool(ACTIVE_ANIM_STATE, !isFillTubeClose);
		triggerFillContainer.enabled = !isFillTubeClose;
	}
}
