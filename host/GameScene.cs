// Scene "game", built in code as Unity's scene loading would: the plainest objects that the game's scripts look
// up, wired as Unity's inspector would wire them. The mission list is scene data: one Task per mission type.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Builds the game scene from code in one call to Build. References go into GameManager's fields
/// directly, or through reflection for non-public fields.
/// </summary>
public static class GameScene
{
    /// <summary>One mission of each kind, levels 0 to 16; level 1 is the tutorial level.</summary>
    static readonly ItemType[] Kinds =
    {
        ItemType.GoHomeWithTrailer, ItemType.Plowed, ItemType.Fertilized, ItemType.SeedsBought, ItemType.Sow,
        ItemType.Watered, ItemType.Harvest, ItemType.LoadedInContainer, ItemType.GrapeDeliveredToWinary,
        ItemType.SugarBought, ItemType.SugarDeliveredToWinary, ItemType.FertilizerBought, ItemType.DeliveredToHomeStore,
        ItemType.Sold, ItemType.Refuel, ItemType.Repaired, ItemType.WorkerHired
    };

    /// <summary>The mission of each level, index = level: the kinds, then levels 17 to 30 take them again from level 1's.</summary>
    public static readonly ItemType[] Missions = Kinds.Concat(Kinds.Skip(1).Take(30 - 16)).ToArray();

    /// <summary>
    /// Set at the start of Build and used by every builder and by the button callbacks made here,
    /// which call it when tapped later.
    /// </summary>
    static GameManager gm;
    /// <summary>
    /// Root of every screen element; it is made before any GUI builder runs.
    /// </summary>
    static Transform canvas;

    public static void Build()
    {
        // PlayerData and GameManager come first because every builder below writes into gm.
        Add<PlayerData>(Make("PlayerData"));
        gm = Add<GameManager>(Make("GameManager"));

        canvas = Make("Canvas").transform;
        // The order matters. BuildManagers reads gm.winMenu, gm.lose_screen and gm.commonCarGUI
        // made by BuildGui. BuildInstruments finds the Reel on gm.cars[1] from BuildCars.
        // BuildStations' worker looks up the Field from BuildField. BuildMissions finds "Home" and
        // "Worker" from BuildStations, and BuildFreeRide finds "FinishPoint" from BuildMissions.
        BuildGui();
        BuildManagers();
        BuildCars();
        BuildField();
        BuildInstruments();
        BuildStations();
        BuildMissions();
        BuildFreeRide();
        BuildWorld();
    }

    // ---- helpers ----

    static GameObject Make(string name, Transform parent = null, float x = 0, float z = 0, bool active = true)
    {
        var go = new GameObject(name);
        // Parenting with false keeps the local values, and the position is then set in the
        // parent's space on the ground plane (y is 0).
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, 0, z);
        // The object is deactivated before callers add components, so components added to an
        // inactive object wait for its activation before their Awake and OnEnable run.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    static BoxCollider Trigger(GameObject go, bool enabled = true)
    {
        var c = Add<BoxCollider>(go);
        // A trigger collider reports overlaps without blocking. The harvester's reel and spout get
        // disabled ones.
        c.isTrigger = true;
        c.enabled = enabled;
        return c;
    }

