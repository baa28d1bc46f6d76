// what a mission counts
public enum ItemType
{
    /// <summary>
    /// No is declared first, so its value is zero, which is the default of any unset ItemType
    /// field.
    /// </summary>
    No,
    Harvest,
    Plowed,
    SeedsBought,
    Sow,
    Watered,
    FertilizerBought,
    Fertilized,
    LoadedInContainer,
    Sold,
    Refuel,
    Repaired,
    DeliveredToHomeStore,
    FieldBought,
    WorkerHired,
    SugarBought,
    GrapeDeliveredToWinary,
    SugarDeliveredToWinary,
    GoHomeWithTrailer
}
