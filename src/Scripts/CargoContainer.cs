/*
 * Shows a trailer's grape load and wine bottles as active or inactive child objects. The grape
 * amount lives in the shared PlayerTrailer entry of PlayerData whose type matches this container.
 * Wine is stored locally. Start binds the trailer, derives how much load each grape object
 * represents, and refreshes the view whenever grape is delivered to the winery. Writes to
 * ContainerCapacity are refused with a "Trailer is full!" popup when they exceed the maximum or
 * while wine is loaded. Every write redraws the grape level.
 */
using UnityEngine;
using System.Linq;

[DisallowMultipleComponent]
public class CargoContainer : MonoBehaviour
{
    private const string POPUP_FULL_TRAILER = "Trailer is full!";
    
    public TraktorInstrumentType type;

    public GameObject[] grapeContainers;
    public GameObject[] sugarContainers;
    public GameObject[] wineContainers;

    [SerializeField] private Transform upperLevel;
    [SerializeField] private Transform lowerLevel;
    [SerializeField] private Transform currentLevel;

    private PlayerTrailer _trailer;

    private int grapeContainerStep;
    /// <summary>
    /// Proxies the bound trailer's capacity, so _trailer must be set in Start before any read or
    /// write.
    /// </summary>
    public int ContainerCapacity
    {
        get
        {
            return _trailer.Capacity;
        }
        set
        {
            // A refused write leaves the stored value unchanged but still redraws. Incrementing
            // past the maximum is how callers hit the full-trailer popup.
            if(value <= MaxCapacity && Wine <= 0)
            {
                _trailer.Capacity = value;
            }
            else
            {
                GameManager.instance.Popup(POPUP_FULL_TRAILER);
            }
            SetCargoLevel();
        }
    }
    public int MaxCapacity
    {
        get
        {
            return _trailer.MaxCapacity;
        }
    }

    int _wine;
    public int Wine
    { 
        get 
        {
            return _wine;
        }
        set
        {
            // Clamped to the number of bottle objects: with 6 bottles, setting 9 stores 6 and all
            // bottles show.
            _wine = value;
            if(_wine > MaxWine)
            {
                _wine = MaxWine;
            }
            ShowWineBottles(_wine);
        } 
    }

    public int MaxWine
    {
        get
        {
            return wineContainers.Length;
        }
    }

    void ShowWineBottles(int value)
    {
        for(int i = 0; i < wineContainers.Length; ++i)
        {
            // Bottle i is shown while the stored wine exceeds i, so a wine value of 2 lights
            // bottles 0 and 1.
            if (Wine > i)
            {
                wineContainers[i].SetActive(true);
            }
            else
            {
                wineContainers[i].SetActive(false);
            }
        }

    }

    private void SetCargoLevel()
    {
        // The first grape object shows for any positive load, even one smaller than a full step.
        if(ContainerCapacity > 0)
        {
            grapeContainers[0].SetActive(true);
        }
        else
        {
            grapeContainers[0].SetActive(false);
        }
        
        for(int i = 1; i < grapeContainers.Length; ++i)
        {
            // Example: MaxCapacity 1000 with 5 objects gives a step of 200, so a load of 450 gives
            // 2 and objects 0 and 1 are shown.
            if(i < ContainerCapacity / grapeContainerStep)
            {
                grapeContainers[i].SetActive(true);
            }
            else
            {
                grapeContainers[i].SetActive(false);
            }
        }
        
    }


    void Start()
    {
        // Null when PlayerData has no trailer of this type; the context-menu actions check for
        // that.
        _trailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == type);
        // Integer division, so each grape object stands for a whole share of the maximum load.
        grapeContainerStep = MaxCapacity / grapeContainers.Length;

        // Grape delivery changes the trailer's capacity elsewhere, so the visuals are redrawn here
        // when that item is counted.
        GameManager.instance.taskController.ItemIncremented += (ItemType type) =>
        {
            if (type == ItemType.GrapeDeliveredToWinary)
                SetCargoLevel();
        };

        SetCargoLevel();
    }

    [ContextMenu("Add grape to container")]
    public void AddGrapeToTrailer()
    {
        if (_trailer == null)
            return;
        
        // Adds 500 through the setter, so the add is refused if it exceeds the maximum or wine is
        // still loaded, and only then is the wine cleared.
        ContainerCapacity += 500;
        Wine = 0;

        var s = FindObjectOfType<ShopCargo>();
        s.FertilizerBought = false;
        s.SugarBought = false;
    }

    [ContextMenu("Add grape wine to container")]
    public void AddWineToTrailer()
    {
        if (_trailer == null)
            return;

        // Clears grapes before adding wine because the capacity setter refuses every change once
        // Wine is above zero.
        ContainerCapacity = 0;
        Wine = MaxWine;

        var s = FindObjectOfType<ShopCargo>();
        if (s == null)
            return;
        s.FertilizerBought = false;
        s.SugarBought = false;
    }

}
