/// <summary>
/// The two player vehicles; Launcher uses it to pick the free-ride car.
/// </summary>
public enum CarType
{
    Traktor,
    Harvester
}
