/*
 * Builds a rows by columns grid of trigger cells for one field, each with a FieldCell tied to the
 * matching FieldCellInfo in fieldInfo.cells, and in free ride copies the saved cell states in from
 * PlayerData. Cells report each change through CellStateChanged. It ripens the whole field once
 * every cell is wet. When all cells share one state, it picks the instrument that state needs and
 * shows its sprite on the map mark. The counters are raised by FieldCell as work is done.
 */
using System.Linq;
using UnityEngine;

public class Field : MonoBehaviour
{
    public FieldInformation fieldInfo;
    public FieldCell[,] fieldCells;
    public TraktorInstrumentType fieldRequiresInstrument;

    [Header("Grid")]
    public int rows = 4;
    public int columns = 4;
    public float cellSize = 5f;

    [Header("Map mark")]
    public SpriteRenderer mapMark;
    public Sprite plowSprite;
    public Sprite seedSprite;
    public Sprite wetSprite;
    public Sprite fertilizeSprite;
    public Sprite harviestSprite;

    [Header("Counters")]
    public int Raw;
    public int HarvestedCells;
    public int SowedCells;
    public int PlowedCells;
    public int FertilizedCells;
    public int WateredCells;

    void Awake()
    {
        // fieldInfo must already hold an object here; its cells array is replaced, and each
        // FieldCell gets the same FieldCellInfo object, so state set through either side is seen
        // by both.
        fieldInfo.cells = new FieldCellInfo[rows, columns];
        fieldCells = new FieldCell[rows, columns];
        for (var row = 0; row < rows; row++)
        {
            for (var col = 0; col < columns; col++)
            {
                var cell = new GameObject("Cell " + row + " " + col);
                cell.transform.SetParent(transform, false);
                // Columns run along x and rows along z: with cellSize 5, row 2 column 3 sits at
                // local (15, 0, 10).
                cell.transform.localPosition = new Vector3(col * cellSize, 0, row * cellSize);
                // A trigger collider, so OnTriggerEnter in FieldCell fires as the instrument
                // passes over the cell.
                cell.AddComponent<BoxCollider>().isTrigger = true;
                fieldInfo.cells[row, col] = new FieldCellInfo();
                fieldCells[row, col] = cell.AddComponent<FieldCell>();
                fieldCells[row, col].field = this;
                fieldCells[row, col].cellInfo = fieldInfo.cells[row, col];
            }
        }

        // Saved states are loaded before the first CellStateChanged, so the map mark shows the
        // saved field.
        LoadSavedCells();
        CellStateChanged();
    }

    // in free ride the field is as the player left it
    void LoadSavedCells()
    {
        if (PlayerData.GameRegime != GameRegime.Free)
        {
            return;
        }
        var saved = PlayerData.instance.fieldInfos.FirstOrDefault(i => i.fieldName == fieldInfo.fieldName);
        if (saved == null)
        {
            return;
        }
        fieldInfo.bought = saved.bought;
        // Values are copied into the existing cell objects rather than replacing them, which keeps
        // each FieldCell's cellInfo link; saved.cells must be at least rows by columns.
        for (var row = 0; row < rows; row++)
        {
            for (var col = 0; col < columns; col++)
            {
                fieldInfo.cells[row, col].state = saved.cells[row, col].state;
                fieldInfo.cells[row, col].agriculture = saved.cells[row, col].agriculture;
            }
        }
    }

    // called by a cell whose state has changed
    public void CellStateChanged()
    {
        // Cast flattens the grid row by row, so cells[0] is the cell at row 0, column 0.
        var cells = fieldInfo.cells.Cast<FieldCellInfo>().ToArray();
        if (cells.All(c => c.state == FieldState.Wet))
        {
            foreach (var cell in cells)
            {
                // Set directly, not through ChangeStateTo, so this does not call back into
                // CellStateChanged.
                cell.state = FieldState.ReadyToBeHarvested; // the crop is ready
            }
        }
        if (cells.All(c => c.state == cells[0].state))
        {
            // Mixed states leave the required instrument and the mark unchanged; once every cell
            // has been harvested back to Raw, Plow is chosen.
            fieldRequiresInstrument = InstrumentFor(cells[0].state);
            SetSpriteToField(fieldRequiresInstrument);
        }
    }

    static TraktorInstrumentType InstrumentFor(FieldState state)
    {
        switch (state)
        {
            case FieldState.Plowed:
                return TraktorInstrumentType.Fertilizer;
            case FieldState.Fertilized:
                return TraktorInstrumentType.Seeder;
            case FieldState.Seeded:
                return TraktorInstrumentType.Sprinkler;
            case FieldState.ReadyToBeHarvested:
                return TraktorInstrumentType.Harvester;
            default:
                // Wet never gets here, since an all-wet field was just ripened above, so this
                // default serves Raw.
                return TraktorInstrumentType.Plow;
        }
    }

    // the field's mark on the map shows what it needs
    public void SetSpriteToField(TraktorInstrumentType type)
    {
        switch (type)
        {
            case TraktorInstrumentType.Plow:
                mapMark.sprite = plowSprite;
                break;
            case TraktorInstrumentType.Seeder:
            case TraktorInstrumentType.ZGB_Seeder:
                mapMark.sprite = seedSprite;
                break;
            case TraktorInstrumentType.Sprinkler:
            case TraktorInstrumentType.Rapid_Sprinkler:
                mapMark.sprite = wetSprite;
                break;
            case TraktorInstrumentType.Fertilizer:
                mapMark.sprite = fertilizeSprite;
                break;
            case TraktorInstrumentType.Harvester:
                mapMark.sprite = harviestSprite;
                break;
            default:
                mapMark.sprite = null;
                break;
        }
    }
}
