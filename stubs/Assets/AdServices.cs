// Stand-ins for the two ad services (MIBEVO_Show, GMHZ_Show), outside assets: no ad is ever shown or
// available, no reward is ever given, and nothing raises IncentivizedComplited.
using System;

public class MIBEVO_Show
{
    public static MIBEVO_Show Instance = new MIBEVO_Show();
    public static event Action IncentivizedComplited;

    public static bool IncentivizedAvailable { get { return false; } }

    public void ShowNow() { }
    public void ShowIncentivized() { }
}

public class GMHZ_Show
{
    public static GMHZ_Show Instance = new GMHZ_Show();

    public void ShowNow() { }
}
