/// <summary>
/// Attachment kinds; FieldCell treats ZGB_Seeder and Rapid_Sprinkler as Seeder and Sprinkler.
/// </summary>
public enum TraktorInstrumentType
{
    Plow,
    Seeder,
    Sprinkler,
    Fertilizer,
    Harvester,
    ContainerFiller,
    Bandit750_Container,
    E8041_Container,
    Euroboss_Container,
    Rapid_Sprinkler,
    ZGB_Seeder
}
