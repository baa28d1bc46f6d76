/*
 * Lets the player hire a worker to do a field's next job for a fixed price. PlayerTrigger's
 * PlayerEntered opens a paused dialog whose text, icons and resulting field state come from the
 * instrument the field needs. Accepting raises PlayerStartedWorking, which Start wires to a
 * coroutine. Over about 11 seconds it shows percentage progress, then sets every cell to the
 * resulting state, rewrites the field counters, adjusts gold and shows a finish message.
 * blockWorker with timed unblock coroutines keeps the dialog from reopening immediately or while
 * work is under way.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class WorkerDialog : MonoBehaviour
{
	/// <summary>
	/// Cost of any non-harvest job, and the gold needed for the accept button to be interactable.
	/// </summary>
	[SerializeField]
	private int oneStepOfWorkPrice;

	[Header("Billboad Materials with field State")][SerializeField]
	private Material questionMarkMaterial;

	[SerializeField]
	private Material plowMarkMaterial;

	[SerializeField]
	private Material seedMarkMaterial;

	[SerializeField]
	private Material wetMarkMaterial;

	[SerializeField]
	private Material harviestMarkMaterial;

	[SerializeField]
	private Material fertilizeMarkMaterial;

	[Header("TextMesh References")]
	[SerializeField]
	private TextMesh textMesh;

	[SerializeField]
	private TextMesh textMapMesh;

	[Header("Dialogs")]
	[SerializeField]
	private WorkerDialogMessage dialogMessage;

	[SerializeField]
	private WorkerDialogMessage dialogFinishMessage;

	[SerializeField]
	private GameObject dialogHarviestFinishMessage;

	[Space(20f)][SerializeField]
	private Field field;

	/// <summary>
	/// Chosen when the dialog opens and read later by the finish coroutine, the message text and
	/// the counter update.
	/// </summary>
	private FieldState stateWhenWorkerFinish;

	private Sprite workSprite;

	/// <summary>
	/// While true, PlayerEntered is ignored; only the UnblockWorker coroutines clear it.
	/// </summary>
	private bool blockWorker;

	public event Action PlayerStartedWorking;
	
	private PlayerTrigger player;

	private MeshRenderer workerMarkMeshRenderer;

	private SpriteRenderer workMarkSprite;

	private MeshRenderer textMeshRenderer;

	private MeshRenderer textMapMeshRenderer;

	private string firstPartOfMessage;

	private void Start()
	{
		player = gameObject.GetComponent<PlayerTrigger>();

		if (dialogMessage == null)
			dialogMessage = FindObjectOfType<WorkerDialogMessage>();

		workerMarkMeshRenderer = transform.Find("activeMarker").GetComponent<MeshRenderer>();

		workMarkSprite = transform.Find("activeMarker").GetChild(0).gameObject.GetComponent<SpriteRenderer>();

		player.PlayerEntered += ShowDialog;
		blockWorker = false;
		// Accepting the dialog raises this event, which starts the finish coroutine.
		PlayerStartedWorking += OnPlayerFinishWork;
		textMeshRenderer = textMesh.gameObject.GetComponent<MeshRenderer>();
		textMapMeshRenderer = textMapMesh.gameObject.GetComponent<MeshRenderer>();
		textMeshRenderer.enabled = false;
		textMapMeshRenderer.enabled = false;
	}

	void OnPlayerFinishWork()
	{
		StartCoroutine(FinishWorkCoroutine());
	}

	IEnumerator FinishWorkCoroutine()
	{
		textMeshRenderer.enabled = true;
		textMapMeshRenderer.enabled = true;
		textMesh.text = "0%";
		textMapMesh.text = textMesh.text;
		Transform playerCameraTr;
		// Falls back to the object tagged "FPC" when there is no main camera, so the label can
		// still face the viewer.
		if (Camera.main != null) {
			playerCameraTr = Camera.main.transform;
		} else {
			playerCameraTr = GameObject.FindGameObjectWithTag ("FPC").gameObject.transform;
		}
		textMesh.transform.LookAt(playerCameraTr);

		// Ten one-second steps raise the label from 10% to 100%, re-aiming it each time since the
		// camera moves.
		for (int i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(1f);
			textMesh.transform.LookAt(playerCameraTr);
			textMesh.text = (i + 1) * 10 + "%";
			textMapMesh.text = textMesh.text;
		}

		yield return new WaitForSeconds(1f);

		// After 11 seconds in total every cell becomes the chosen state. That is less than the
		// 12-second block set on accept, so the worker cannot be rehired mid-job.
		GameManager.instance.fieldsController.SetAllCellsTo(field.name, stateWhenWorkerFinish,Agriculture.Wheat);

		SetFieldCounter(stateWhenWorkerFinish);

		// A harvest, which ends in Raw, pays the player 250; every other job charges the step
		// price.
		if (stateWhenWorkerFinish != FieldState.Raw)
		{
			PlayerData.Gold -= oneStepOfWorkPrice;
		}
		else
		{
			PlayerData.Gold += 250;
		}


		GameManager.instance.Pause();
		string firstPartOfFinishMessage = GetMessage();

		dialogFinishMessage.ShowMoneyMessage(false);

		// Harvests show a separate finish object instead of the message panel, which stays
		// untouched.
		if (stateWhenWorkerFinish != FieldState.Raw)
		{
			dialogFinishMessage.ShowMessage(firstPartOfFinishMessage, "and earned " + oneStepOfWorkPrice, string.Empty, () =>
				{
					GameManager.instance.Play();
				}, () =>
				{
					GameManager.instance.Play();
				}, false, false, workSprite, null, false);
		}
		else
		{
			dialogHarviestFinishMessage.SetActive(true);
		}


		


		SetGUI(questionMarkMaterial, null);

		textMeshRenderer.enabled = false;
		textMapMeshRenderer.enabled = false;

	}

	/// <summary>
	/// Sowing sets ReadyToBeHarvested and harvesting sets Raw, so both get the default text.
	/// </summary>
	string GetMessage()
	{
		switch (stateWhenWorkerFinish)
		{
			case FieldState.Plowed:
				return "Worker has plowed the field ";
			case FieldState.Wet:
				return " Worker has poured the field ";
			case FieldState.Fertilized:
				return "Worker has bought fertilizers, fertilized the field ";
			case FieldState.Seeded:
				return "Worker has bought seeds, sowed the field ";
			default:
				return "Worker has bought all necessary things, completed ";
		}
	}

	void ShowDialog()
	{
		if (blockWorker)
		{
			return;
		}
		Debug.Log("Show!!");

		// When the player cannot afford the job, the money warning shows and the accept button is
		// disabled.
		bool isAvailableToBuyIt = PlayerData.Gold >= oneStepOfWorkPrice;

		if (isAvailableToBuyIt)
		{
			dialogMessage.ShowMoneyMessage(false);
		}
		else
		{
			dialogMessage.ShowMoneyMessage(true);
		}

		GameManager.instance.Pause();

		stateWhenWorkerFinish = WhatWillWorkerDo();
		// The deny callback restores the idle mark and blocks for 1 s. The accept callback blocks
		// for 12 s, starts the work and counts a hired worker.
		dialogMessage.ShowMessage(firstPartOfMessage, " this field for " + oneStepOfWorkPrice, "?", () =>
			{
				GameManager.instance.Play();
				SetGUI(questionMarkMaterial, null);
				blockWorker = true;
				StartCoroutine(UnblockWorker(1f));
			}, () =>
			{
				Debug.Log("Accept");
				GameManager.instance.Play();
				blockWorker = true;
				// Cancels the pending 3-second unblock so it cannot clear the 12-second block
				// early.
				StopAllCoroutines();
				StartCoroutine(UnblockWorker(12f));

				DoWork();

				GameManager.instance.taskController.IncrementItem(ItemType.WorkerHired, 1);
			}, true, isAvailableToBuyIt, workSprite);

		// Blocks immediately for 3 s so staying in the trigger does not reopen the dialog at once.
		blockWorker = true;
		StartCoroutine(UnblockWorker(3f));
	}

	void SetGUI(Material markNearWorker, Sprite markOnMap)
	{
		workerMarkMeshRenderer.material = markNearWorker;
		workMarkSprite.sprite = markOnMap;
	}

	void DoWork()
	{
		if (PlayerStartedWorking != null)
			PlayerStartedWorking();
	}

	IEnumerator UnblockWorker(float time)
	{
		yield return new WaitForSeconds(time);
		blockWorker = false;
	}

	void SetFieldCounter(FieldState stateWhenWorkerFinish)
	{
		field.Raw = 0;
		field.HarvestedCells = 0;
		field.SowedCells = 0;
		field.PlowedCells = 0;
		field.FertilizedCells = 0;
		field.WateredCells = 0;

		// Every cell is counted, e.g. a 10 by 8 grid gives 80, and that total goes to the one
		// counter matching the state after all are zeroed.
		var numOfCell = field.fieldCells.GetLength(0)*field.fieldCells.GetLength(1);
		switch (stateWhenWorkerFinish)
		{
			case FieldState.Plowed:
				field.PlowedCells = numOfCell;
				break;
			case FieldState.Seeded:
				field.SowedCells = numOfCell;
				break;
			case FieldState.Wet:
				field.WateredCells = numOfCell;
				break;
			case FieldState.Fertilized:
				field.FertilizedCells = numOfCell;
				break;
			case FieldState.ReadyToBeHarvested:
				// Sowing ends in ReadyToBeHarvested, so the full count goes to the sown cells.
				field.SowedCells = numOfCell;
				break;
			case FieldState.Raw:
				field.HarvestedCells = numOfCell;
				break;
			default:
				break;
		}

	}

	/// <summary>
	/// Besides returning the resulting state, this sets the worker and map marks, the dialog icon
	/// and the message verb. An instrument with no case returns Raw and leaves those as they were.
	/// </summary>
	FieldState WhatWillWorkerDo()
	{
		switch (field.fieldRequiresInstrument)
		{
			case TraktorInstrumentType.Plow:
				{
					workSprite = field.plowSprite;
					SetGUI(plowMarkMaterial, field.plowSprite);
					firstPartOfMessage = "Plow ";
					return FieldState.Plowed;
				}
			case TraktorInstrumentType.Seeder:
				{
					workSprite = field.seedSprite;
					SetGUI(seedMarkMaterial, field.seedSprite);
					firstPartOfMessage = "Sow ";
					return FieldState.ReadyToBeHarvested;
				}
			case TraktorInstrumentType.Sprinkler:
				{
					workSprite = field.wetSprite;
					SetGUI(wetMarkMaterial, field.wetSprite);
					firstPartOfMessage = "Pour ";
					return FieldState.Wet;
				}
			case TraktorInstrumentType.Fertilizer:
				{
					workSprite = field.fertilizeSprite;
					SetGUI(fertilizeMarkMaterial, field.fertilizeSprite);
					firstPartOfMessage = "Fertilize ";
					return FieldState.Fertilized;
				}
			case TraktorInstrumentType.Harvester:
				{
					workSprite = field.harviestSprite;
					SetGUI(harviestMarkMaterial, field.harviestSprite);
					firstPartOfMessage = "Harvest the crop ";
					return FieldState.Raw;
				}
			default:
				break;
		}

		return FieldState.Raw;
	}
}