    static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        var t = Add<Text>(Make(name, parent, active: active));
        t.text = text;
        return t;
    }

    static Button Tap(string name, Transform parent, UnityAction onClick = null, bool active = true)
    {
        var go = Make(name, parent, active: active);
        Add<Image>(go);
        var b = Add<Button>(go);
        // Buttons built without a callback get no listener here.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>A button with its caption as first child, as the interaction buttons are.</summary>
    static Button CaptionedTap(string name, Transform parent, bool active = true)
    {
        var b = Tap(name, parent, null, active);
        Label("Caption", b.transform);
        return b;
    }

    static void Set(object target, string field, object value)
    {
        // Reaches non-public fields by name. GetField does not see private fields declared on a
        // base class, and for an unknown name it returns null, so SetValue then throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static Sprite Picture(string name)
    {
        // The sprite carries only a name, which Commands' show prints for icons and buttons.
        return new Sprite { name = name };
    }

    static GameObject Icon(string name, Transform parent, bool active)
    {
        var go = Make(name, parent, active: active);
        Add<Image>(go).sprite = Picture(name);
        return go;
    }

    /// <summary>A text panel: its message, and an OK button that hides it and resumes the game.</summary>
    static GameObject Panel(string name, Transform parent, string message = "")
    {
        // Every panel starts hidden.
        var panel = Make(name, parent, active: false);
        Label("Message", panel.transform, message);
        // The callback closes over this panel, so each OK hides only its own panel before resuming
        // through gm.Play.
        Tap("OK", panel.transform, () => { panel.SetActive(false); gm.Play(); });
        return panel;
    }

    // ---- the screen ----

    static void BuildGui()
    {
        var commonGameGui = Make("CommonGameGUI", canvas);
        Make("Pause", commonGameGui.transform);
        // The money label is the "Value" child of "Money", so its path is
        // Canvas/CommonGameGUI/Money/Value.
        gm.moneyText = Label("Value", Make("Money", commonGameGui.transform).transform);
        gm.commonGameGUI = commonGameGui;

        var common = Make("CommonGUI", canvas);
        gm.commonGUI = common;
        gm.fuelText = Label("Fuel", common.transform);
        gm.breakingText = Label("Durability", common.transform);
        gm.chooseNextCarButton = Tap("NextCar", common.transform);
        Tap("LightButton", common.transform, gm.ChangeLight);
        // Of the three light icons only LightOff starts visible.
        gm.lightOff = Icon("LightOff", common.transform, true);
        gm.lightNear = Icon("LightNear", common.transform, false);
        gm.lightFar = Icon("LightFar", common.transform, false);
        // The refill and repair buttons and their "Not enough money" texts start hidden. Each
        // button carries a Caption child.
        gm.interactionButtonGO = CaptionedTap("RefillButton", common.transform, false).gameObject;
        gm.interactionSubTextGO = Label("RefillSubText", common.transform, "Not enough money", false).gameObject;
        gm.interactionRepairButtonGO = CaptionedTap("RepairButton", common.transform, false).gameObject;
        gm.interactionRepairSubTextGO = Label("RepairSubText", common.transform, "Not enough money", false).gameObject;
        gm.sellButton = Tap("SellButton", common.transform, null, false);
        gm.shopButton = Tap("ShopButton", common.transform, null, false);
        gm.garageButton = Tap("GarageButton", common.transform, null, false);
        gm.loadCargoToHomeStoreButton = Tap("HomeStoreButton", common.transform, null, false);
        gm.playerMapButton = Tap("PlayerMapButton", common.transform, null, false);

        var rescuePanel = Make("RescuePanel", canvas, active: false);
        var rescue = Add<RescueLogic>(rescuePanel);
        // Call pays, then notifies gm, then closes the panel. Cancel only closes it, and
        // RescueButton on CommonGUI opens it.
        rescue.callButton = Tap("Call", rescuePanel.transform, () =>
        {
            rescue.PayForRescue();
            gm.RescueButton();
            rescuePanel.SetActive(false);
        });
        Tap("Cancel", rescuePanel.transform, () => rescuePanel.SetActive(false));
        Tap("RescueButton", common.transform, () => rescuePanel.SetActive(true));

        var carGui = Make("CarGUI", canvas);
        gm.commonCarGUI = carGui;
        // The three steering buttons pass types 1, 2 and 3.
        Tap("SteeringWheel", carGui.transform, () => gm.SetStereringType(1));
        Tap("SteeringTilt", carGui.transform, () => gm.SetStereringType(2));
        Tap("SteeringArrows", carGui.transform, () => gm.SetStereringType(3));
        gm.rccCanvas = Make("RCCCanvas", canvas);
        gm.garageMenu = Make("GarageMenu", canvas, active: false);
        // Back swaps the garage menu for the RCC canvas.
        Tap("Back", gm.garageMenu.transform, () => { gm.garageMenu.SetActive(false); gm.rccCanvas.SetActive(true); });

        // The harvester, fertilizer and seeder GUIs get a container reading of "0%"; the plow and
        // sprinkler GUIs do not. All five start hidden.
        gm.individualHarvesterGUI = IndividualGui("HarvesterGUI", true, "ReelToWorkStateButton", "FillTubeButton");
        gm.individualFertilizerGUI = IndividualGui("FertilizerGUI", true, "FertilizeButton");
        gm.individualSeederGUI = IndividualGui("SeederGUI", true);
        gm.individualPlowGUI = IndividualGui("PlowGUI", false, "PlowButton");
        gm.individualSprinklerGUI = IndividualGui("SprinklerGUI", false, "SprinkleButton");

        // fieldEndedAction receives the Transform of a hidden OK panel.
        gm.fieldEndedAction = Panel("FieldWindow", canvas).transform;
        gm.lose_screen = Make("LoseScreen", canvas, active: false);
        Label("Message", gm.lose_screen.transform, "You lose");
        Tap("Restart", gm.lose_screen.transform, gm.Restart);
        Tap("Menu", gm.lose_screen.transform, gm.Menu);
        gm.lostLogMessage = Label("LostLogMessage", canvas, "You lost the log", false).gameObject;

        gm.winMenu = WinScreen("WinMenu");
        Tap("Next", gm.winMenu.transform, gm.NextLevel);
        Tap("Restart", gm.winMenu.transform, gm.Restart);
        Tap("Menu", gm.winMenu.transform, gm.Menu);
        gm.taskCompletionMenu = WinScreen("TaskCompletionMenu");
        // Continue hides the task completion screen before resuming.
        var completion = gm.taskCompletionMenu.gameObject;
        Tap("Continue", completion.transform, () => { completion.SetActive(false); gm.Play(); });

        gm.popupInfo = Popup("Popup");
        gm.popupInfo2 = Popup("Popup2");
        gm.playerMark = Make("PlayerMark");

        BuildShopMenu();
        BuildPlayerPerson();
        var slider = Make("Slider", canvas);
        Add<Slider>(slider);
        Make("Fill Area", slider.transform);
        Add<SliderKostil>(slider);
    }

    static Transform IndividualGui(string name, bool withContainer, params string[] buttons)
    {
        var gui = Make(name, canvas, active: false);
        // The reading is the "Value" child of ContainerPercentage.
        if (withContainer) Label("Value", Make("ContainerPercentage", gui.transform).transform, "0%");
        foreach (var b in buttons) Tap(b, gui.transform);
        return gui.transform;
    }

    static WinScreen WinScreen(string name)
    {
        var go = Make(name, canvas, active: false);
        var screen = Add<WinScreen>(go);
        screen.rewardText = Label("Reward", go.transform);
        return screen;
    }

    static PopupInfo Popup(string name)
    {
        var go = Make(name, canvas, active: false);
        var popup = Add<PopupInfo>(go);
        popup.label = Label("Label", go.transform);
        // Each popup gets show_time 2 and flash_time 1.
        popup.show_time = 2f;
        popup.flash_time = 1f;
        return popup;
    }

    static void BuildShopMenu()
    {
        var menu = Make("ShopMenu", canvas, active: false);
        gm.shopMenu = menu;
        var shop = Add<Shop>(menu);
        shop.seedsButton = Tap("Seeds", menu.transform);
        shop.fertilizerButton = Tap("Fertilizer", menu.transform);
        shop.sugarButton = Tap("Sugar", menu.transform);
        shop.homeButton = Tap("Home", menu.transform);
        shop.earnButton = Tap("Earn", menu.transform);
        shop.message = Label("Message", menu.transform);
        shop.moneyText = Label("Money", menu.transform);
        shop.seedsPriceText = Label("SeedsPrice", menu.transform);
        shop.fertilizerPriceText = Label("FertilizerPrice", menu.transform);
        shop.sugarPriceText = Label("SugarPrice", menu.transform);
        shop.seedsContainer = Make("SeedsGoods", menu.transform);
        shop.fertilizerContainer = Make("FertilizerGoods", menu.transform);
        shop.sugarContainer = Make("SugarGoods", menu.transform);
    }

    static void BuildPlayerPerson()
    {
        // The player person is a root object at z -20 that starts inactive.
        var person = Make("PlayerPerson", null, 0, -20, false);
        gm.playerPerson = person.transform;
        var playerCanvas = Make("PlayerCanvas", canvas, active: false);
        var area = Make("JoystickArea", playerCanvas.transform, 100);
        Add<Image>(Make("Back", area.transform));
        var knob = Make("Knob", area.transform);
        // The knob's Image is both the image beside the Joystick and the reference handed to
        // gui.joystick.
        var knobImage = Add<Image>(knob);
        Add<Joystick>(knob);
        Add<JoystickDraw>(area);
        var gui = Add<FirstPersonControllerGUI>(person);
        gui.playerCanvas = playerCanvas;
        gui.joystick = knobImage;
        gui.lookImage = Add<Image>(Make("LookImage", playerCanvas.transform));
    }

    // ---- managers ----

    static void BuildManagers()
    {
        var pull = Make("Pull");
        // The InGamePopup template sits inactive under Pull/Popup, with its Text child.
        var template = Make("InGamePopup", Make("Popup", pull.transform).transform, active: false);
        Add<InGamePopup>(template);
        Label("Text", template.transform);
        gm.pull = Add<MonoPull>(pull);

        var tc = Add<TaskController>(Make("TaskController"));
        // The SphereCollider is not added here, so it has to come with the TaskController
        // component itself. Here it is made a trigger; the same holds for the free-ride controller
        // below.
        tc.GetComponent<SphereCollider>().isTrigger = true;
        tc.arrow = Make("Arrow").transform;
        tc.gameGUI = Make("GameGUI", canvas);
        tc.win_screen = gm.winMenu;
        tc.lose_screen = gm.lose_screen;
        // The chained assignment gives the controller and gm the same TextManager. There are two
        // managers, each with its own panel.
        tc.textManager = gm.textManager = TextManager("TaskText", "TaskPanel");
        tc.textManagerCareerRegime = gm.textManagerCareerRegime = TextManager("CareerText", "CareerPanel");
        gm.taskController = tc;
        var free = Add<FreeRideTaskController>(Make("FreeRideTaskController"));
        free.GetComponent<SphereCollider>().isTrigger = true;
        gm.freeRideTaskController = free;

        gm.fieldsController = Add<FieldsController>(Make("FieldsController"));
        // PlugButton lives under CarGUI and starts hidden.
        gm.fieldsController.plugUnplugInstrument = Tap("PlugButton", gm.commonCarGUI.transform, null, false);
        gm.botController = Add<BotController>(Make("Bots"));
        gm.fogOfWar = Add<FogOfWar>(Make("FogOfWar"));

        var camera = Make("Main Camera");
        // The MainCamera tag lets Camera.main find this camera.
        camera.tag = "MainCamera";
        Add<Camera>(camera);
        Add<RCCCarCamera>(camera);

        var audio = Add<AudioManager>(Make("AudioManager"));
        // Each clip carries only its name.
        audio.clips = new[] { "win", "fail", "farm", "forest", "industrial_zones", "hydraulic" }.Select(n => new AudioClip { name = n }).ToArray();
        audio.soundSource = Add<AudioSource>(Make("Sound", audio.transform));
        audio.backgroundSource = Add<AudioSource>(Make("Background", audio.transform));
        audio.clipSource = Add<AudioSource>(Make("Clip", audio.transform));

        var timer = Add<Timer>(Make("Timer", tc.gameGUI.transform));
        timer.timerObj = Make("TimerBackground", timer.transform);
        timer.timerText = Label("TimerText", timer.transform);
        // Levels 14 and 15 are each given 90 in the time array at the same index.
        timer.levels = new[] { 14, 15 };
        timer.time = new[] { 90f, 90f };
    }

    static TextManager TextManager(string name, string panelName)
    {
        var manager = Add<TextManager>(Make(name));
        // The manager's textObject is a hidden OK panel on the canvas.
        Set(manager, "textObject", Panel(panelName, canvas));
        return manager;
    }

    // ---- cars ----

    static void BuildCars()
    {
        // gm.cars keeps this order: index 0 is the tractor at x 0 and index 1 the harvester at x
        // 10. BuildInstruments and BuildWorld rely on these indices.
        var tractor = Car("HeadTracktor", CarType.Traktor, 0);
        var harvester = Car("Harvester", CarType.Harvester, 10);
        Add<Animator>(harvester.gameObject);
        var reel = Make("Reel", harvester.transform, 0, -4);
        // The reel is a TraktorInstrument of type Harvester parented under the harvester car, so
        // Commands' Movers does not move it separately.
        Add<TraktorInstrument>(reel).type = TraktorInstrumentType.Harvester;
        Trigger(reel, false);
        Add<BoxCollider>(Make("AnitSpaceCollider", reel.transform));
        var tube = Make("HarvesterTube", harvester.transform, 2, 0);
        Add<Animator>(tube);
        // Local positions add up along the parents: the harvester at x 10, the tube at local 2 and
        // the spout at local 3 give the spout world x 15.
        var spout = Make("Tube", tube.transform, 3, 0);
        Trigger(spout, false);
        var filler = Add<ContainerFillerInstrument>(spout);
        filler.particles = Add<ParticleSystem>(Make("Grain", spout.transform));
        gm.cars = new[] { tractor, harvester };
        // The tractor starts as the player's car, both as CarView and as transform.
        gm.playerCar = tractor;
        gm.playerTransform = tractor.transform;
        gm.resPoints = new[] { Make("ResetPoint0", null, -20, 0).transform, Make("ResetPoint1", null, -40, 0).transform };
    }

    static CarView Car(string name, CarType type, float x)
    {
        var go = Make(name, null, x, 0);
        // Every car is tagged "Player", and its RCC controller is added disabled.
        go.tag = "Player";
        var view = Add<CarView>(go);
        view.type = type;
        view.view = go;
        Add<RCCCarControllerV2>(go).enabled = false;
        Add<Rigidbody>(go);
        Add<BoxCollider>(go);
        // The connection point is 2 units behind the car.
        Make("TrailerConnectionPoint", go.transform, 0, -2);
        var lights = Add<HeadLights>(Make("HeadLights", go.transform));
        // Both light groups start off.
        lights.nearLights = Make("Near", lights.transform, active: false);
        lights.farLights = Make("Far", lights.transform, active: false);
        return view;
    }

    // ---- field work ----

    static void BuildField()
    {
        var go = Make("Field", null, 0, 100);
        var field = Add<Field>(go);
        field.fieldInfo.fieldName = "Field";
        field.mapMark = Add<SpriteRenderer>(Make("MapMark", go.transform));
        field.plowSprite = Picture("plow");
        field.seedSprite = Picture("seed");
        field.wetSprite = Picture("wet");
        field.fertilizeSprite = Picture("fertilize");
        field.harviestSprite = Picture("harvest");
    }

    static void BuildInstruments()
    {
        // Instruments stand in a row at x 40, 60, 80, 100 and 120.
        var plow = Instrument("plow", TraktorInstrumentType.Plow, 40);
        Add<Animator>(plow);
        var seeder = Instrument("terra_Seeder", TraktorInstrumentType.Seeder, 60);
        var sprinkler = Instrument("UF1801_watering", TraktorInstrumentType.Sprinkler, 80);
        Add<Animator>(sprinkler);
        Add<BoxCollider>(sprinkler);
        var fertilizer = Instrument("fertilizer", TraktorInstrumentType.Fertilizer, 100);
        var container = Instrument("Bandit750_Container", TraktorInstrumentType.Bandit750_Container, 120);
        var harvester = gm.cars[1].transform.Find("Reel");
        // The order is plow, seeder, sprinkler, fertilizer, container, then the harvester's Reel.
        gm.fieldsController.instrumentTransforms = new[] { plow, seeder, sprinkler, fertilizer, container, harvester.gameObject }.Select(i => i.transform).ToArray();

        var controllers = Make("InstrumentControllers");
        Add<PlowController>(controllers);
        var sprinklerController = Add<SprinklerController>(controllers);
        sprinklerController.particleRefs = new[] { Add<ParticleSystem>(Make("Water", sprinkler.transform)) };
        Add<FertilizerController>(controllers);
        Add<HarvesterController>(controllers);
        Add<SeederController>(controllers).wineSproutsGO = Enumerable.Range(0, 5).Select(i => Make("Sprout" + i, seeder.transform)).ToArray();
        // These four controllers get the same work and drive sprites; the cast gives the array one
        // element type. SeederController gets none.
        foreach (var c in new[] { controllers.GetComponent<PlowController>() as MonoBehaviour, sprinklerController, controllers.GetComponent<FertilizerController>(), controllers.GetComponent<HarvesterController>() })
        {
            Set(c, "workState", Picture("work"));
            Set(c, "driveState", Picture("drive"));
        }

        var cargo = Add<ShopCargo>(container);
        Set(cargo, "seedObject", Make("SeedBags", container.transform, active: false));
        Set(cargo, "fertilizeObject", Make("FertilizerBags", container.transform, active: false));
        Set(cargo, "sugarObject", Make("SugarBags", container.transform, active: false));
        // The container body is a trigger tagged "Container" holding hidden grape (4), sugar (1)
        // and wine (6) objects.
        var body = Make("Container", container.transform);
        body.tag = "Container";
        Trigger(body);
        var cargoContainer = Add<CargoContainer>(body);
        cargoContainer.type = TraktorInstrumentType.Bandit750_Container;
        cargoContainer.grapeContainers = Enumerable.Range(0, 4).Select(i => Make("Grape" + i, body.transform, active: false)).ToArray();
        cargoContainer.sugarContainers = new[] { Make("Sugar", body.transform, active: false) };
        cargoContainer.wineContainers = Enumerable.Range(0, 6).Select(i => Make("Wine" + i, body.transform, active: false)).ToArray();
        // ShopCargo and CargoContainer share the same six wine objects.
        Set(cargo, "wineBottlesObjects", cargoContainer.wineContainers);
    }

    static GameObject Instrument(string name, TraktorInstrumentType type, float x)
    {
        var go = Make(name, null, x, 0);
        // Each instrument is tagged "Instrument" and gets a kinematic Rigidbody, a joint, a
        // trigger on itself and a solid AnitSpaceCollider child.
        go.tag = "Instrument";
        Add<TraktorInstrument>(go).type = type;
        Add<Rigidbody>(go).isKinematic = true;
        Add<ConfigurableJoint>(go);
        Trigger(go);
        Add<BoxCollider>(Make("AnitSpaceCollider", go.transform));
        // The Zone trigger 3 units ahead carries the TrailerZoneChecker and a highlight child.
        var zone = Make("Zone", go.transform, 0, 3);
        Trigger(zone);
        var checker = Add<TrailerZoneChecker>(zone);
        Make("HighlightTrailer", zone.transform);
        var mapSprite = Make("MapSprite", go.transform);
        Add<SpriteRenderer>(mapSprite);
        checker.trailerSprite = mapSprite;
        return go;
    }

    // ---- stations, services and cargo ----

    static void BuildStations()
    {
        // Station i gets event i and name i at x = 200 + 20*i, so Refill is at 200 and Forest (i
        // 9) at 380. names needs at least as many entries as CarEvents has values, in the same
        // order.
        var events = (CarEvents[])Enum.GetValues(typeof(CarEvents));
        var names = new[] { "Refill", "Repair", "Garage", "Shop", "Home", "Train", "Bakery", "Grainary", "FieldForSale", "Forest" };
        for (int i = 0; i < events.Length; i++)
        {
            var go = Make(names[i], null, 200 + 20 * i, 0);
            Trigger(go);
            Add<CarInteraction>(go).carStat = events[i];
            Make("Highlight", go.transform);
        }

        // SellPoint is at x 400 and Winary at 420, past the last station.
        var sellPoint = Make("SellPoint", null, 400, 0);
        Trigger(sellPoint);
        Add<CargoSellPoint>(sellPoint);

        var prefabs = Make("Prefabs", null, 0, -500);
        var winary = Make("Winary", null, 420, 0);
        Trigger(winary);
        var w = Add<Winary>(winary);
        // The box prefabs are inactive objects under Prefabs at z -500. Each spawner gets a
        // countMax of 9.
        w.grapeBoxSpawner = Spawner("GrapeStore", winary.transform, Make("GrapeBox", prefabs.transform, active: false), 9);
        w.sugarBoxSpawner = Spawner("SugarStore", winary.transform, Make("SugarBox", prefabs.transform, active: false), 9);
        // The limiter is given only the grape spawner.
        Add<ObjectLimiter>(Make("BoxLimiter", winary.transform)).limitedScript = w.grapeBoxSpawner;

        BuildWorker();
    }

    static BoxSpawner Spawner(string name, Transform parent, GameObject prefab, int countMax)
    {
        var go = Make(name, parent);
        var spawner = Add<BoxSpawner>(go);
        spawner.prefab = prefab;
        spawner.parentSpawn = Make("Stack", go.transform).transform;
        spawner.countMax = countMax;
        return spawner;
    }

    static void BuildWorker()
    {
        // The worker stands at (-30, 100), beside the Field at (0, 100). Its own trigger plus a
        // TriggerPart trigger 5 ahead are both colliders, and only the TriggerPart one is listed
        // in PlayerTrigger.triggers.
        var worker = Make("Worker", null, -30, 100);
        Trigger(worker);
        var part = Make("TriggerPart", worker.transform, 0, 5);
        Add<PlayerTriggerPart>(part);
        var trigger = Add<PlayerTrigger>(worker);
        trigger.triggers = new Collider[] { Trigger(part) };
        var marker = Make("activeMarker", worker.transform);
        Add<MeshRenderer>(marker);
        Add<SpriteRenderer>(Make("MapIcon", marker.transform));
        var dialog = Add<WorkerDialog>(worker);
        Set(dialog, "oneStepOfWorkPrice", 100);
        foreach (var m in new[] { "questionMarkMaterial", "plowMarkMaterial", "seedMarkMaterial", "wetMarkMaterial", "harviestMarkMaterial", "fertilizeMarkMaterial" })
            Set(dialog, m, new Material { name = m });
        Set(dialog, "textMesh", WorkerText("Progress", worker.transform));
        Set(dialog, "textMapMesh", WorkerText("ProgressMap", worker.transform));
        Set(dialog, "dialogMessage", WorkerMessage("WorkerDialog", false));
        Set(dialog, "dialogFinishMessage", WorkerMessage("WorkerFinishDialog", true));
        Set(dialog, "dialogHarviestFinishMessage", Panel("WorkerHarvestFinished", canvas, "Worker has harvested the field"));
        // Finds the Field made earlier by BuildField.
        Set(dialog, "field", UnityEngine.Object.FindObjectOfType<Field>());
    }

    static TextMesh WorkerText(string name, Transform parent)
    {
        var go = Make(name, parent);
        Add<MeshRenderer>(go);
        return Add<TextMesh>(go);
    }

    static WorkerDialogMessage WorkerMessage(string name, bool closeButton)
    {
        // The component sits on a holder on the canvas; the panel it controls is a separate hidden
        // sibling.
        var holder = Make(name + "Holder", canvas);
        var message = Add<WorkerDialogMessage>(holder);
        var panel = Make(name, canvas, active: false);
        Set(message, "messageGO", panel);
        Set(message, "messageTextComponent1", Label("Text1", panel.transform));
        Set(message, "messageTextComponent2", Label("Text2", panel.transform));
        Set(message, "messageTextComponent3", Label("Text3", panel.transform));
        Set(message, "image1", Add<Image>(Make("Icon1", panel.transform)));
        Set(message, "image2", Add<Image>(Make("Icon2", panel.transform)));
        Set(message, "moneyMessage", Label("NotEnoughMoney", panel.transform, "Not enough money", false).gameObject);
        Set(message, "acceptButton", Tap("Accept", panel.transform));
        Set(message, "denyButton", Tap("Deny", panel.transform));
        message.coinSprite = Picture("coin");
        // Only the finish message gets an OK button that hides it and resumes.
        if (closeButton) Tap("OK", panel.transform, () => { panel.SetActive(false); gm.Play(); });
        return message;
    }

    // ---- missions ----

    static void BuildMissions()
    {
        // The finish flag is at x 600.
        var finish = Make("FinishPoint", null, 600, 0);
        Trigger(finish);
        Add<FinishMission>(finish);

        // The checkpoints are built in reverse so each can be given its successor: 1 leads to 2
        // and 2 to 3. Only Checkpoint1 starts active, inside a group that starts hidden.
        var checkpoints = Make("Checkpoints", null, 0, 300, false);
        var third = Checkpoint("Checkpoint3", checkpoints.transform, 200, null, false);
        var second = Checkpoint("Checkpoint2", checkpoints.transform, 100, third, false);
        Checkpoint("Checkpoint1", checkpoints.transform, 0, second, true);

        // GameObject.Find sees only active objects; Home is active from BuildStations.
        var home = GameObject.Find("Home").transform;
        // Missions has 17 + 14 = 31 kinds for levels 0 to 30, so level 17 is Plowed again and
        // level 30 Refuel. For example, level 2 is Fertilized on the tractor with quantity 16,
        // reward 100 + 50*2 = 200 and the text "Level 2: Hitch the fertilizer and fertilize the
        // field".
        var tasks = Missions.Select((item, level) => new Task
        {
            actionRequired = item,
            carType = item == ItemType.Harvest || item == ItemType.LoadedInContainer ? CarType.Harvester : CarType.Traktor,
            quantityActionRequired = item == ItemType.LoadedInContainer ? 10 : IsFieldWork(item) ? 16 : 1,
            reward = 100 + 50 * level,
            description = "Level " + level + ": " + Description(item),
            special_name = item.ToString()
        }).ToArray();
        // Level 0 targets Home within radius 10 and hides the Worker during the task.
        tasks[0].position = home;
        tasks[0].radius = 10;
        tasks[0].setObjectsInactiveForTask = new ObjectSet { objects = new[] { GameObject.Find("Worker") } };
        // Level 14 targets Checkpoint1 and shows the Checkpoints group; Transform.Find also finds
        // inactive children.
        tasks[14].position = checkpoints.transform.Find("Checkpoint1");
        tasks[14].radius = 10;
        tasks[14].setObjectsActiveForTask = new ObjectSet { objects = new[] { checkpoints } };
        // The level 6 harvest starts at (10, 90), just in front of the field.
        tasks[6].startPosition = Make("HarvestStart", null, 10, 90).transform;
        gm.taskController.tasks = tasks;

        var levelObjects = Add<SetObjActiveOnLevel>(Make("LevelObjects"));
        // The per-level arrays match the task count. Only level 1 gets an object to activate, the
        // hidden TutorialSign; every other entry is null and every inactive list is empty.
        levelObjects.setActiveObj = new GameObject[tasks.Length];
        levelObjects.setInactiveObj = tasks.Select(t => new SetObjActiveOnLevel.InactiveObjects { objects = new GameObject[0] }).ToArray();
        levelObjects.setActiveObj[1] = Make("TutorialSign", levelObjects.transform, active: false);
    }

    static bool IsFieldWork(ItemType item)
    {
        // The five kinds done on the field, each needing a quantity of 16.
        return item == ItemType.Plowed || item == ItemType.Fertilized || item == ItemType.Sow || item == ItemType.Watered || item == ItemType.Harvest;
    }

    static string Description(ItemType item)
    {
        switch (item)
        {
            case ItemType.GoHomeWithTrailer: return "Bring the seeder home to the barn";
            case ItemType.Plowed: return "Hitch the plow and plow the field";
            case ItemType.Fertilized: return "Hitch the fertilizer and fertilize the field";
            case ItemType.SeedsBought: return "Take the seeder to the shop and buy seeds";
            case ItemType.Sow: return "Hitch the seeder and sow the field";
            case ItemType.Watered: return "Hitch the sprinkler and water the field";
            case ItemType.Harvest: return "Harvest the field";
            case ItemType.LoadedInContainer: return "Load the harvest into the container";
            case ItemType.GrapeDeliveredToWinary: return "Bring the grape to the winery";
            case ItemType.SugarBought: return "Take the container to the shop and buy sugar";
            case ItemType.SugarDeliveredToWinary: return "Bring the sugar to the winery";
            case ItemType.FertilizerBought: return "Take the container to the shop and buy fertilizer";
            case ItemType.DeliveredToHomeStore: return "Bring the fertilizer you bought to the barn";
            case ItemType.Sold: return "Sell the wine";
            case ItemType.Refuel: return "Refill your tractor";
            case ItemType.Repaired: return "Repair your tractor";
            // The default covers WorkerHired and any kind not listed above.
            default: return "Hire the worker";
        }
    }

    static GameObject Checkpoint(string name, Transform parent, float x, GameObject next, bool active)
    {
        var go = Make(name, parent, x, 0, active);
        Trigger(go);
        // A null next leaves the last checkpoint without a new target.
        Set(Add<Checkpoint>(go), "newTarget", next == null ? null : next.transform);
        return go;
    }

    // ---- free ride ----

    static void BuildFreeRide()
    {
        // FinishPoint is looked up while it is still active and hidden at the end for free ride.
        var finish = GameObject.Find("FinishPoint").transform;
        TaskGiver("TaskGiverTraktor", -100, new FreeTask(CarType.Traktor, "Drive the tractor to the finish flag", 300, finish));
        TaskGiver("TaskGiverHarvester", -120, new FreeTask(CarType.Harvester, "Drive the harvester to the finish flag", 400, finish));
        // The random giver's own task is empty, with reward 0. Its container holds two other
        // tasks.
        var random = TaskGiver("TaskGiverRandom", -140, new FreeTask(CarType.Traktor, "", 0, finish));
        random.chooseRandomly = true;
        random.randomMissionContainer = new Task[]
        {
            new FreeTask(CarType.Traktor, "Deliver the logs to the finish flag", 500, finish),
            new FreeTask(CarType.Traktor, "Race to the finish flag", 350, finish)
        };

        var truck = Add<LoggingTruckSpawnLogs>(Make("LoggingTruck", null, -160, 0));
        truck.trailer = Make("LogTrailer", truck.transform, 0, -5).transform;
        // Three hidden logs lie under the trailer at local x 0, 1 and 2.
        truck.loggingTruckLogs = Enumerable.Range(0, 3).Select(i => Make("TruckLog" + i, truck.trailer, i, 0, false).transform).ToArray();
        if (PlayerData.GameRegime == GameRegime.Free) finish.gameObject.SetActive(false);
    }

    class FreeTask : Task
    {
        public FreeTask(CarType car, string text, int money, Transform target)
        {
            carType = car;
            description = text;
            reward = money;
            position = target;
            radius = 10;
            // Each free task shows its target while it runs and hides it afterwards; all of them
            // share the finish flag.
            setObjectsActiveForTask = new ObjectSet { objects = new[] { target.gameObject } };
            setObjectsInactiveForTask = new ObjectSet { objects = new GameObject[0] };
            setObjectsActiveAfterTask = new ObjectSet { objects = new GameObject[0] };
            setObjectsInactiveAfterTask = new ObjectSet { objects = new[] { target.gameObject } };
        }
    }

    static TaskGiver TaskGiver(string name, float x, Task task)
    {
        var go = Make(name, null, x, 0);
        Trigger(go);
        var giver = Add<TaskGiver>(go);
        giver.task = task;
        giver.activeMarker = Make("Marker", go.transform);
        return giver;
    }

    // ---- the rest of the world ----

    static void BuildWorld()
    {
        var terrain = Make("Terrain", null, 0, 0);
        Add<Terrain>(terrain);
        Add<BoxCollider>(terrain);

        // Each zone is a trigger at z 50, spaced along x from -60 to -280.
        Zone<ResetCar>("ResetCar", -60);
        Zone<LoseTrigger>("LoseTrigger", -200);
        Zone<GameOver>("GameOverZone", -220);
        Zone<DirtTrigger>("DirtZone", -240);
        Zone<SnowTrigger>("SnowZone", -260);
        Add<MeshRenderer>(Zone<PlayerCloseToTarget>("TargetMarker", -280).gameObject);

        var log = Make("Log", null, -300, 0);
        Add<BoxCollider>(log);
        Add<Log>(log);
        var crane = Make("Crane", null, -300, 3);
        for (int i = 0; i < 2; i++)
        {
            var rope = Add<Rope>(Make("Rope" + i, crane.transform));
            rope.startPosition = Make("RopeStart" + i, crane.transform, i, 0).transform;
            // Each rope runs from a start point on the crane to an end point on the log, at
            // offsets 0 and 1.
            rope.endPosition = Make("RopeEnd" + i, log.transform, i, 0).transform;
        }

        var truck = Make("EvacuationTruck", null, -320, 0);
        var evacuation = Add<CarEvacuation>(truck);
        var tow = Make("Tow", truck.transform, 0, -4);
        Trigger(tow);
        evacuation.tow = Add<Tow>(tow);
        Add<LogKostil>(truck).logGameobjects = new[] { Make("TruckLogA", truck.transform), Make("TruckLogB", truck.transform) };
        var wrecked = Make("CarToEvacuate", null, -320, -6);
        wrecked.tag = "CarToEvacuate";
        Add<BoxCollider>(wrecked);
        Add<Rigidbody>(wrecked);
        // The winch buttons on the canvas call Couple and Decouple. WinchClose is also handed to
        // the ObjectBreaker.
        Tap("WinchCouple", canvas, evacuation.Couple);
        var winchClose = Tap("WinchClose", canvas, evacuation.Decouple);

        var trees = Make("Trees", null, -340, 0);
        gm.treeBreak = Add<AudioSource>(trees);
        for (int i = 0; i < 3; i++)
        {
            // Three trees tagged "Tree" stand at x -340, -337 and -334.
            var tree = Make("Tree" + i, trees.transform, i * 3, 0);
            tree.tag = "Tree";
            Add<BoxCollider>(tree);
        }
        var hook = Make("WinchHook", null, -340, 5);
        Trigger(hook);
        Add<ObjectBreaker>(hook).winchButtonClose = winchClose;

        // The camera helper looks at gm.cars[0], the tractor.
        Add<SmoothLookAt>(Make("SmoothLookAt", null, 0, -10)).target = gm.cars[0].transform;
        Add<PlayerAnimSounds>(Make("PlayerAnimSounds"));
    }

    static T Zone<T>(string name, float x) where T : Component
    {
        var go = Make(name, null, x, 50);
        Trigger(go);
        return Add<T>(go);
    }
}
