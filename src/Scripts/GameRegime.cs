/// <summary>
/// Play mode; Launcher sets it, and Field loads saved cells only in Free.
/// </summary>
public enum GameRegime
{
    ModeSelect,
    Mission,
    Free
}
