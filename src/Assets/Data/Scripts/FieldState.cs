/// <summary>
/// Steps a field cell passes through; a harvest returns it to Raw.
/// </summary>
public enum FieldState
{
    Raw,
    Plowed,
    Fertilized,
    Seeded,
    Wet,
    ReadyToBeHarvested
}

public enum Agriculture
{
    Wheat
}
