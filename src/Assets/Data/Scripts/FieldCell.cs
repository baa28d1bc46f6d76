/*
 * Moves a field cell one step when the current instrument's trigger enters it: Raw to Plowed,
 * Plowed to Fertilized, Fertilized to Seeded, Seeded to Wet, and ReadyToBeHarvested back to Raw,
 * each only from the state that instrument works on. Each step goes through ChangeStateTo, which
 * makes the owning Field recheck the whole grid, then reports to the fields controller and raises
 * the field's counter and the task controller's item. Fertilizing and seeding need trailer stock
 * and harvesting needs room in the harvester; when that is lacking, the controller is called with
 * 0 and the cell stays as it was.
 */
using UnityEngine;

public class FieldCell : MonoBehaviour
{
    public FieldCellInfo cellInfo;
    [HideInInspector] public Field field;

    /// <summary>
    /// Only the crop changes; the field is not told, as its required instrument depends on state
    /// alone.
    /// </summary>
    public void ChooseSeed(Agriculture agriculture)
    {
        cellInfo.agriculture = agriculture;
    }

    public void ChangeStateTo(FieldState state)
    {
        cellInfo.state = state;
        field.CellStateChanged();
    }

    // the working trigger of the instrument in use passes over the cell
    void OnTriggerEnter(Collider other)
    {
        var fieldsController = GameManager.instance.fieldsController;
        var instrument = fieldsController.currentInstrument;
        // Only the current instrument's own trigger collider counts, so any other collider
        // entering the cell has no effect.
        if (instrument == null || !other.isTrigger || other.gameObject != instrument.gameObject)
        {
            return;
        }

        var taskController = GameManager.instance.taskController;
        switch (instrument.type)
        {
            case TraktorInstrumentType.Plow:
                if (cellInfo.state == FieldState.Raw)
                {
                    ChangeStateTo(FieldState.Plowed);
                    field.PlowedCells++;
                    taskController.IncrementItem(ItemType.Plowed);
                }
                break;
            case TraktorInstrumentType.Fertilizer:
                if (cellInfo.state == FieldState.Plowed)
                {
                    if (fieldsController.CurrentTrailerCapacity <= 0)
                    {
                        fieldsController.Fertilized(0); // says that it is empty
                        break;
                    }
                    ChangeStateTo(FieldState.Fertilized);
                    fieldsController.Fertilized();
                    field.FertilizedCells++;
                    taskController.IncrementItem(ItemType.Fertilized);
                }
                break;
            case TraktorInstrumentType.Seeder:
            case TraktorInstrumentType.ZGB_Seeder:
                if (cellInfo.state == FieldState.Fertilized)
                {
                    if (fieldsController.CurrentTrailerCapacity <= 0)
                    {
                        fieldsController.Seeded(0); // says that it is empty
                        break;
                    }
                    ChangeStateTo(FieldState.Seeded);
                    fieldsController.Seeded();
                    field.SowedCells++;
                    taskController.IncrementItem(ItemType.Sow);
                }
                break;
            case TraktorInstrumentType.Sprinkler:
            case TraktorInstrumentType.Rapid_Sprinkler:
                if (cellInfo.state == FieldState.Seeded)
                {
                    ChangeStateTo(FieldState.Wet);
                    fieldsController.Watered();
                    field.WateredCells++;
                    taskController.IncrementItem(ItemType.Watered);
                }
                break;
            case TraktorInstrumentType.Harvester:
                if (cellInfo.state == FieldState.ReadyToBeHarvested)
                {
                    var harvester = GameManager.instance.currentPlayerCarInfo;
                    // Full means Capacity has reached MaxCapacity: with 10 of 10 the controller
                    // gets 0 and the cell stays ready.
                    if (harvester.Capacity >= harvester.MaxCapacity)
                    {
                        fieldsController.Harvested(cellInfo.agriculture, 0); // says that it is full
                        break;
                    }
                    // The crop is still passed after the reset to Raw, since agriculture itself is
                    // not cleared.
                    ChangeStateTo(FieldState.Raw);
                    fieldsController.Harvested(cellInfo.agriculture, 1);
                    field.HarvestedCells++;
                    taskController.IncrementItem(ItemType.Harvest);
                }
                break;
        }
    }
}
