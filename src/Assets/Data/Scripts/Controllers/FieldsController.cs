/*
 * Gathers the farm fields and tractor instruments in Awake, attaches the nearest instrument to the
 * player's vehicle through its ConfigurableJoint or detaches the current one, and updates the
 * capacity percentages on the harvester, seeder and fertilizer panels. Plugging raises
 * TrailerPluged and unplugging raises TrailerUnpluged; TrailerZoneChecker subscribes to both.
 * TraktorNearTrailer is set from trailer trigger zones and decides, together with vehicle
 * alignment, whether the plug button shows. Harvested, Seeded and Fertilized change stored
 * capacity and raise FieldChangedByVehicle, and each shows its full or empty popup at most once
 * per ten seconds. ChangeInstrument calls Awake itself if the instrument lookup is not built yet.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FieldsController : MonoBehaviour
{
    /// <summary>
    /// Raised after an instrument is attached and the trailer GUI is switched on; Start also hooks
    /// RenewContainerText to it.
    /// </summary>
    public event Action TrailerPluged;

    /// <summary>
    /// Raised after the current instrument is detached and the trailer GUI is switched off.
    /// </summary>
    public event Action TrailerUnpluged;

    /// <summary>
    /// Carries the controller's type field: raised on every Watered call, on Harvested only with a
    /// positive count, and on Seeded or Fertilized only with a negative count.
    /// </summary>
    public event Action<TraktorInstrumentType> FieldChangedByVehicle;

    [Header("Instruments")]
    public Button plugUnplugInstrument;
    public Transform[] instrumentTransforms;
    /// <summary>
    /// Set by ChangeInstrument and by plugging, and sent with FieldChangedByVehicle; unplugging
    /// leaves it at the last value.
    /// </summary>
    public TraktorInstrumentType type;
    public Text capacityText;

    [HideInInspector] public Terrain terrain;

    bool _traktorNearTrailer;

    public bool TraktorNearTrailer
    {
        get { return _traktorNearTrailer; }
        // Every assignment re-runs the plug button check, even when the value is unchanged.
        set { _traktorNearTrailer = value; CheckIfPlayerAndTrailerCollinear(); }
    }

    /// <summary>
    /// Null means nothing is attached, which makes the plug/unplug methods attach rather than
    /// detach.
    /// </summary>
    [HideInInspector] public TraktorInstrument currentInstrument;
    /// <summary>
    /// Parallel to instrumentTransforms: entry i is the TraktorInstrument on transform i, so
    /// FindClosestInstrument can return by the same index.
    /// </summary>
    TraktorInstrument[] _instruments;
    public Field[] farmFields;
    Text harvesterCapacity;
    Text fertilizerCapacity;
    Text seededCapacity;

    /// <summary>
    /// The PlayerData trailer whose type matches the attached instrument; null when nothing is
    /// attached or no trailer matches.
    /// </summary>
    PlayerTrailer _currentTrailer;
    public PlayerTrailer CurrentTrailer
    {
        get { return _currentTrailer; }
    }

    /// <summary>
    /// Requires _currentTrailer to be set; Seeded and Fertilized return early when it is null.
    /// </summary>
    public int CurrentTrailerCapacity
    {
        get { return _currentTrailer.Capacity; }
        set { _currentTrailer.Capacity = value; }
    }

    public int CurrentTrailerMaxCapacity
    {
        get { return _currentTrailer.MaxCapacity; }
        set { _currentTrailer.MaxCapacity = value; }
    }

    /// <summary>
    /// Only the cells of farmFields[0] are changed; each cell gets the seed first and then the
    /// state.
    /// </summary>
    public void SetAllCellsTo(FieldState fieldState, Agriculture agriculture = Agriculture.Wheat)
    {
        FieldCell fieldCell;

        var allCellsFromFirstField = farmFields[0].fieldCells;
        for (var rows = 0; rows < allCellsFromFirstField.GetLength(0); rows++)
        {
            for (var cols = 0; cols < allCellsFromFirstField.GetLength(1); cols++)
            {
                fieldCell = allCellsFromFirstField[rows, cols];
                fieldCell.ChooseSeed(agriculture);
                fieldCell.ChangeStateTo(fieldState);
            }
        }
    }

    public void SetAllCellsTo(string fieldName, FieldState fieldState, Agriculture agriculture= Agriculture.Wheat)
    {
        // First throws InvalidOperationException when no field has this name.
        var field = farmFields.First(i => i.fieldInfo.fieldName == fieldName);
        var allCellsFromField = field.fieldCells;
        FieldCell fieldCell;

        for (var rows = 0; rows < allCellsFromField.GetLength(0); rows++)
        {
            for (var cols = 0; cols < allCellsFromField.GetLength(1); cols++)
            {
                fieldCell = allCellsFromField[rows, cols];
                fieldCell.ChooseSeed(agriculture);
                fieldCell.ChangeStateTo(fieldState);
            }
        }
    }

    public void SetFieldRequirement(TraktorInstrumentType type)
    {
        // Always targets the field whose fieldInfo name is exactly "Field"; First throws if none
        // exists.
        var field = farmFields.First(i=>i.fieldInfo.fieldName == "Field");
        field.fieldRequiresInstrument = type;
        field.SetSpriteToField(type);
    }

    public TraktorInstrument GetInstrumentOfType(TraktorInstrumentType type)
    {
        // Returns null when no instrument has this type.
        return _instruments.FirstOrDefault(i => i.type == type);
    }

    /// <summary>
    /// Can also be reached from ChangeInstrument while _instruments is still null, so it may run
    /// before Unity's own Awake call.
    /// </summary>
    void Awake()
    {
        //init
        _traktorNearTrailer = false;
        // Replaces any farmFields assigned in the inspector with every Field found in the scene.
        farmFields = FindObjectsOfType<Field>();
        _instruments = new TraktorInstrument[instrumentTransforms.Length];
        for (var i = 0; i < instrumentTransforms.Length; i++)
        {
            _instruments[i] = instrumentTransforms[i].GetComponent<TraktorInstrument>();
        }
        if (terrain == null)
            terrain = FindObjectOfType<Terrain>();
        ButtonUnplugInstrumentLogic();

        // Caches the percentage label found under each per-vehicle GUI root.
        harvesterCapacity = GameManager.instance.individualHarvesterGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();

        fertilizerCapacity = GameManager.instance.individualFertilizerGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();

        seededCapacity = GameManager.instance.individualSeederGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();

        // All popup blockers start cleared so the first full or empty event can show its message.
        _messageFullHarvesterBlocker = false;
        _messageEmptyFertilizerBlocker = false;
        _messageEmptySeederBlocker = false;
    }

     void Start()
    {
        // If the player's vehicle already carries a harvester as a child, select it and redraw the
        // harvester label; a zero count changes no capacity and raises no event.
        var trailerInstrument = GameManager.instance.playerTransform.GetComponentInChildren<TraktorInstrument>();
        if (trailerInstrument && trailerInstrument.type == TraktorInstrumentType.Harvester)
        {
            ChangeInstrument(TraktorInstrumentType.Harvester);
            Harvested(Agriculture.Wheat, 0);
        }

        TrailerPluged += RenewContainerText;
        // On every car change a non-harvester car drops the current instrument and a harvester car
        // selects the harvester instrument, then all three labels are redrawn.
        GameManager.instance.CarChanged += () =>
        {
            if (GameManager.instance.currentPlayerCarInfo.type != CarType.Harvester)
            {
                currentInstrument = null;
            }
            else
            {
                ChangeInstrument(TraktorInstrumentType.Harvester);
            }
            RenewContainerText();
        };
    }
    /// <summary>
    /// Zero counts change no capacity and raise no event (Harvested needs count &gt; 0, the others
    /// count &lt; 0), so these calls only redraw the percentages.
    /// </summary>
    void RenewContainerText()
    {
        Harvested(Agriculture.Wheat, 0);
        Seeded(0);
        Fertilized(0);
    }

    /// <summary>
    /// Selects an instrument by type without touching joints, GUI or events; currentInstrument
    /// becomes null if no instrument matches.
    /// </summary>
    public void ChangeInstrument(TraktorInstrumentType type)
    {
        if (_instruments == null)
        {
            Awake();
        }
        this.type = type;
        currentInstrument = _instruments.FirstOrDefault(i => i.type == type);
    }

    void ButtonUnplugInstrumentLogic()
    {
        plugUnplugInstrument.onClick.AddListener(UnplugOrPlugInstrument);
    }

    /// <summary>
    /// Linear scan for the instrument transform nearest the player; ties keep the earlier index
    /// because the comparison is strict.
    /// </summary>
    TraktorInstrument FindClosestInstrument()
    {
        var smallestDistance = float.MaxValue;
        var findedIndex = 0;
        var playerPosition = GameManager.instance.playerTransform.position;
        for (var i = 0; i < instrumentTransforms.Length; i++)
        {
            if (Vector3.Distance(playerPosition, instrumentTransforms[i].position) < smallestDistance)
            {
                smallestDistance = Vector3.Distance(playerPosition, instrumentTransforms[i].position);
                findedIndex = i;
            }
        }

        return _instruments[findedIndex];
    }

    /// <summary>
    /// Toggle: with an instrument attached it detaches it, otherwise it attaches the nearest one.
    /// </summary>
    public void UnplugOrPlugInstrument()
    {
        if (currentInstrument != null)
        {
            // The AnitSpaceCollider is enabled while the instrument stands free and disabled again
            // while it is attached.
            TurnAntiSpaceCollider(currentInstrument, true);
            //отцепляем
            var joint = currentInstrument.GetComponent<ConfigurableJoint>();
            if (joint)
            {
                // Releases the joint and holds the instrument in place by making its body
                // kinematic.
                joint.connectedBody = null;
                joint.autoConfigureConnectedAnchor = false;
                currentInstrument.GetComponent<Rigidbody>().isKinematic = true;
            }
            currentInstrument = null;
            GameManager.instance.SetOffTrailersGUI();
            _currentTrailer = null;
            plugUnplugInstrument.gameObject.SetActive(false);

            if (TrailerUnpluged != null)
            {
                TrailerUnpluged();
            }
        }
        else
        {
            //цепляем
            currentInstrument = FindClosestInstrument();
            // Matches the instrument's rotation to the vehicle before connecting the joint.
            currentInstrument.gameObject.transform.rotation = GameManager.instance.playerTransform.rotation;
            var joint = currentInstrument.GetComponent<ConfigurableJoint>();
            if (joint)
            {

                // The two connection-point terms cancel, A - (A - p) = p, so the instrument keeps
                // its current position.
                currentInstrument.gameObject.transform.position = GameManager.instance.playerTransform.Find("TrailerConnectionPoint").position - (GameManager.instance.playerTransform.Find("TrailerConnectionPoint").position - currentInstrument.gameObject.transform.position);

                // The vehicle body becomes kinematic here; the coroutine below is given that same
                // vehicle Rigidbody and clears isKinematic on it after 0.5 seconds.
                joint.connectedBody = GameManager.instance.playerTransform.GetComponent<Rigidbody>();
                GameManager.instance.playerTransform.GetComponent<Rigidbody>().isKinematic = true;
                // Reapplies the anchor the instrument recorded in its own Start.
                joint.connectedAnchor = currentInstrument.jointConnectedAnchorSettings;
                currentInstrument.GetComponent<Rigidbody>().isKinematic = false;
                StartCoroutine(MakeInstrumentNotKinematic(GameManager.instance.playerTransform.GetComponent<Rigidbody>()));
            }
            
            type = currentInstrument.type;
            // Null when PlayerData holds no trailer of this type.
            _currentTrailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == currentInstrument.type);

            GameManager.instance.SetOnTrailersGUI(type);
            TurnAntiSpaceCollider(currentInstrument, false);

            if (TrailerPluged != null)
            {
                TrailerPluged();
            }

        }
    }

    /// <summary>
    /// Same toggle as UnplugOrPlugInstrument, except that when attaching a non-null
    /// customInstrument replaces the nearest one; when detaching the argument is ignored.
    /// </summary>
    public void UnplugOrPlugSpecialInstrument(TraktorInstrument customInstrument)
    {
        if (currentInstrument != null)
        {
            TurnAntiSpaceCollider(currentInstrument, true);
            //отцепляем
            var joint = currentInstrument.GetComponent<ConfigurableJoint>();
            if (joint)
            {
                joint.connectedBody = null;
                joint.autoConfigureConnectedAnchor = false;
                currentInstrument.GetComponent<Rigidbody>().isKinematic = true;
            }
            currentInstrument = null;
            GameManager.instance.SetOffTrailersGUI();
            _currentTrailer = null;
            plugUnplugInstrument.gameObject.SetActive(false);

            if (TrailerUnpluged != null)
            {
                TrailerUnpluged();
            }
        }
        else
        {
            //цепляем
            currentInstrument = FindClosestInstrument();
            if (customInstrument != null)
            {
                currentInstrument = customInstrument;
            }
            currentInstrument.gameObject.transform.rotation = GameManager.instance.playerTransform.rotation;
            var joint = currentInstrument.GetComponent<ConfigurableJoint>();
            if (joint)
            {

                currentInstrument.gameObject.transform.position = GameManager.instance.playerTransform.Find("TrailerConnectionPoint").position - (GameManager.instance.playerTransform.Find("TrailerConnectionPoint").position - currentInstrument.gameObject.transform.position);

                joint.connectedBody = GameManager.instance.playerTransform.GetComponent<Rigidbody>();
                GameManager.instance.playerTransform.GetComponent<Rigidbody>().isKinematic = true;
                joint.connectedAnchor = currentInstrument.jointConnectedAnchorSettings;
                currentInstrument.GetComponent<Rigidbody>().isKinematic = false;
                StartCoroutine(MakeInstrumentNotKinematic(GameManager.instance.playerTransform.GetComponent<Rigidbody>()));
            }

            type = currentInstrument.type;
            _currentTrailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == currentInstrument.type);

            GameManager.instance.SetOnTrailersGUI(type);
            TurnAntiSpaceCollider(currentInstrument, false);

            if (TrailerPluged != null)
            {
                TrailerPluged();
            }

        }
    }

    /// <summary>
    /// Looks up the child named exactly "AnitSpaceCollider"; Find returns null if the instrument
    /// has none.
    /// </summary>
    void TurnAntiSpaceCollider(TraktorInstrument instrument, bool enable)
    {
        instrument.transform.Find("AnitSpaceCollider").GetComponent<BoxCollider>().enabled = enable;
    }

    /// <summary>
    /// Waits half a second, then clears isKinematic on whatever body it was given.
    /// </summary>
    System.Collections.IEnumerator MakeInstrumentNotKinematic(Rigidbody instrumentRigidbody)
    {
        yield return new WaitForSeconds(0.5f);
        instrumentRigidbody.isKinematic = false;
    }

    /// <summary>
    /// With something attached the button always shows; otherwise it needs the tractor near a
    /// trailer and a forward-vector dot above 0.8, i.e. headings under about 37 degrees apart,
    /// since cos 37° ≈ 0.8.
    /// </summary>
    void CheckIfPlayerAndTrailerCollinear()
    {
        if (currentInstrument != null)
        {
            plugUnplugInstrument.gameObject.SetActive(true);
        }
        else
        {
            var instrument = FindClosestInstrument();
            if (Vector3.Dot(GameManager.instance.playerTransform.forward, instrument.transform.forward) > 0.8f && _traktorNearTrailer)
            {
                plugUnplugInstrument.gameObject.SetActive(true);
            }
            else
            {
                plugUnplugInstrument.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each flag blocks its popup while set; the matching coroutine clears it ten seconds after the
    /// message is shown.
    /// </summary>
    bool _messageFullHarvesterBlocker;
    bool _messageEmptySeederBlocker;
    bool _messageEmptyFertilizerBlocker;

    /// <summary>
    /// Adds count to the current car's capacity, not a trailer's. Example: 250 of 1000 shows 250 /
    /// 1000 * 100 = 25%. A MaxCapacity of 0 is replaced by 1000 and the label is left as it was for
    /// this call, so no division by zero happens.
    /// </summary>
    public void Harvested(Agriculture type = Agriculture.Wheat, int count = 1)
    {
        if (FieldChangedByVehicle != null && count > 0)
        {
            FieldChangedByVehicle(this.type);
        }

        GameManager.instance.currentPlayerCarInfo.Capacity += count;

        if (GameManager.instance.currentPlayerCarInfo.MaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю.");
            GameManager.instance.currentPlayerCarInfo.MaxCapacity = 1000;
        }
        else
        {
            harvesterCapacity.text = Mathf.RoundToInt((float) GameManager.instance.currentPlayerCarInfo.Capacity / 
                GameManager.instance.currentPlayerCarInfo.MaxCapacity * 100) + "%";
        }

        // The full popup needs the harvester instrument attached and capacity exactly equal to
        // max; a capacity above max does not match.
        if (currentInstrument != null && GameManager.instance.currentPlayerCarInfo.Capacity == GameManager.instance.currentPlayerCarInfo.MaxCapacity && !_messageFullHarvesterBlocker && this.currentInstrument.type == TraktorInstrumentType.Harvester)
        {
            _messageFullHarvesterBlocker = true;
            StartCoroutine(ShowMessageHarvested());
        }
    }
    System.Collections.IEnumerator ShowMessageHarvested()
    {
        GameManager.instance.popupInfo.Show("Your harvester is Full");
        yield return new WaitForSeconds(10f);
        _messageFullHarvesterBlocker = false;
    }

    System.Collections.IEnumerator ShowMessageSeeder()
    {
        GameManager.instance.popupInfo.Show("Your seeding machine is empty. Buy some seeds.");
        yield return new WaitForSeconds(10f);
        _messageEmptySeederBlocker = false;
    }
    System.Collections.IEnumerator ShowMessageFertilizer()
    {
        GameManager.instance.popupInfo.Show("Your fertilizer machine is empty. Buy some fertilizers.");
        yield return new WaitForSeconds(10f);
        _messageEmptyFertilizerBlocker = false;
    }

    /// <summary>
    /// Only raises the field-change event; no capacity or label changes.
    /// </summary>
    public void Watered()
    {
        if (FieldChangedByVehicle != null)
        {
            FieldChangedByVehicle(this.type);
        }
    }

    /// <summary>
    /// The default -1 uses one unit; negative counts raise FieldChangedByVehicle, positive counts
    /// refill without it and zero only redraws. Example: 1500 of 3000 gives 100 * 1500 / 3000 =
    /// 50%. A zero max becomes 3000 and the label is skipped this call.
    /// </summary>
    public void Fertilized(int count = -1)
    {
        if (FieldChangedByVehicle != null && count<0)
            FieldChangedByVehicle(this.type);

        // With no trailer attached the event has already fired, but capacity and label stay
        // unchanged.
        if (_currentTrailer == null) return;


        CurrentTrailerCapacity += count;

        if (CurrentTrailerMaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю.");
            CurrentTrailerMaxCapacity = 3000;
        }
        else
        {
            fertilizerCapacity.text = Mathf.RoundToInt(100f * CurrentTrailerCapacity / CurrentTrailerMaxCapacity) + "%";
        }

        // The empty popup fires only at exactly zero and only while the fertilizer instrument is
        // attached.
        if (CurrentTrailerCapacity == 0 && !_messageEmptyFertilizerBlocker && currentInstrument && this.currentInstrument.type == TraktorInstrumentType.Fertilizer)
        {
            _messageEmptyFertilizerBlocker = true;
            StartCoroutine(ShowMessageFertilizer());
        }     
    }

    /// <summary>
    /// Same flow as Fertilized for the seeder: a zero max is replaced by 100, and 30 of 100 shows
    /// 30%.
    /// </summary>
    public void Seeded(int count = -1)
    {
        if (FieldChangedByVehicle != null && count<0)
            FieldChangedByVehicle(this.type);
        if (_currentTrailer == null) return;

        CurrentTrailerCapacity += count;

        

        if (CurrentTrailerMaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю");
            CurrentTrailerMaxCapacity = 100;
        }
        else
        {
            seededCapacity.text = Mathf.RoundToInt((float)CurrentTrailerCapacity/CurrentTrailerMaxCapacity * 100)+"%";
        }

        if (CurrentTrailerCapacity == 0 && !_messageEmptySeederBlocker && currentInstrument && this.currentInstrument.type == TraktorInstrumentType.Seeder)
        {
            _messageEmptySeederBlocker = true;
            StartCoroutine(ShowMessageSeeder());
        }
    }


    /// <summary>
    /// Editor context-menu action: adds 100 to the current car's capacity and redraws the harvester
    /// label without raising events or the full popup.
    /// </summary>
    [ContextMenu("Harvest Cheat")]
    public void AddHarvestedUnits()
    {
        GameManager.instance.currentPlayerCarInfo.Capacity += 100;


        if (GameManager.instance.currentPlayerCarInfo.MaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю.");
            GameManager.instance.currentPlayerCarInfo.MaxCapacity = 1000;
        }
        else
        {
            harvesterCapacity.text = Mathf.RoundToInt((float)GameManager.instance.currentPlayerCarInfo.Capacity /
                GameManager.instance.currentPlayerCarInfo.MaxCapacity * 100) + "%";
        }
    }

    /// <summary>
    /// A full, non-empty container is worth a flat 600; otherwise 40% of its capacity rounded down,
    /// e.g. 333 gives floor(133.2) = 133, and 0 gives 0.
    /// </summary>
    public int CountCargoValue(CargoContainer cargoContainer)
    {
        if (cargoContainer.ContainerCapacity > 0 && cargoContainer.ContainerCapacity == cargoContainer.MaxCapacity)
        {
            return 600;
        }

        return Mathf.FloorToInt(cargoContainer.ContainerCapacity * 0.4f);
    }

    /// <summary>
    /// Rebuilds PlayerData.fieldInfos from the scene's fields, writing each cell's live state and
    /// the bought flag into the stored info.
    /// </summary>
    public void SaveFields()
    {
        var fields = FindObjectsOfType<Field>();
        PlayerData.instance.fieldInfos.Clear();

        for (var i = 0; i < fields.Length; i++)
        {
            PlayerData.instance.fieldInfos.Add(fields[i].fieldInfo);
            for (var row = 0; row < fields[i].fieldInfo.cells.GetLength(0); row++)
            {
                for (var col = 0; col < fields[i].fieldInfo.cells.GetLength(1); col++)
                {
                    // Index i lines up because the list was cleared and entries are added in this
                    // same loop order.
                    PlayerData.instance.fieldInfos[i].cells[row, col].state = fields[i].fieldCells[row, col].cellInfo.state;
                }
            }
            PlayerData.instance.fieldInfos[i].bought = fields[i].fieldInfo.bought;
        }
    }
}
