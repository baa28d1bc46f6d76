// what a station does when the player drives in
public enum CarEvents
{
    Refilling,
    Repairing,
    Garage,
    Shop,
    Home,
    Train,
    Bakery,
    Grainary,
    CantBuyField,
    /// <summary>
    /// Forest only switches the background music and shows no popup.
    /// </summary>
    Forest
}
