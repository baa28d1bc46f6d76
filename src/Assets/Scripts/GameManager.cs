/*
 * Runs one play session of the farming scene from a single scene-wide instance: it picks and
 * activates the player's vehicle, wires the HUD, and keeps fuel and durability in step with the
 * engine state. Awake initialises the pool and task controllers before choosing the car, because
 * car choice reads the current task. Start then loads saved data, binds the gold, fuel and
 * durability displays to the static PlayerData change events, and starts the repeating coroutines.
 * Switching cars raises CarChanged, which rebinds fuel and durability to the newly chosen car's
 * stored values. Pausing and resuming are done through Time.timeScale, so every coroutine waiting
 * on WaitForSeconds stops while the game is paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Scene-wide access point, assigned in Awake; other methods reach shared fields through it, so
    /// nothing may use it before this object has awoken.
    /// </summary>
    public static GameManager instance;

    [Header("Farming Controller References")] // ---- Farming Controller References ---- //
    public FieldsController fieldsController;
    public Button chooseNextCarButton;
    public Transform individualHarvesterGUI;
    public Transform individualFertilizerGUI;
    public Transform individualSeederGUI;
    public Transform individualPlowGUI;
    public Transform individualSprinklerGUI;

    public Button sellButton;

    public Transform fieldEndedAction;

    [Header("Garage References")] // ---- Garage References ---- //
    public Button garageButton;
    public GameObject garageMenu;
    public GameObject rccCanvas;

    [Header("Shop References")] // ---- Shop References ---- //
    public Button shopButton;
    public GameObject shopMenu;

    [Space(10)]
    public Button loadCargoToHomeStoreButton;

    [Space(10)]
    public Button playerMapButton;

    [Space(15)]
    public BotController botController;
    public MonoPull pull;

    [Tooltip("Mission regime win menu")]
    public WinScreen winMenu; 
    [Tooltip("FreeRide regime win menu")]
    public WinScreen taskCompletionMenu;

    public TaskController taskController;
    public FreeRideTaskController freeRideTaskController;
    public Text moneyText;
    public GameObject lose_screen;
    public GameObject lostLogMessage;
    public TextManager textManager;
    public TextManager textManagerCareerRegime;


    [Header("Tutorials")]
    public GameObject tutorialCommon;
    public GameObject tutorialHarvester;
    public GameObject tutorialTow;


    [Header("GUIs")]
    public GameObject commonGameGUI;
    [Tooltip("Shared between all cars GUI")]
    public GameObject commonGUI;
    [Tooltip("Shared between all cars car GUI")]
    public GameObject commonCarGUI;

    public GameObject interactionButtonGO;
    public GameObject interactionSubTextGO;
    /// <summary>
    /// Button and label components are looked up in Start from the matching GameObjects, so the
    /// interaction setters below work only after Start has run.
    /// </summary>
    Button interactionButton;
    Text interactionButtonText;

    public GameObject interactionRepairButtonGO;
    public GameObject interactionRepairSubTextGO;
    Button interactionRepairButton;
    Text interactionRepairButtonText;

    public FogOfWar fogOfWar;
    public Text fuelText;
    public Text breakingText;

    /// <summary>
    /// Raised by GameOver after the lose screen is shown.
    /// </summary>
    public event Action YouLose;
    /// <summary>
    /// Raised only by ChooseCar(CarType) and ChooseNextCar, after currentPlayerCarInfo has been
    /// updated, so subscribers read the new car's data.
    /// </summary>
    public event Action CarChanged;


    public Transform playerTransform;
    public Transform playerPerson;

    [Header("Player Car Settings")]
    public PopupInfo popupInfo;
    public PopupInfo popupInfo2;
    public bool inDirt;
    public Image DirtImage;
    public AudioSource MudAudioSource;
    public AudioSource SplashAudioSource;
    public AudioSource treeBreak;

    public CarView[] cars;
    public CarView playerCar;
    public Transform[] resPoints; // Player reset points
    public GameObject playerMark;
    public GameObject lightOff;
    public GameObject lightNear;
    public GameObject lightFar;
    HeadLights playerHeadLights;



    // Weather
    public bool rain;



    bool diffLock;

	// Find on ChooseCar method
	RCCCarControllerV2 playerRCC;

    public PlayerCar currentPlayerCarInfo;


    Text containerText;
    Text containerFertilizerText;
    Text containerSeederText;

    /// <summary>
    /// True while a reminder coroutine is pending or cooling down, so each reminder shows at most
    /// once per 43 seconds of unpaused time.
    /// </summary>
    bool messageRefillNeededBlocker;
    bool messageRepairNeededBlocker;

    // Use this for initialization
    void Awake()
    {
        instance = this;

        // Order matters: ChooseCar reads taskController.currentTask, so the task controller has to
        // be initialised first.
        pull.Init();
        taskController.Init();
        freeRideTaskController.Init();
        ChooseCar();
        botController.Init();
    }


    /// <summary>
    /// Shows the field-ended panel with the given text written into its child named "Message".
    /// </summary>
    public void ShowWindow(string text)
    {
        fieldEndedAction.gameObject.SetActive(true);
        fieldEndedAction.Find("Message").GetComponent<Text>().text = text;
    }

    // Start is called before the first frame update
    void Start()
    {
        MIBEVO_Show.Instance.ShowNow();

        ButtonSettings();

        // Only one completion handler is subscribed, chosen by the game mode: mission completion
        // leads to the win menu, and a free-ride task leads to the task-completion menu.
        if (taskController != null && PlayerData.GameRegime == GameRegime.Mission)
        {
            taskController.MissionCompleted += ShowWinMenu;
        }
        else if (taskController != null && freeRideTaskController != null && PlayerData.GameRegime == GameRegime.Free)
        {
            freeRideTaskController.TaskCompleted += ShowTaskCompletionMenu;
        }

        PlayerData.instance.LoadData();
        moneyText.text = PlayerData.Gold.ToString();
        // The null check keeps the handler harmless if the text object is destroyed while the
        // static event still holds this lambda.
        PlayerData.GoldChanged += () =>
        {
            if (moneyText != null)
            {
                moneyText.text = PlayerData.Gold.ToString();
            }
        };

        // Reapplies the saved steering mode to the car chosen in Awake.
        SetStereringType(PlayerData.steeringType);


        CheckTutorialComplition(playerCar.type);
        StartCoroutine(MovePlayerMark());
        StartCoroutine(StartGame()); // Pause/Play logic

        // These lookups have to run before the SetFuelInteractionButton call below, which
        // dereferences them.
        interactionButton = interactionButtonGO.GetComponent<Button>();
        interactionButtonText = interactionButtonGO.transform.GetChild(0).GetComponent<Text>();
        interactionRepairButton = interactionRepairButtonGO.GetComponent<Button>();
        interactionRepairButtonText = interactionRepairButtonGO.transform.GetChild(0).GetComponent<Text>();

        // Has to be set before SetUpFuelConsumption and SetUpBreaking, which copy the tank and
        // durability values out of it.
        currentPlayerCarInfo = GetCurrentPlayerCarInfo();

        SetUpFuelConsumption();
        SetUpBreaking();
        SetFuelInteractionButton(false, string.Empty, null, true, false);

        playerRCC = instance.playerTransform.GetComponent<RCCCarControllerV2>();
        playerRCC.canControl = true;
        playerTransform.gameObject.GetComponent<Rigidbody>().isKinematic = false;


        fogOfWar.Init();
        


        // Setup containers
        //////////////////////////////
        containerText = individualHarvesterGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();
        if (!containerText)
        {
            Debug.LogError("No container text for harvester");
        }

        containerSeederText = individualSeederGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();
        if (!containerSeederText)
        {
            Debug.LogError("No container text for seeder");
        }

        containerFertilizerText = individualFertilizerGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();
        if (!containerFertilizerText)
        {
            Debug.LogError("No container text for fertilizer");
        }
        //////////////////////////////

        CarChanged += SetUpBreaking; 
        CarChanged += SetUpFuelConsumption; 
    }

    #region PlayerCarLogic

    /// <summary>
    /// Copies the current car's durability into PlayerData and binds the display and breakdown
    /// check to its change event. Unsubscribing first keeps repeated calls through CarChanged from
    /// registering the handlers twice. A stored maximum of 0 is replaced with 100, so the ratios
    /// used elsewhere never divide by zero.
    /// </summary>
    void SetUpBreaking()
    {
        PlayerData.DurabilityChanged -= DurabilityGUIChange;
        PlayerData.DurabilityChanged -= CheckIfCarBroken;

        PlayerData.Durability = currentPlayerCarInfo.durability;
        PlayerData.MaxDurability = currentPlayerCarInfo.MAXDURABILITY;
        if (PlayerData.MaxDurability == 0)
        {
            PlayerData.MaxDurability = 100;
        }

        PlayerData.DurabilityChanged += DurabilityGUIChange;
        PlayerData.DurabilityChanged += CheckIfCarBroken;

        DurabilityGUIChange();
    }

    /// <summary>
    /// Resets the fuel state for the current car and restarts the once-per-second consumption loop.
    /// The coroutine is stopped and started by its string name, which is the form StopCoroutine
    /// needs in order to match it. The controller reference is refreshed because the car may have
    /// changed. The final two calls update the display and stop or start the engine straight away
    /// for the loaded fuel level.
    /// </summary>
    void SetUpFuelConsumption()
    {
        PlayerData.FuelChanged -= FuelGUIChange;
        PlayerData.FuelChanged -= CheckForEmptyPetrolTank;
        StopCoroutine("ConsumeFuelAndApplyCarWear");

        playerRCC = instance.playerTransform.GetComponent<RCCCarControllerV2>();

        PlayerData.Fuel = currentPlayerCarInfo.tankVolume;
        PlayerData.MaxFuel = currentPlayerCarInfo.MAXTANKVOLUME;
        if (PlayerData.MaxFuel == 0)
        {
            PlayerData.MaxFuel = 100;
        }

        StartCoroutine("ConsumeFuelAndApplyCarWear");

        PlayerData.FuelChanged += FuelGUIChange;
        PlayerData.FuelChanged += CheckForEmptyPetrolTank;

        FuelGUIChange();
        CheckForEmptyPetrolTank();
    }

    /// <summary>
    /// In Mission mode the task's car type overrides the saved current car; if neither gives a car,
    /// the Traktor entry is used.
    /// </summary>
    PlayerCar GetCurrentPlayerCarInfo()
    {
        PlayerCar car = PlayerData.instance.GetCurrentCar();
        if (PlayerData.GameRegime == GameRegime.Mission)
        {
            car = PlayerData.instance.GetCarOfType(instance.taskController.currentTask.carType);
        }
        if (car == null)
        {
            Debug.Log("LoadDefault car");
            car = PlayerData.instance.GetCarOfType(CarType.Traktor);
        }
        return car;
    }


    #endregion

    /// <summary>
    /// Does nothing when no instrument is attached.
    /// </summary>
    public void SetOnIndividualGUI()
    {
        if (instance.fieldsController.currentInstrument != null)
        {
            SetOnTrailersGUI(instance.fieldsController.currentInstrument.type);
        }
    }

    /// <summary>
    /// Only plow, seeder, sprinkler and fertilizer have their own panels; every other instrument
    /// type, including the listed variants, shows nothing.
    /// </summary>
    internal void SetOnTrailersGUI(TraktorInstrumentType type)
    {
        switch (type)
        {
            case TraktorInstrumentType.Plow:
                individualPlowGUI.gameObject.SetActive(true);
                break;
            case TraktorInstrumentType.Seeder:
                individualSeederGUI.gameObject.SetActive(true);
                break;
            case TraktorInstrumentType.Sprinkler:
                individualSprinklerGUI.gameObject.SetActive(true);
                break;
            case TraktorInstrumentType.Fertilizer:
                individualFertilizerGUI.gameObject.SetActive(true);
                break;
            case TraktorInstrumentType.Harvester:
            case TraktorInstrumentType.ContainerFiller:
            case TraktorInstrumentType.Bandit750_Container:
            case TraktorInstrumentType.E8041_Container:
            case TraktorInstrumentType.Euroboss_Container:
            case TraktorInstrumentType.Rapid_Sprinkler:
            case TraktorInstrumentType.ZGB_Seeder:
            default:
                break;
        }
    }

    /// <summary>
    /// Unlike TurnOffCarsGUI, this leaves the harvester panel alone, because it belongs to the car
    /// rather than to a trailer.
    /// </summary>
    internal void SetOffTrailersGUI()
    {
        individualFertilizerGUI.gameObject.SetActive(false);
        individualSeederGUI.gameObject.SetActive(false);
        individualPlowGUI.gameObject.SetActive(false);
        individualSprinklerGUI.gameObject.SetActive(false);
    }

    private void ButtonSettings()
    {
        chooseNextCarButton.onClick.AddListener(ChooseNextCar);
    }





    /// <summary>
    /// Removes the static PlayerData subscriptions so the static events stop calling into this
    /// object after it is disabled.
    /// </summary>
    private void OnDisable()
    {
        PlayerData.FuelChanged -= FuelGUIChange;
        PlayerData.FuelChanged -= CheckForEmptyPetrolTank;
        PlayerData.DurabilityChanged -= DurabilityGUIChange;
        PlayerData.DurabilityChanged -= CheckIfCarBroken;
    }


    /// <summary>
    /// The refill reminder fires below 80% fuel. The engine is killed below 2%; for example, 1.5 of
    /// 100 gives 0.015. The engine restarts only when fuel is at least 2% and durability at least
    /// 8%. CheckIfCarBroken uses the same restart condition, so a change to either value can bring
    /// the engine back.
    /// </summary>
    void CheckForEmptyPetrolTank()
    {
        if (playerRCC == null)
        {
            return;
        }

        if (PlayerData.Fuel / PlayerData.MaxFuel < 0.8f && messageRefillNeededBlocker == false)
        {
            StartCoroutine(ShowMessageRefillNeeded());
        }

        if (PlayerData.Fuel / PlayerData.MaxFuel < 0.02)
        {
            if (playerRCC.engineRunning == true)
            {
                playerRCC.KillOrStartEngine();
                popupInfo.Show("YOU OUT OF FUEL\n CALL RESCUE");
            }
        }
        else if (PlayerData.Durability / PlayerData.MaxDurability >= 0.08 && PlayerData.Fuel / PlayerData.MaxFuel >= 0.02 && !playerRCC.engineRunning)
        {
            playerRCC.KillOrStartEngine();
        }
    }

    /// <summary>
    /// The waits use scaled time, so while the game is paused neither the message nor the unblock
    /// happens.
    /// </summary>
    private IEnumerator ShowMessageRefillNeeded()
    {
        messageRefillNeededBlocker = true;
        yield return new WaitForSeconds(3f);
        popupInfo.ShowTimeIndependent("You need to refill your vehicle");
        yield return new WaitForSeconds(40f);
        messageRefillNeededBlocker = false;
    }

    private IEnumerator ShowMessageRepairNeeded()
    {
        messageRepairNeededBlocker = true;        
        yield return new WaitForSeconds(3f);
        popupInfo.ShowTimeIndependent("You need to repair your vehicle");
        yield return new WaitForSeconds(40f);
        messageRepairNeededBlocker = false;
    }

    /// <summary>
    /// Mirrors the fuel check for durability: a reminder below 80%, an engine stop below 8%, and a
    /// restart once both thresholds are met again.
    /// </summary>
    void CheckIfCarBroken()
    {
        if (playerRCC == null)
        {
            return;
        }
        if (PlayerData.Durability / PlayerData.MaxDurability < 0.8f && messageRepairNeededBlocker == false)
        {
            StartCoroutine(ShowMessageRepairNeeded());
        }
        if (PlayerData.Durability / PlayerData.MaxDurability < 0.08)        
        {
            if (playerRCC.engineRunning == true)
            {
                playerRCC.KillOrStartEngine();
                popupInfo.Show("YOU BROKE\n CALL RESCUE");
            }
        }
        else if (PlayerData.Durability / PlayerData.MaxDurability >= 0.08 && PlayerData.Fuel / PlayerData.MaxFuel >= 0.02 && !playerRCC.engineRunning)
        {
            playerRCC.KillOrStartEngine();
        }
    }


    /// <summary>
    /// Rounded percentage of the maximum; for example, 37.6 of 100 shows "38%".
    /// </summary>
    void FuelGUIChange()
    {
        fuelText.text = Mathf.RoundToInt((PlayerData.Fuel / PlayerData.MaxFuel * 100)) + "%";
    }

    void DurabilityGUIChange()
    {
        breakingText.text = Mathf.RoundToInt((PlayerData.Durability / PlayerData.MaxDurability * 100)) + "%";
    }

    /// <summary>
    /// Drains 0.0002 fuel and 0.0001 durability per second of scaled time, only while the engine
    /// runs and speed exceeds 0.1. Each subtraction raises the PlayerData change events, which
    /// drive the displays and the engine checks.
    /// </summary>
    IEnumerator ConsumeFuelAndApplyCarWear()
    {
        WaitForSeconds wfs = new WaitForSeconds(1);
        while (true)
        {
            if (playerRCC != null && playerRCC.engineRunning && playerRCC.speed > 0.1f)
            {
                PlayerData.Fuel -= 0.0002f;
                PlayerData.Durability -= 0.0001f;
            }

            yield return wfs;
        }
    }

    /// <summary>
    /// RemoveAllListeners clears only listeners added in code, so each call replaces the previous
    /// action. The hide listener is added after the action, so the action runs before the button
    /// disappears.
    /// </summary>
    public void SetFuelInteractionButton(bool setActive, string text, UnityEngine.Events.UnityAction action, bool interactible = true, bool setActiveSubtext = false)
    {
        interactionSubTextGO.SetActive(setActiveSubtext);
        interactionButtonGO.SetActive(setActive);
        interactionButton.interactable = interactible;
        interactionButtonText.text = text;
        interactionButton.onClick.RemoveAllListeners();
        interactionButton.onClick.AddListener(action);
        if (setActive)
        {
            interactionButton.onClick.AddListener(() =>
            {
                // hide the button after clicking
                interactionButtonGO.SetActive(false);
            });
        }
    }

    public void SetGarage(bool setActive)
    {
        garageButton.gameObject.SetActive(setActive);
        // A listener is added only when the button has no persistent, inspector-assigned handlers.
        if (garageButton.onClick.GetPersistentEventCount() < 1)
        {
            garageButton.onClick.AddListener(delegate
            {
                garageMenu.SetActive(true);
                rccCanvas.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Finishes a fertilizer delivery: it counts the delivery toward the task, clears the bought
    /// flag so the delivery cannot repeat, and refills the player's fertilizer trailer to its
    /// maximum.
    /// </summary>
    public void SetHomeStore(ShopCargo shopCargo)
    {
        if (shopCargo.FertilizerBought)
        {
            instance.taskController.IncrementItem(ItemType.DeliveredToHomeStore, 1);
            instance.popupInfo.Show("You successfully delivered your purchases.");
            shopCargo.FertilizerBought = false;
            PlayerTrailer t = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == TraktorInstrumentType.Fertilizer);
            t.Capacity = t.MaxCapacity;
        }

    }

    public void SetShop(bool setActive)
    {
        shopButton.gameObject.SetActive(setActive);
        // Hiding the shop resumes time, because opening the shop through its button pauses it.
        if (!setActive)
        {
            Play();
        }
        if (shopButton.onClick.GetPersistentEventCount() < 1)
        {
            // Removing listeners before adding one keeps repeated calls from stacking open-shop
            // handlers.
            shopButton.onClick.RemoveAllListeners();
            shopButton.onClick.AddListener(delegate
            {
                MIBEVO_Show.Instance.ShowNow();
                shopMenu.SetActive(true);
                rccCanvas.SetActive(false);
                shopButton.gameObject.SetActive(false);
                Pause();
            });

        }
    }

    /// <summary>
    /// The button is rebound only when a container is passed; a null container just changes
    /// visibility and keeps the old handler.
    /// </summary>
    public void SetSellButton(bool setActive, CargoContainer cargoContainer)
    {
        sellButton.gameObject.SetActive(setActive);
        if (cargoContainer != null)
        {
            // Each bottle is worth 60 gold, and the count is read when the button is clicked; for
            // example, 5 bottles give 300 gold, after which the container is emptied.
            int priceForWineBottle = 60;
            sellButton.onClick.RemoveAllListeners();
            sellButton.onClick.AddListener(delegate
            {
                sellButton.gameObject.SetActive(false);
                PlayerData.Gold += priceForWineBottle * cargoContainer.Wine;
                instance.popupInfo.Show("Sold for " + priceForWineBottle * cargoContainer.Wine);
                cargoContainer.Wine = 0;
                if (instance.taskController)
                {
                    instance.taskController.Sold++;
                }
            });
        }
    }

    /// <summary>
    /// Works the same way as SetFuelInteractionButton, but for the separate repair button.
    /// </summary>
    public void SetRepairInteractionButton(bool setActive, string text, UnityEngine.Events.UnityAction action, bool interactible = true, bool setActiveSubtext = false)
    {
        interactionRepairSubTextGO.SetActive(setActiveSubtext);
        interactionRepairButtonGO.SetActive(setActive);
        interactionRepairButton.interactable = interactible;
        interactionRepairButtonText.text = text;
        interactionRepairButton.onClick.RemoveAllListeners();
        interactionRepairButton.onClick.AddListener(action);
        if (setActive)
        {
            interactionRepairButton.onClick.AddListener(() =>
            {
                // hide the button after clicking
                interactionRepairButtonGO.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Resumes time one second of scaled time after Start.
    /// </summary>
    IEnumerator StartGame()
    {
        yield return new WaitForSeconds(1f);
        Play();
    }

    /// <summary>
    /// Keeps the map marker 200 units above the car and matches its rotation, updating once per
    /// second of scaled time.
    /// </summary>
    IEnumerator MovePlayerMark()
    {
        WaitForSeconds wfs = new WaitForSeconds(1);
        while (true)
        {
            playerMark.transform.position = playerTransform.position + Vector3.up * 200;
            playerMark.transform.rotation = playerTransform.rotation;
            yield return wfs;
        }
    }

    public void TurnOffCarsGUI()
    {
        individualHarvesterGUI.gameObject.SetActive(false);
        individualFertilizerGUI.gameObject.SetActive(false);
        individualSeederGUI.gameObject.SetActive(false);
        individualPlowGUI.gameObject.SetActive(false);
        individualSprinklerGUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Disables the old car's controller, then activates the car of the given type and points the
    /// camera and headlights at it. FirstOrDefault returns null when no car matches, and the next
    /// line then fails. The stored car info is updated before CarChanged is raised.
    /// </summary>
    public void ChooseCar(CarType type)
    {
        TurnOffCarsGUI();

        playerCar.view.GetComponent<RCCCarControllerV2>().enabled = false;
        playerCar = cars.FirstOrDefault(i => i.type == type);
        playerCar.view.SetActive(true);
        playerCar.view.GetComponent<RCCCarControllerV2>().enabled = true;

        playerTransform = playerCar.transform;
        FindObjectOfType<RCCCarCamera>().playerCar = playerTransform;
        playerHeadLights = playerCar.GetComponentInChildren<HeadLights>();

        if (playerHeadLights == null)
        {
            Debug.LogWarning("There's no headlights on player's car");
        }

        commonGUI.SetActive(true);
        commonCarGUI.SetActive(true);
        SetActiveIndividualGUI();

        currentPlayerCarInfo = PlayerData.instance.playerCars.FirstOrDefault(i => i.type == playerCar.type);

        if (CarChanged != null)
        {
            CarChanged();
        }
    }

    void ChooseNextCar()
    {
        TurnOffCarsGUI();

        playerCar.view.GetComponent<RCCCarControllerV2>().enabled = false;
        // Steps to the next car in array order and wraps around; with 3 cars, index 2 goes back to
        // 0.
        int i = cars.ToList().IndexOf(playerCar);
        if (i + 1 == cars.ToList().Count)
        {
            i = 0;
        }
        else
        {
            i++;
        }
        playerCar = cars.ToList()[i];
        playerCar.view.SetActive(true);
        playerCar.view.GetComponent<RCCCarControllerV2>().enabled = true;
        playerTransform = playerCar.transform;
        FindObjectOfType<RCCCarCamera>().playerCar = playerTransform;
        playerHeadLights = playerCar.GetComponentInChildren<HeadLights>();

        if (playerHeadLights == null)
        {
            Debug.LogWarning("There's no headlights on player's car");
        }

        commonGUI.SetActive(true);
        commonCarGUI.SetActive(true);
        SetActiveIndividualGUI();

        currentPlayerCarInfo = PlayerData.instance.playerCars.FirstOrDefault(c => c.type == playerCar.type);

        if (CarChanged != null)
        {
            CarChanged();
        }
    }


    /// <summary>
    /// Initial selection, called from Awake. Mission mode activates only the task's car. Free mode
    /// activates every car's view but turns off every controller, so the other cars stay in the
    /// scene without input. First throws if no car matches. CarChanged is not raised here, because
    /// Start performs the setup itself.
    /// </summary>
    void ChooseCar()
    {
        TurnOffCarsGUI();
        if (PlayerData.GameRegime == GameRegime.Mission)
        {
            playerCar = cars.First(car => car.type == taskController.currentTask.carType);
        }
        else if (PlayerData.GameRegime == GameRegime.Free)
        {
            if (PlayerData.instance != null)
            {
                playerCar = cars.First(car => car.type == PlayerData.instance.GetCurrentCar().type);
            }
            else
            {
                playerCar = cars.First();
            }
            foreach (var car in cars)
            {
                car.view.SetActive(true);
                car.view.GetComponent<RCCCarControllerV2>().enabled = false;
            }
        }


        playerCar.view.SetActive(true);
        playerCar.view.GetComponent<RCCCarControllerV2>().enabled = true;

        // Reactivates every particle object under the chosen car, and the mud flag starts cleared.
        var pars = playerCar.view.GetComponentsInChildren<ParticleSystem>();

        foreach (var par in pars)
        {
            par.transform.gameObject.SetActive(true);
        }

        instance.inDirt = false;

        playerTransform = playerCar.transform;
        FindObjectOfType<RCCCarCamera>().playerCar = playerTransform;

        playerHeadLights = playerCar.GetComponentInChildren<HeadLights>();
        if (playerHeadLights == null)
        {
            Debug.LogWarning("There's no headlights on player's car");
        }

        commonGUI.SetActive(true);
        commonCarGUI.SetActive(true);
        SetActiveIndividualGUI();

        // In Mission mode the car is moved to the task's start transform when one is set.
        if (taskController.currentTask.startPosition != null && PlayerData.GameRegime == GameRegime.Mission)
        {
            instance.playerTransform.transform.position = taskController.currentTask.startPosition.position;
            instance.playerTransform.transform.rotation = taskController.currentTask.startPosition.rotation;

        }
    }

    /// <summary>
    /// Only the harvester has its own car panel; Traktor only logs, and other types show nothing.
    /// </summary>
    public void SetActiveIndividualGUI()
    {
        switch (playerCar.type)
        {
            case CarType.Traktor:
                Debug.Log("Here you can set individual GUI for Traktor");
                break;
            case CarType.Harvester:
                individualHarvesterGUI.gameObject.SetActive(true);
                break;
            
        }
    }

    /// <summary>
    /// When the saved flag is 0, the tutorial is marked complete one frame later instead of being
    /// played.
    /// </summary>
    void CheckTutorialComplition(CarType car)
    {
        if (PlayerData.tutorialCompleted == 0)
        {
            StartCoroutine(CompletedTutorialSubstitute());
        }
    }

    IEnumerator CompletedTutorialSubstitute()
    {
        yield return null;
        TutorialCompleted();
    }

    public void TutorialCompleted()
    {
        PlayerData.instance.TutorialCompleted();
        PlayerData.instance.SaveData();
    }

    void ShowWinMenu()
    {
        // A rating prompt appears after mission levels 1, 3 and 5.
        if (PlayerData.missionLevel == 1 || PlayerData.missionLevel == 3 || PlayerData.missionLevel == 5)
        {
            AppAdvisory.VSRATE.RateUsManager.ShowRateUsMessage();
        }
        TurnOffCarsGUI();
        AudioManager.instance.PlaySound("win");
        StartCoroutine(InvokeAdOnLevelEnded());

        // ее лучше вызвать сразу, ибо если win screen забьет том же самом, и мы поставим игру на паузу, громкость сразу отключится
        Pause();
        // The highest unlocked level advances only when the highest level was just played, and
        // stops at 30; winning level 30 leaves it at 30.
        if (PlayerData.missionLevel == PlayerData.highestLevel && PlayerData.missionLevel < 30)
        {
            PlayerData.highestLevel++;
        }
        // The reward is added and saved before the win menu shows it.
        taskController.AddGold(taskController.currentTask.reward);
        PlayerData.instance.SaveData();
        taskController.gameGUI.SetActive(false);

        winMenu.Show(taskController.currentTask.reward);

        // Hides the pause and money elements by child name, so the win screen has no pause path.
        commonGameGUI.transform.Find("Pause").gameObject.SetActive(false);
        commonGameGUI.transform.Find("Money").gameObject.SetActive(false);

        instance.commonGUI.SetActive(false);

        PlayerData.instance.SaveData();

        MIBEVO_Show.Instance.ShowNow();
    }

    void ShowTaskCompletionMenu()
    {
        AudioManager.instance.PlaySound("win");
        StartCoroutine(InvokeAdOnLevelEnded());

        // ее лучше вызвать сразу, ибо если win screen забьет том же самом, и мы поставим игру на паузу, громкость сразу отключится
        Pause();
        // Free-ride rewards go through the task controller's AddGold, like mission rewards.
        taskController.AddGold(freeRideTaskController.CurrentTask.reward);
        PlayerData.instance.SaveData();

        taskCompletionMenu.Show(freeRideTaskController.CurrentTask.reward);
    }

    /// <summary>
    /// Time stops before the lose screen appears, and YouLose subscribers are notified afterwards.
    /// </summary>
    public void GameOver()
    {
        Pause();
        taskController.gameGUI.SetActive(false);
        instance.commonGUI.SetActive(false);
        lose_screen.SetActive(true);
        TurnOffCarsGUI();

        if (YouLose != null)
        {
            YouLose();
        }
        AudioManager.instance.PlaySound("fail");
        StartCoroutine(InvokeAdOnLevelEnded());
    }

    IEnumerator InvokeAdOnLevelEnded()
    {
        float timeElapsed = 0f;
        while (timeElapsed < 2f)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// A timeScale of 0 freezes physics and every scaled wait in this class until Play is called.
    /// </summary>
    public void Pause()
    {
        Time.timeScale = 0;
    }

    public void Play()
    {
        Time.timeScale = 1;
    }

    /// <summary>
    /// Play runs before the load because timeScale is global and would otherwise carry over into
    /// the new scene in a paused state.
    /// </summary>
    public void Restart()
    {
        Play();
        AppAdvisory.VSRATE.RateUsManager.ShowRateUs(false);
        SceneManager.LoadScene("game");
    }

    public void Menu()
    {
        Play();
        AppAdvisory.VSRATE.RateUsManager.ShowRateUs(false);
        SceneManager.LoadScene("menu");
    }

    /// <summary>
    /// Moves on to the next mission level and saves it before reloading the scene, so the reloaded
    /// scene reads the new level.
    /// </summary>
    public void NextLevel()
    {
        Play();
        AppAdvisory.VSRATE.RateUsManager.ShowRateUs(false);
        PlayerData.missionLevel++;
        PlayerData.instance.SaveData();
        SceneManager.LoadScene("game");
    }

    [ContextMenu("LoadHigest")]
    public void LoadLast()
    {
        // Jumps to the highest unlocked level without saving, and can also be started from the
        // inspector's context menu.
        PlayerData.missionLevel = PlayerData.highestLevel;
        SceneManager.LoadScene("game");
    }

    /// <summary>
    /// Mode 1 uses the on-screen wheel, mode 2 the accelerometer, and mode 3 neither; any other
    /// value is stored but leaves the controller unchanged.
    /// </summary>
    public void SetStereringType(int i)
    {
        PlayerData.steeringType = i;
        RCCCarControllerV2 RCC = instance.playerTransform.GetComponent<RCCCarControllerV2>();
        if (PlayerData.steeringType == 1)
        {
            RCC.steeringWheelControl = true;
            RCC.useAccelerometerForSteer = false;
        }
        if (PlayerData.steeringType == 2)
        {
            RCC.steeringWheelControl = false;
            RCC.useAccelerometerForSteer = true;
        }
        if (PlayerData.steeringType == 3)
        {
            RCC.useAccelerometerForSteer = false;
            RCC.steeringWheelControl = false;
        }
    }

    public void Popup(string message)
    {
        // Takes a popup from the pool under the key "Popup", places it at the car, then shifts it
        // 0.2 units up along the car's own up axis.
        InGamePopup g = pull.Pop("Popup").GetComponent<InGamePopup>();
        g.Show(playerTransform.position, Color.white, message, 0);
        g.transform.Translate(0, 0.2f, 0, playerTransform);
    }

    /// <summary>
    /// Normally moves the car to the nearest reset point. If fuel is below 6%, the car goes to
    /// resPoints[1] instead; if not, and durability is below 8%, it goes to resPoints[0]. The fuel
    /// check comes first, so a car low on both goes to resPoints[1]. At least two reset points must
    /// exist.
    /// </summary>
    public void RescueButton()
    {
        var rescuePosition = GetClosestResetPoint();
        if (PlayerData.Fuel / PlayerData.MaxFuel < 0.06)
        {
            rescuePosition = instance.resPoints[1];
        }
        else if (PlayerData.Durability / PlayerData.MaxDurability < 0.08)
        {
            rescuePosition = instance.resPoints[0];
        }

        playerTransform.position = rescuePosition.position;
        playerTransform.rotation = rescuePosition.rotation;
        StartCoroutine(FreezeCarRigidbody());
    }

    /// <summary>
    /// Takes the car out of physics simulation for half a second of scaled time after the teleport,
    /// then hands it back to physics.
    /// </summary>
    IEnumerator FreezeCarRigidbody()
    {
        playerTransform.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        yield return new WaitForSeconds(0.5f);
        playerTransform.gameObject.GetComponent<Rigidbody>().isKinematic = false;
    }

    /// <summary>
    /// Linear search for the point nearest the car; it returns null when resPoints is empty.
    /// </summary>
    Transform GetClosestResetPoint()
    {
        Transform result = null;
        float closestDistance = float.PositiveInfinity;
        Vector3 playerPosition = playerTransform.position;
        foreach (Transform t in instance.resPoints)
        {
            float distance = Vector3.Distance(t.position, playerPosition);
            if (distance < closestDistance)
            {
                result = t;
                closestDistance = distance;
            }
        }
        return result;
    }

    /// <summary>
    /// Needs headlights on the current car; ChooseCar only logs a warning when they are missing.
    /// </summary>
    public void ChangeLight()
    {
        LightStates s = playerHeadLights.ChangeLight();
        ShowSprite(s);
    }

    /// <summary>
    /// All three indicators are cleared first, so exactly one shows for a known state and none for
    /// any other.
    /// </summary>
    void ShowSprite(LightStates ls)
    {
        lightOff.SetActive(false);
        lightNear.SetActive(false);
        lightFar.SetActive(false);
        switch (ls)
        {
            case LightStates.OFF:
                lightOff.SetActive(true);
                break;
            case LightStates.NEAR:
                lightNear.SetActive(true);
                break;
            case LightStates.FAR:
                lightFar.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Sets the flag before loading the menu scene, so the menu can read it after the load.
    /// </summary>
    public void UpgradeFlag()
    {
        PlayerData.instance.goToUpgradeMenuFlag = true;
        SceneManager.LoadScene("menu");
    }

    public void Save()
    {
        PlayerData.instance.SaveData();
    }

    public void EnableElementsForPlayerGUI(bool enable)
    {
        // The map button is toggled only while playerPerson is active; otherwise the call changes
        // nothing.
        if (instance.playerPerson.gameObject.activeSelf)
            playerMapButton.gameObject.SetActive(enable);
    }
}
