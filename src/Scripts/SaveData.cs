/*
 * Keeps the player's progress in static fields and one singleton that persists across scene loads.
 * Gold is saved to PlayerPrefs under "GoldCurrent"; everything else goes to a BinaryFormatter file
 * in Application.persistentDataPath. Awake keeps the first instance, destroys later copies and
 * loads the data, and OnApplicationQuit saves it. The Fuel, Durability and Gold setters raise
 * change events. In the free-mode "game" scene, loading and saving also read and write live scene
 * objects: the cargo shop, the winery, the wine container and the car transforms.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;

public class PlayerData : MonoBehaviour
{
    /// <summary>
    /// Holds the single surviving instance, which is set in Awake.
    /// </summary>
    public static PlayerData instance = null;

    public static int playerLevel;
    public static int missionLevel;
    public static int highestLevel;
    public static int steeringType = 0;
    public static int tutorialCompleted = 0;
    public static int tutorialCompletedTimber = 0;
    public static int tutorialCompletedTow = 0;
    public static int menuSteeringChoose;
    /// <summary>
    /// This is appended directly to Application.persistentDataPath, so the leading slash acts as
    /// the path separator.
    /// </summary>
    private string savePath = "/playerDatav0_2.dat";

    /// <summary>
    /// GoldChanged and TutorialComplitedEvent are plain delegate fields, not events, so any code
    /// can assign them or invoke them.
    /// </summary>
    public static System.Action GoldChanged;
    public static event System.Action FuelChanged;
    public static event System.Action DurabilityChanged;
    public static System.Action TutorialComplitedEvent;

    public PlayerCar[] playerCars;  // массив, где хранятся данные о машинах
    public PlayerTrailer[] playerTrailers; // массив, где хранятся данные о прицепах
    public List<FieldInformation> fieldInfos;
    public Vector3Serializer[] carPositions;
    public QuaternionSerializer[] carRotations;

    public static int currentCar = 0;

    public WineryInfo wineryInfo;
    public bool sugarBought;
    public bool fertilizerBought;

    public bool goToUpgradeMenuFlag;

    public static float MaxFuel;
    private static float fuel;
    public static float Fuel
    {
        get
        {
            return fuel;
        }
        set
        {
            // FuelChanged fires on every assignment, even when the value is unchanged. Nothing
            // clamps the value against MaxFuel.
            fuel = value;
            if (FuelChanged != null) FuelChanged();
        }
    }

    public static float MaxDurability;
    private static float durability;
    public static float Durability
    {
        get
        {
            return durability;
        }
        set
        {
            durability = value;
            if (DurabilityChanged != null) DurabilityChanged();
        }
    }
    public static GameRegime GameRegime { get; set; }
    private static int gold;
    public static int Gold
    {
        get
        {
            return gold;
        }
        set
        {
            // The backing field is set before the event fires, so handlers see the new value.
            // LoadData writes gold directly and so does not raise GoldChanged.
            gold = value;
            if (GoldChanged != null) GoldChanged();
            Debug.Log("GOLD: " + value);
        }
    }

    private static int showRateUsCounter = 0;
    public static int ShowRateUsCounter
    {
        get { return showRateUsCounter; }
        set
        {
            showRateUsCounter = value;
            // The rate prompt appears only when the counter reaches exactly 1, 3 or 5. A step that
            // jumps past these values, such as from 0 to 2, shows nothing.
            if (showRateUsCounter == 1 || showRateUsCounter == 3 || showRateUsCounter == 5)
                AppAdvisory.VSRATE.RateUsManager.ShowRateUsMessage();
        }
    }

    #region Стоимость апгрейдов
    /// <summary>
    /// Maps upgrade level 1 to 11 to its cost; for example, level 8 costs 5000.
    /// </summary>
    public static Dictionary<int, int> EngineUpgrade = new Dictionary<int, int>() { { 1, 1000 }, { 2, 1500 }, { 3, 2000 }, { 4, 2500 }, { 5, 3000 }, { 6, 3500 }, { 7, 4000 }, { 8, 5000 }, { 9, 6000 }, { 10, 7000 }, { 11, 10000 } };

    /// <summary>
    /// Uses the same level-to-cost values as EngineUpgrade, and SteerUpgrade below repeats them.
    /// </summary>
    public static Dictionary<int, int> BreaksUpgrade = new Dictionary<int, int>() { { 1, 1000 }, { 2, 1500 }, { 3, 2000 }, { 4, 2500 }, { 5, 3000 }, { 6, 3500 }, { 7, 4000 }, { 8, 5000 }, { 9, 6000 }, { 10, 7000 }, { 11, 10000 } };

    public static Dictionary<int, int> SteerUpgrade = new Dictionary<int, int>() { { 1, 1000 }, { 2, 1500 }, { 3, 2000 }, { 4, 2500 }, { 5, 3000 }, { 6, 3500 }, { 7, 4000 }, { 8, 5000 }, { 9, 6000 }, { 10, 7000 }, { 11, 10000 } };
    #endregion
    void Awake()
    {
        // Check if instance already exists
        if (instance == null)
        {
            // if not, set instance to this
            DontDestroyOnLoad(gameObject);
            // The instance is assigned before LoadData because loading can reach SaveToBinaryFile,
            // which reads PlayerData.instance.
            instance = this;
            goToUpgradeMenuFlag = false;
            LoadData();
            goToUpgradeMenuFlag = false;
        }
        // If instance already exists and it's not this:
        else if (instance != this)
        {
            // Later copies are destroyed before they load anything, so the static data is not
            // reloaded.
            Destroy(gameObject);
        }

    }

    public void LoadData()
    {
        Debug.Log("Load data");
        // No stored gold means a first run. Defaults are applied first, and then the binary file,
        // if present, overrides everything except gold.
        if (!PlayerPrefs.HasKey("GoldCurrent"))
        {
            LoadDefault();
            if (GameRegime == GameRegime.ModeSelect)
            {
                if (SceneManager.GetActiveScene().name == "game")
                {
                    gold = 2000;
                }
            }
            LoadBinaryFile();
            return;
        }
        // && binds tighter than ||, so gold comes from PlayerPrefs in the menu scene in any mode,
        // or in the game scene in free mode.
        if (GameRegime == GameRegime.Free && SceneManager.GetActiveScene().name == "game" || SceneManager.GetActiveScene().name == "menu")
        {
            gold = PlayerPrefs.GetInt("GoldCurrent");
        }
        else if (GameRegime == GameRegime.ModeSelect)
        {
            if (SceneManager.GetActiveScene().name == "game")
            {
                gold = 2000;
            }
        }
        Debug.Log("gold: " + gold);

        LoadBinaryFile();
    }

    private void LoadDefault()
    {
        // Debug builds start with 50400 gold (400 + 50000).
        gold = 400;
        if (Debug.isDebugBuild)
            gold += 50000;
        playerLevel = 1;
        highestLevel = 1;
        tutorialCompleted = 0;
        menuSteeringChoose = 1;
        // Initialize also resets the cars, trailers, fuel, durability and fields.
        Initialize();
    }

    public void TutorialCompleted()
    {
        // Only the first completion raises TutorialComplitedEvent, and later calls do nothing. The
        // Timber and Tow variants follow the same rule with their own flags.
        if (tutorialCompleted == 0)
        {
            tutorialCompleted = 1;
            if (TutorialComplitedEvent != null)
                TutorialComplitedEvent();
        }

    }

    public void TutorialCompletedTimber()
    {
        if (tutorialCompletedTimber == 0)
        {
            tutorialCompletedTimber = 1;
            if (TutorialComplitedEvent != null)
                TutorialComplitedEvent();
        }
    }

    public void TutorialCompletedTow()
    {
        if (tutorialCompletedTow == 0)
        {
            tutorialCompletedTow = 1;
            if (TutorialComplitedEvent != null)
                TutorialComplitedEvent();
        }
    }

    public void IncrementRateUsCounterInFreeRideMode(int count = 1)
    {
        // Counts only in free mode. It goes through ShowRateUsCounter, so the prompt thresholds
        // apply.
        if (GameRegime == GameRegime.Free) ShowRateUsCounter += count;
    }

    public void SaveData()
    {
        
        // Gold goes to PlayerPrefs only in free mode. The binary file is written in every mode but
        // holds no gold.
        if (GameRegime == GameRegime.Free)
        {            
            PlayerPrefs.SetInt("GoldCurrent", gold);
            PlayerPrefs.Save();
        }
        SaveToBinaryFile();
    }

    void OnApplicationQuit()
    {
        SaveData();
    }

    public void SetSteeringType(int type)
    {
        steeringType = type;
    }

    [ContextMenu("Clear")]
    public void ClearData()
    {
        // Wipes every PlayerPrefs key, including GoldCurrent, and resets the data in memory. The
        // binary save file is not touched here.
        PlayerPrefs.DeleteAll();
        Initialize();
    }

    private void SaveToBinaryFile()
    {
        // File.Create overwrites any existing save, and the using block closes the file even if
        // serialization throws.
        using (FileStream file = File.Create(Application.persistentDataPath + savePath))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            Debug.Log("<b>File saved at: </b>" + Application.persistentDataPath + savePath);

            // tutorialCompletedTimber is stored under the field name tutorialCompletedLogging, and
            // LoadBinaryFile maps it back the same way.
            GameData data = new GameData
            {
                playerLevel = playerLevel,
                missionLevel = missionLevel,
                highestLevel = highestLevel,
                steeringType = steeringType,
                tutorialCompleted = tutorialCompleted,
                tutorialCompletedLogging = tutorialCompletedTimber,
                menuSteeringChoose = menuSteeringChoose,
                cars = playerCars,
                tutorialCompletedTow = tutorialCompletedTow,
                trailers = playerTrailers,
                currentCar = 0
            };

            // In free mode with a live fields controller, SaveFields runs before fieldInfos is
            // stored. Otherwise the fieldInfos already held is saved as it is.
            if (GameManager.instance != null && GameManager.instance.fieldsController != null && GameRegime == GameRegime.Free)
            {
                GameManager.instance.fieldsController.SaveFields();
                data.fields = PlayerData.instance.fieldInfos;
            }
            else
            {
                if (PlayerData.instance != null && PlayerData.instance.fieldInfos != null)
                    data.fields = PlayerData.instance.fieldInfos;
            }

            // Only in the free-mode game scene are the shop flags, winery box counts and wine
            // bottle count refreshed from the live objects. Each FindObjectOfType here needs its
            // object to be in the scene.
            if (GameRegime == GameRegime.Free && SceneManager.GetActiveScene().name == "game")
            {
                ShopCargo shopCargo = FindObjectOfType<ShopCargo>();
                sugarBought = shopCargo.SugarBought;
                fertilizerBought = shopCargo.FertilizerBought;
                Winary winary = FindObjectOfType<Winary>();
                wineryInfo.grapeBoxesCount = winary.grapeBoxSpawner.countCurrent;
                wineryInfo.sugarBoxesCount = winary.sugarBoxSpawner.countCurrent;
                CargoContainer container = FindObjectOfType<CargoContainer>();
                wineryInfo.wineBottles = container.Wine;
            }
            if (PlayerData.instance != null)
            {
                data.sugarInTrailer = sugarBought;
                data.fertilizerInTrailer = fertilizerBought;
                data.wineryInfo = wineryInfo;
            }
            // Live Fuel and Durability are copied into the current car, because the cars array is
            // what carries them into the file.
            PlayerCar currentCar = GetCurrentCar();
            if (currentCar != null)
            {
                currentCar.tankVolume = Fuel;
                currentCar.durability = Durability;
            }
            // In the free-mode game scene, new arrays sized to the car count are filled from the
            // live car transforms. Elsewhere, the previously loaded positions are passed through
            // unchanged.
            if (SceneManager.GetActiveScene().name == "game" && GameRegime == GameRegime.Free)
            {
                carPositions = new Vector3Serializer[playerCars.Length];
                carRotations = new QuaternionSerializer[playerCars.Length];
            }
            if (carPositions != null && carPositions.Length > 0)
            {
                data.carPositions = new Vector3Serializer[playerCars.Length];
                data.carRotations = new QuaternionSerializer[playerCars.Length];
                for (int i = 0; i < playerCars.Length; i++)
                {
                    if (SceneManager.GetActiveScene().name == "game" && GameRegime == GameRegime.Free)
                    {
                        // The index pairs playerCars[i] with GameManager.instance.cars[i].
                        data.carPositions[i] = new Vector3Serializer(GameManager.instance.cars[i].view.transform.position);
                        data.carRotations[i] = new QuaternionSerializer(GameManager.instance.cars[i].view.transform.rotation);
                        carPositions[i] = new Vector3Serializer(GameManager.instance.cars[i].view.transform.position);
                        carRotations[i] = new QuaternionSerializer(GameManager.instance.cars[i].view.transform.rotation);
                    }
                    else
                    {
                        data.carPositions[i] = carPositions[i];
                        data.carRotations[i] = carRotations[i];
                    }

                }
            }
            formatter.Serialize(file, data);
        }
    }

    private void LoadBinaryFile()
    {
        // When the file is missing, Initialize runs and the file is saved at once with the default
        // data.
        if (File.Exists(Application.persistentDataPath + savePath))
        {
            using (FileStream file = File.Open(Application.persistentDataPath + savePath, FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Overwrites every persisted field from the file, including the playerCars and
                // playerTrailers arrays.
                GameData data = (GameData)formatter.Deserialize(file);
                playerLevel = data.playerLevel;
                missionLevel = data.missionLevel;
                highestLevel = data.highestLevel;
                steeringType = data.steeringType;
                tutorialCompleted = data.tutorialCompleted;
                tutorialCompletedTimber = data.tutorialCompletedLogging;
                tutorialCompletedTow = data.tutorialCompletedTow;
                menuSteeringChoose = data.menuSteeringChoose;
                playerCars = data.cars;
                currentCar = data.currentCar;
                playerTrailers = data.trailers;
                fieldInfos = data.fields;
                sugarBought = data.sugarInTrailer;
                fertilizerBought = data.fertilizerInTrailer;
                wineryInfo = data.wineryInfo;
                carPositions = data.carPositions;
                carRotations = data.carRotations;
                // Fuel and Durability go through their setters so listeners update. MaxFuel and
                // MaxDurability are not read from the file.
                PlayerCar car = GetCurrentCar();
                if (car != null)
                {
                    Fuel = car.tankVolume;
                    Durability = car.durability;
                }
                // Scene objects are restored only in the free-mode game scene, and only when car
                // positions were saved.
                if (SceneManager.GetActiveScene().name == "game" && GameRegime == GameRegime.Free && GameManager.instance != null && data.carPositions != null)
                {
                    ShopCargo shopCargo = FindObjectOfType<ShopCargo>();
                    shopCargo.SugarBought = sugarBought;
                    shopCargo.FertilizerBought = fertilizerBought;

                    Winary winary = FindObjectOfType<Winary>();
                    winary.sugarBoxSpawner.Spawn();
                    winary.sugarBoxSpawner.countCurrent = wineryInfo.sugarBoxesCount;
                    winary.sugarBoxSpawner.Set();
                    winary.grapeBoxSpawner.Spawn();
                    winary.grapeBoxSpawner.countCurrent = wineryInfo.grapeBoxesCount;
                    winary.grapeBoxSpawner.Set();
                    CargoContainer container = FindObjectOfType<CargoContainer>();
                    container.Wine = wineryInfo.wineBottles;
                    // Loops over playerCars.Length, so the saved position and rotation arrays and
                    // GameManager.cars each need at least that many entries.
                    for (int i = 0; i < playerCars.Length; i++)
                    {
                        GameManager.instance.cars[i].view.transform.position = data.carPositions[i].V3;
                        GameManager.instance.cars[i].view.transform.rotation = data.carRotations[i].Q;
                    }
                }

            }
        }
        else
        {
            Initialize();
            SaveToBinaryFile();
        }
    }

    void Initialize()
    {
        playerCars = new PlayerCar[2];
        playerCars[0] = new PlayerCar(CarType.Traktor, 0, true, 100, 100,0);
        playerCars[1] = new PlayerCar(CarType.Harvester, 0, true, 100, 100,1000);
        // Fuel, durability and their maxima all come from the first car.
        Fuel = playerCars[0].tankVolume;
        MaxFuel = Fuel;
        Durability = playerCars[0].durability;
        MaxDurability = Durability;
        // Trailer arguments are type, price, bought, then the optional capacity and max capacity.
        // For example, the Seeder starts full at 1000 of 1000, while Bandit750_Container starts
        // empty at 0 of 1000. The last four trailers start unbought and have a price.
        playerTrailers = new PlayerTrailer[]{
             new PlayerTrailer(TraktorInstrumentType.Plow, 0, true),
             new PlayerTrailer(TraktorInstrumentType.Seeder,0, true,1000,1000),
             new PlayerTrailer(TraktorInstrumentType.Sprinkler, 0, true),
             new PlayerTrailer(TraktorInstrumentType.Fertilizer, 0, true,3000,3000),
             new PlayerTrailer(TraktorInstrumentType.Bandit750_Container, 0, true,0,1000),
             new PlayerTrailer(TraktorInstrumentType.E8041_Container, 5000, false,0,3000),
             new PlayerTrailer(TraktorInstrumentType.Euroboss_Container, 10000, false,0,3000),
             new PlayerTrailer(TraktorInstrumentType.Rapid_Sprinkler, 3000, false),
             new PlayerTrailer(TraktorInstrumentType.ZGB_Seeder, 3000,false)
                                          };

        fieldInfos = new List<FieldInformation>();

    }

    public PlayerCar GetCarOfType(CarType type)
    {
        // Returns null when no car matches; if several match, the earliest in the array wins.
        return playerCars.FirstOrDefault(car => car.type == type);
    }

    public PlayerCar GetCurrentCar()
    {
        // Returns null when no car has current set, and SaveToBinaryFile then skips copying fuel
        // and durability.
        return playerCars.FirstOrDefault(car => car.current == true);
    }

    [ContextMenu("Make fuel tank empty")]
    public void MakeTankEmpty()
    {
        // Goes through the Fuel setter, so FuelChanged fires.
        Fuel = 0;
    }
}
