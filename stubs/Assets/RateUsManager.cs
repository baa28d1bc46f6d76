// Stand-in for the rate-us dialog (AppAdvisory.VSRATE.RateUsManager), an outside asset: it prints a line.
namespace AppAdvisory.VSRATE
{
    public static class RateUsManager
    {
        public static void ShowRateUsMessage() { UnityEngine.Debug.Log("Rate us: message shown"); }
        public static void ShowRateUs(bool show) { UnityEngine.Debug.Log("Rate us: " + show); }
    }
}
