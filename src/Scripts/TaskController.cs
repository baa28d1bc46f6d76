/*
 * Drives scripted missions. SetMission picks a Task from tasks, places this trigger sphere at its
 * target and shows its description, and Init then stages the scene so the required action can be
 * done. Gameplay code reports progress through IncrementItem, which bumps one of the per-action
 * counters. Each counter setter raises ItemIncremented, and the handler Init attached compares the
 * current task's counter with quantityActionRequired and raises MissionCompleted once it is
 * reached. While the task has a nonzero radius an arrow points at the zone, and CompleteMission
 * unlocks the next level and shows the win screen.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// SetMission toggles and resizes the SphereCollider through GetComponent, so the attribute keeps
/// one on the object; it is the zone that OnTriggerEnter and OnTriggerExit watch.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class TaskController : MonoBehaviour {
	public WinScreen win_screen;
	public GameObject lose_screen;
	public TextManager textManager;
	public TextManager textManagerCareerRegime;
	public GameObject gameGUI;

	public Transform arrow;

	public GameObject[] logginTruckLogsContainers;

    /// <summary>
    /// True while the watched instrument is inside the zone, and also set true by SetMission when
    /// the task has no zone at all.
    /// </summary>
    public bool correct_zone = false;
    public Task[] tasks;
	public Task currentTask = null;



    public bool Correct_zone
    {
        get { return correct_zone; }
        set { correct_zone = value; }
    }

	//rate us counter
	private static int showRateUsCounter = 0;
	/// <summary>
	/// Every assignment stores the value, and the rate-us prompt appears when the new value is 1, 3
	/// or 5; counting up from 0, that is the first, third and fifth increments.
	/// </summary>
	public static int ShowRateUsCounter
	{
		get { return showRateUsCounter; }
		set
		{
			showRateUsCounter = value;

			if (showRateUsCounter == 1 || showRateUsCounter == 3 || showRateUsCounter == 5)
				AppAdvisory.VSRATE.RateUsManager.ShowRateUsMessage();
		}
	}


	/// <summary>
	/// Index of the task last passed to SetMission.
	/// </summary>
	private int ID = 0;

	private int _sugarBought = 0;
	private int _harvested = 0;
	private int _plowed = 0;
	private int _seedsBought = 0;
	private int _sowed = 0;
	private int _watered = 0;
	private int _fertilizerBought = 0;
	private int _fertilized = 0;
	private int _loadedInContainer = 0;
	private int _sold = 0;
	private int _refueled = 0;
	private int _repaired = 0;
	private int _deliveredToHomeStore = 0;
	private int _fieldBought = 0;
	private int _workerHired = 0;
	private int _sugarDeliveredToWinary = 0;
	private int _grapeDeliveredToWinary = 0;
	private int _goHomeWithTrailer = 0;

	private bool block = false;

    /// <summary>
    /// Scratch copy for the arrow coroutines: eulerAngles returns a copy, so the pitch is edited
    /// here and the whole vector is written back.
    /// </summary>
    Vector3 tmpVect3 = new Vector3();

    /// <summary>
    /// Handle from UseArrow, kept so StopUseArrow can stop that coroutine.
    /// </summary>
    Coroutine arrowRoutine;

	/// <summary>
	/// Every counter property follows this pattern. The setter stores the value and then raises
	/// ItemIncremented with its ItemType, even when the value is lowered or reset, so subscribers
	/// see every write and not only increments. Some type names differ from the property, e.g.
	/// Harvested raises Harvest and Refueled raises Refuel.
	/// </summary>
	public int SugarBought
	{
		get
		{
			return _sugarBought;
		}
		set
		{
			_sugarBought = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.SugarBought);
			}
		}
	}

	public int Harvested
	{
		get
		{
			return _harvested;
		}
		set
		{
			_harvested = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.Harvest);
			}
		}
	}

	public int Plowed
	{
		get
		{
			return _plowed;
		}
		set
		{
			_plowed = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.Plowed);
			}
		}
	}

	public int SeedsBought
	{
		get
		{
			return _seedsBought;
		}
		set
		{
			_seedsBought = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.SeedsBought);
			}
		}
	}

	public int Sowed
	{
		get
		{
			return _sowed;
		}
		set
		{
			_sowed = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.Sow);
			}
		}
	}

	public int Watered
	{
		get
		{
			return _watered;
		}
		set
		{
			_watered = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.Watered);
			}
		}
	}

	public int FertilizerBought
	{
		get
		{
			return _fertilizerBought;
		}
		set
		{
			_fertilizerBought = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.FertilizerBought);
			}
		}
	}

	public int Fertilized
	{
		get
		{
			return _fertilized;
		}
		set
		{
			_fertilized = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.Fertilized);
			}
		}
	}

	public int LoadedInContainer
	{
		get
		{
			return _loadedInContainer;
		}
		set
		{
			_loadedInContainer = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.LoadedInContainer);
			}
		}
	}

	public int Sold
	{
		get
		{
			return _sold;
		}
		set
		{
			_sold = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.Sold);
			}
		}
	}

	public int Refueled
	{
		get
		{
			return _refueled;
		}
		set
		{
			_refueled = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.Refuel);
			}
		}
	}

	public int Repaired
	{
		get
		{
			return _repaired;
		}
		set
		{
			_repaired = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.Repaired);
			}
		}
	}

	public int DeliveredToHomeStore
	{
		get
		{
			return _deliveredToHomeStore;
		}
		set
		{
			_deliveredToHomeStore = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.DeliveredToHomeStore);
			}
		}
	}

	public int FieldBought
	{
		get
		{
			return _fieldBought;
		}
		set
		{
			_fieldBought = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.FieldBought);
			}
		}
	}

	public int WorkerHired
	{
		get
		{
			return _workerHired;
		}
		set
		{
			_workerHired = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.WorkerHired);
			}
		}
	}

	public int SugarDeliveredToWinary
	{
		get
		{
			return _sugarDeliveredToWinary;
		}
		set
		{
			_sugarDeliveredToWinary = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.SugarDeliveredToWinary);
			}
		}
	}

	public int GrapeDeliveredToWinary
	{
		get
		{
			return _grapeDeliveredToWinary;
		}
		set
		{
			_grapeDeliveredToWinary = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.GrapeDeliveredToWinary);
			}
		}
	}

	public int GoHomeWithTrailer
	{
		get
		{
			return _goHomeWithTrailer;
		}
		set
		{
			_goHomeWithTrailer = value;
			if (ItemIncremented != null)
			{
				ItemIncremented(ItemType.GoHomeWithTrailer);
			}
		}
	}

	/// <summary>
	/// Raised by the handlers Init attaches, by DelayedMissionComplete and by CompleteMission;
	/// Timer subscribes to it to learn the mission is done.
	/// </summary>
	public Action MissionCompleted;

	/// <summary>
	/// The argument is the ItemType whose counter was just written.
	/// </summary>
	public Action<ItemType> ItemIncremented;

	/// <summary>
	/// SetMission indexes tasks with PlayerData.missionLevel, so tasks must already hold that
	/// entry. In Free regime Init sets up nothing and attaches no completion handler.
	/// </summary>
	public void Init()
	{
		if (PlayerData.GameRegime == GameRegime.Free)
		{
			return;
		}

		// Runs on every Init outside Free regime and overwrites the current balance.
		PlayerData.Gold = 2000; // игроку выдается стартовое кол-во денег
		SetMission(PlayerData.missionLevel);
		// The zone arrow only starts when the task has both a target transform and a nonzero
		// radius.
		if (currentTask.position != null && currentTask.radius != 0)
		{
			StartCoroutine(CrUpdateArrow()); // ставим иконку задания
		}

		// Each branch stages the scene for one action and attaches a handler that checks only that
		// action's counter. The handler ignores which item changed, so once the counter has
		// reached the target, any later increment of any item raises MissionCompleted again.
		// Example: with quantityActionRequired 3, three harvests write Harvested as 1, 2 and 3,
		// and the third write fires the event.
		if (currentTask.actionRequired == ItemType.Harvest)
		{
			StartCoroutine(ChangeFieldStateTo(FieldState.ReadyToBeHarvested, TraktorInstrumentType.Harvester));
			ItemIncremented += (ItemType c) => { if (_harvested >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };

		}
		else if (currentTask.actionRequired == ItemType.Plowed)
		{
			StartCoroutine(ChangeFieldStateTo(FieldState.Raw, TraktorInstrumentType.Plow));
			ItemIncremented += (ItemType c) => { if (_plowed >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.SeedsBought)
		{
			// Seeder trailers are emptied so that the seeds have to be bought.
			StartCoroutine(SetSeedsCount(0));
			ItemIncremented += (ItemType c) => { if (_seedsBought >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.Sow)
		{
			StartCoroutine(ChangeFieldStateTo(FieldState.Fertilized, TraktorInstrumentType.Seeder));
			// Seeder trailers get 1000 so sowing can start without buying seeds.
			StartCoroutine(SetSeedsCount(1000));
			ItemIncremented += (ItemType c) => { if (_sowed >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.Watered)
		{
			StartCoroutine(ChangeFieldStateTo(FieldState.Seeded, TraktorInstrumentType.Sprinkler));
			ItemIncremented += (ItemType c) => { if (_watered >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.FertilizerBought)
		{
			// Fertilizer trailers are emptied so that fertilizer has to be bought.
			StartCoroutine(MakeFertilizerEmpty(0));
			StartCoroutine(ChangeFieldStateTo(FieldState.Plowed, TraktorInstrumentType.Seeder));
			ItemIncremented += (ItemType c) => { if (_fertilizerBought >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.Fertilized)
		{
			// Fertilizer trailers are filled to 3000 so fertilizing can start at once.
			StartCoroutine(MakeFertilizerEmpty(3000));
			StartCoroutine(ChangeFieldStateTo(FieldState.Plowed, TraktorInstrumentType.Fertilizer));
			ItemIncremented += (ItemType c) => { if (_fertilized >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.LoadedInContainer)
		{
			StartCoroutine(ChangeFieldStateTo(FieldState.ReadyToBeHarvested, TraktorInstrumentType.Harvester));
			// Invoke calls the method by name after 0.2 seconds, so renaming LoadHarvester breaks
			// this call without a compile error.
			Invoke("LoadHarvester", 0.2f);
			ItemIncremented += (ItemType c) => { if (_loadedInContainer >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.Sold)
		{
			// The trailer is loaded with wine and the container instrument is toggled, giving the
			// player cargo to sell.
			StartCoroutine(MakeTrailerFullOfCargo());
			StartCoroutine(SpawnCarTrailer());
			ItemIncremented += (ItemType c) => { if (_sold >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.Refuel)
		{
			StartCoroutine(MakeTankEmpty());
			ItemIncremented += (ItemType c) => { if (_refueled >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.Repaired)
		{
			StartCoroutine(MakeCarBroken());
			ItemIncremented += (ItemType c) => { if (_repaired >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.DeliveredToHomeStore)
		{
			// In this branch and the next two, nothing is staged; progress comes only from
			// IncrementItem calls made elsewhere.
			ItemIncremented += (ItemType c) => { if (_deliveredToHomeStore >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.FieldBought)
		{
			ItemIncremented += (ItemType c) => { if (_fieldBought >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.WorkerHired)
		{
			ItemIncremented += (ItemType c) => { if (_workerHired >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
		else if (currentTask.actionRequired == ItemType.SugarDeliveredToWinary)
		{
			// Unlike most branches, this runs at once rather than one frame later. Completion is
			// raised 3 seconds after the target is reached, and each further increment past the
			// target starts another delayed completion.
			LoadSugarToTrailer();
			StartCoroutine(SpawnCarTrailer());
			ItemIncremented += (ItemType c) => { if (_sugarDeliveredToWinary >= currentTask.quantityActionRequired) { StartCoroutine(DelayedMissionComplete(3f)); } };
		}
		else if (currentTask.actionRequired == ItemType.GrapeDeliveredToWinary)
		{
			// Grapes are loaded after 0.2 seconds by name through Invoke. Completion follows 2
			// seconds after the target is reached.
			Invoke("LoadGrapeToTrailer", 0.2f);
			ItemIncremented += (ItemType c) => { if (_grapeDeliveredToWinary >= currentTask.quantityActionRequired) { StartCoroutine(DelayedMissionComplete(2f)); } };
		}
        else if (currentTask.actionRequired == ItemType.GoHomeWithTrailer)
        {
            // The Seeder instrument is plugged in and the arrow is shown. Progress comes from
            // OnTriggerEnter, which counts one GoHomeWithTrailer each time terra_Seeder enters the
            // zone.
            StartCoroutine(SpawnCarAndTrailerNearShop());
            UseArrow();
            ItemIncremented += (ItemType c) => {
                if (_goHomeWithTrailer >= currentTask.quantityActionRequired)
                {
                    if (MissionCompleted != null)
                    {
                        MissionCompleted();
                    }
                }
            };
        }
		else if (currentTask.actionRequired == ItemType.SugarBought)
		{
			ItemIncremented += (ItemType c) => { if (_sugarBought >= currentTask.quantityActionRequired) { if (MissionCompleted != null) { MissionCompleted(); } } };
		}
	}

	/// <summary>
	/// Waits three frames and then clears block.
	/// </summary>
	IEnumerator Unblock1Mission()
	{
		yield return null;
		yield return null;
		yield return null;
		block = false;
	}

	/// <summary>
	/// Waits the given seconds before raising MissionCompleted, if it has subscribers.
	/// </summary>
	IEnumerator DelayedMissionComplete(float time)
	{
		yield return new WaitForSeconds(time);
		if (MissionCompleted != null)
		{
			MissionCompleted();
		}
	}

	void LoadGrapeToTrailer()
	{
		CargoContainer cargoContainer = FindObjectOfType<CargoContainer>();
		cargoContainer.AddGrapeToTrailer();
	}

	void LoadSugarToTrailer()
	{
		ShopCargo shopCargo = FindObjectOfType<ShopCargo>();
		shopCargo.SugarBought = true;
	}

	void LoadWineIntoTrailer()
	{
		CargoContainer cargoContainer = FindObjectOfType<CargoContainer>();
		cargoContainer.AddWineToTrailer();
	}

	/// <summary>
	/// StartCoroutine runs each of these staging coroutines up to its first yield and returns, so
	/// the work after yield return null happens on a later frame, after Init has returned.
	/// </summary>
	IEnumerator SpawnCarTrailer()
	{
		yield return null;
		GameManager.instance.fieldsController.UnplugOrPlugSpecialInstrument(GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Bandit750_Container));
	}

	IEnumerator SpawnCarAndTrailerNearShop()
	{
		yield return null;
		GameManager.instance.fieldsController.UnplugOrPlugSpecialInstrument(GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Seeder));
	}

	IEnumerator MakeCarBroken()
	{
		yield return null;
		PlayerData.Durability = 20f;
	}

	IEnumerator ChangeFieldStateTo(FieldState state, TraktorInstrumentType type)
	{
		yield return null;
		GameManager.instance.fieldsController.SetAllCellsTo("Field", state, Agriculture.Wheat);
		GameManager.instance.fieldsController.SetFieldRequirement(type);
	}

	IEnumerator MakeTankEmpty()
	{
		yield return null;
		PlayerData.Fuel = 20f;
	}

	IEnumerator MakeTrailerFullOfCargo()
	{
		yield return null;
		LoadWineIntoTrailer();
	}

	/// <summary>
	/// Despite the name, this sets each fertilizer trailer to the given capacity: Init passes 0 to
	/// empty them and 3000 to fill them.
	/// </summary>
	IEnumerator MakeFertilizerEmpty(int capacity)
	{
		yield return null;
		foreach (PlayerTrailer trailer in PlayerData.instance.playerTrailers)
		{
			if (trailer.type == TraktorInstrumentType.Fertilizer)
			{
				trailer.Capacity = capacity;
			}
		}
	}

	void LoadHarvester()
	{
		GameManager.instance.fieldsController.AddHarvestedUnits();
	}

    /// <summary>
    /// Applies the capacity to both seeder types; Init passes 0 or 1000.
    /// </summary>
    IEnumerator SetSeedsCount(int capacity)
	{
		yield return null;
		foreach (PlayerTrailer trailer in PlayerData.instance.playerTrailers)
		{
			if (trailer.type == TraktorInstrumentType.Seeder || trailer.type == TraktorInstrumentType.ZGB_Seeder)
			{
				trailer.Capacity = capacity;
			}
		}
	}

	/// <summary>
	/// Moves the zone only; the radius and the collider state stay as SetMission left them.
	/// </summary>
	public void SetNewTarget(Transform target)
	{
		transform.position = target.position;
	}

    /// <summary>
    /// Points the arrow at this object and pins its pitch to 60 degrees each frame. The loop ends
    /// only when the current task's radius is 0, and it leaves the arrow's active state unchanged.
    /// </summary>
    IEnumerator CrUpdateArrow() {
    // на время выполнения задания будет вращаться стрелилка над полем
    while (currentTask.radius != 0) {
      arrow.LookAt (transform);
      tmpVect3 = arrow.eulerAngles;
      tmpVect3.x = 60;
      arrow.eulerAngles = tmpVect3;
      yield return null;
    }
  }

	/// <summary>
	/// Activation runs before deactivation, so an object listed in both sets ends up inactive.
	/// </summary>
	void SetObjects(Task task)
	{
		if (task.setObjectsActiveForTask != null)
		{
			foreach (GameObject item in task.setObjectsActiveForTask.objects)
			{
				item.SetActive(true);
			}
		}
		if (task.setObjectsInactiveForTask != null)
		{
			foreach (GameObject item in task.setObjectsInactiveForTask.objects)
			{
				item.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Each call starts a new coroutine and overwrites the handle, so StopUseArrow stops only the
    /// most recent one.
    /// </summary>
    public void UseArrow() {
        arrowRoutine = StartCoroutine(SetUpArrow());
    }

    public void StopUseArrow()
    {
        if (arrowRoutine != null)
            StopCoroutine(arrowRoutine);
    }
    
    /// <summary>
    /// Reads the task and target through GameManager.instance.taskController rather than this
    /// instance. It re-activates the arrow every frame, which overrides any SetActive(false) made
    /// elsewhere while it runs; it hides the arrow only when the loop exits.
    /// </summary>
    IEnumerator SetUpArrow()
    {
        while (GameManager.instance.taskController.currentTask != null && GameManager.instance.taskController.currentTask.radius != 0)
        {
            arrow.gameObject.SetActive(true);
            arrow.LookAt(GameManager.instance.taskController.transform);
            tmpVect3 = arrow.eulerAngles;
            tmpVect3.x = 60;
            arrow.eulerAngles = tmpVect3;
            yield return null;
        }
        arrow.gameObject.SetActive(false);
    }

	// выбор текущего задания
	public void SetMission(int id) {
                
        // id must be a valid index into tasks.
        currentTask = tasks[id];
		ID = id;
		// A radius of 0 means the task has no zone: the trigger is disabled and the player counts
		// as already in place.
		if (currentTask.radius == 0)
		{
			GetComponent<SphereCollider>().enabled = false;
			Correct_zone = true;
			if (arrow != null)
			{
				arrow.gameObject.SetActive(false);
			}
		}
		else
		{
			GetComponent<SphereCollider>().enabled = true;
			arrow.gameObject.SetActive(true);
			// If the task has no position, the zone stays where it was last placed.
			if (currentTask.position != null)
			{
				transform.position = currentTask.position.position;
			}
			GetComponent<SphereCollider>().radius = currentTask.radius;
			Correct_zone = false;
		}

		// On mission 1 in Mission regime before the tutorial is finished, the description waits
		// for TutorialComplitedEvent. The handler reads currentTask when it fires, so it shows
		// whichever task is current at that moment.
		if (PlayerData.missionLevel == 1 && PlayerData.tutorialCompleted == 0 && PlayerData.GameRegime == GameRegime.Mission)
		{
			// Descriptions are typed with a literal backslash-n, so "Plow\\nthe field" becomes two
			// lines on screen.
			PlayerData.TutorialComplitedEvent += () => { textManagerCareerRegime.ShowText(currentTask.description.Replace("\\n", "\n")); };
		}
		else if (PlayerData.GameRegime == GameRegime.Free)
		{
			textManager.ShowText(currentTask.description.Replace("\\n", "\n"));
		}
		else
		{
			textManagerCareerRegime.ShowText(currentTask.description.Replace("\\n", "\n"));
		}

		SetObjects(currentTask); 
	}

	// выдаем награду за задание
	public void AddGold(int reward)
	{
		PlayerData.Gold += reward;
	}

	/// <summary>
	/// Only a collider tagged Instrument and named terra_Seeder counts. Each entry adds 1, so
	/// leaving and re-entering the zone counts again.
	/// </summary>
	void OnTriggerEnter(Collider col) {
	// если машина заехала в зону задания
	  if((col.tag == "Instrument")&&(col.gameObject.name == "terra_Seeder"))
		{
		Correct_zone = true;
		arrow.gameObject.SetActive(false);
		IncrementItem(ItemType.GoHomeWithTrailer, 1);
	  }
	}

	void OnTriggerExit(Collider col) {
	// если машина выехала из зоны задания
	  if((col.tag == "Instrument")&&(col.gameObject.name == "terra_Seeder")) {
	    Correct_zone = false;
	    // The arrow comes back only for tasks that have a zone.
	    if(currentTask.radius > 0)
	    arrow.gameObject.SetActive(true);
	  }
  	}	

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 0, 0, 0.5F);
		Gizmos.DrawSphere(transform.position, currentTask.radius);
	}

	// запускается при успешном выполнении текущего задания
	public void CompleteMission()
	{
		// MissionCompleted is raised first, which among other things marks the Timer's mission as
		// complete.
		MissionCompleted();
		// Unlocks only when the highest unlocked level is being played and it is below 30.
		// Example: at level 5 with highestLevel 5, highestLevel becomes 6 and is saved; replaying
		// level 3 changes nothing.
		if (PlayerData.missionLevel == PlayerData.highestLevel && PlayerData.missionLevel < 30)
		{
			PlayerData.highestLevel++;
			PlayerData.instance.SaveData();
		}

		AudioManager.instance.PlaySound("win");
		GameManager.instance.TurnOffCarsGUI();
		GameManager.instance.commonGUI.SetActive(false);
		win_screen.Show(currentTask.reward);
	}

	public void ResetTaskCounters()
	{
		// Only these four counters are reset, and each assignment raises ItemIncremented with the
		// new value 0.
		Harvested = 0;
		Sowed = 0;
		SeedsBought = 0;
		Plowed = 0;
	}

	public void IncrementItem(ItemType item, int quantity = 1)
	{
		// ItemType.No and any unlisted type are ignored. quantity is added as given, so a negative
		// value lowers the counter.
		switch (item)
		{
			case ItemType.No:
				break;
			case ItemType.Harvest:
				Harvested += quantity;
				break;
			case ItemType.Plowed:
				Plowed += quantity;
				break;
			case ItemType.SeedsBought:
				SeedsBought += quantity;
				break;
			case ItemType.Sow:
				Sowed += quantity;
				break;
			case ItemType.Watered:
				Watered += quantity;
				break;
			case ItemType.FertilizerBought:
				FertilizerBought += quantity;
				break;
			case ItemType.Fertilized:
				Fertilized += quantity;
				break;
			case ItemType.LoadedInContainer:
				LoadedInContainer += quantity;
				break;
			case ItemType.Sold:
				Sold += quantity;
				break;
			case ItemType.Refuel:
				Refueled += quantity;
				break;
			case ItemType.Repaired:
				Repaired += quantity;
				break;
			case ItemType.DeliveredToHomeStore:
				DeliveredToHomeStore += quantity;
				break;
			case ItemType.FieldBought:
				FieldBought += quantity;
				break;
			case ItemType.WorkerHired:
				WorkerHired += quantity;
				break;
			case ItemType.SugarBought:
				SugarBought += quantity;
				break;
			case ItemType.GrapeDeliveredToWinary:
				GrapeDeliveredToWinary += quantity;
				break;
			case ItemType.SugarDeliveredToWinary:
				SugarDeliveredToWinary += quantity;
				break;
			case ItemType.GoHomeWithTrailer:
				GoHomeWithTrailer += quantity;
				break;
			default:
				break;
		}
	}
}

/// <summary>
/// Serializable so that each entry in TaskController.tasks can be edited in the inspector.
/// </summary>
[Serializable]
public class Task
{
	public Transform position;
	/// <summary>
	/// 0 means the task has no zone; SetMission then disables the trigger.
	/// </summary>
	public float radius;
	public int reward;
	public string special_name;
	[TextArea]
	public string description;
	public Transform startPosition;
	public CarType carType;

	/// <summary>
	/// Init picks the staging and the completion check from this value, and the check compares the
	/// matching counter with quantityActionRequired.
	/// </summary>
	public ItemType actionRequired;
	public int quantityActionRequired;

	public ObjectSet setObjectsActiveForTask;
	public ObjectSet setObjectsInactiveForTask;

	public ObjectSet setObjectsInactiveAfterTask;
	public ObjectSet setObjectsActiveAfterTask;
}

/// <summary>
/// Wraps an object array so that each Task can hold lists of objects that SetObjects switches on or
/// off.
/// </summary>
[Serializable]
public class ObjectSet
{
	public GameObject[] objects;
}
