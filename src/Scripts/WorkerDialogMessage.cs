/*
 * Drives a reusable confirmation panel with three text parts, two icons, accept and deny buttons
 * and an optional "not enough money" notice. Each ShowMessage call fills the texts and icons, sets
 * button visibility and interactability, rebinds the button callbacks and opens the panel. Either
 * button closes the panel after running its callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class WorkerDialogMessage : MonoBehaviour
{
	[SerializeField]
	private GameObject messageGO;

	[SerializeField]
	private Text messageTextComponent1;

	[SerializeField]
	private Text messageTextComponent2;

	[SerializeField]
	private Text messageTextComponent3;

	[SerializeField]
	private Button acceptButton;

	[SerializeField]
	private Button denyButton;

	[SerializeField]
	private Image image1;

	[SerializeField]
	private Image image2;

    [SerializeField]
    private GameObject moneyMessage;

    public Sprite coinSprite;

    public void ShowMoneyMessage(bool active)
    {
        moneyMessage.SetActive(active);
    }

	public void ShowMessage(string messageFirstPart, string messageSecondPart, string messageThirdPart, UnityAction onDenyAction, UnityAction onAcceptAction, bool interractibleDenyButton, bool interractibleAcceptButton, Sprite icon1 = null, Sprite icon2 = null, bool activeButtons = true)
	{
		// The first icon is hidden when none is given; the second falls back to coinSprite.
		if (icon1 == null)
		{
			image1.gameObject.SetActive(false);
		}
		else
		{
			image1.gameObject.SetActive(true);
			image1.overrideSprite = icon1;
		}

		if (icon2 == null)
		{
			image2.overrideSprite = coinSprite;
		}
		else
		{
			image2.overrideSprite = icon2;
		}

		messageTextComponent1.text = messageFirstPart;
		messageTextComponent2.text = messageSecondPart;
		messageTextComponent3.text = messageThirdPart;

		// Passing false for activeButtons hides both buttons, so the panel shows no accept or deny
		// button.
		denyButton.gameObject.SetActive(activeButtons);
		acceptButton.gameObject.SetActive(activeButtons);

		denyButton.interactable = interractibleDenyButton;
		acceptButton.interactable = interractibleAcceptButton;

		// Clears listeners added by the previous call so an earlier dialog's callbacks cannot fire
		// for this one.
		denyButton.onClick.RemoveAllListeners();
		acceptButton.onClick.RemoveAllListeners();

		denyButton.onClick.AddListener(onDenyAction);
		acceptButton.onClick.AddListener(onAcceptAction);

		// Added after the caller's callbacks, so those run before the panel hides.
		denyButton.onClick.AddListener(() =>
			{
				messageGO.SetActive(false);
			});

		acceptButton.onClick.AddListener(() =>
			{
				messageGO.SetActive(false);
			});

		messageGO.SetActive(true);
	}
}
