// Stand-in for the Chartboost ad SDK: no ads are fetched or shown, each call is only recorded,
// and no interstitial ever stays open.
public static class Chartboost
{
    public static void Init(string appId, string appSignature) { SdkLog.Write("Chartboost.Init"); }
    public static void StartCB() { SdkLog.Write("Chartboost.StartCB"); }
    public static void StopCB() { SdkLog.Write("Chartboost.StopCB"); }
    public static void CacheInterstitial() { SdkLog.Write("Chartboost.CacheInterstitial"); }
    public static void ShowInterstitial() { SdkLog.Write("Chartboost.ShowInterstitial"); }
    public static void CacheMoreApps() { SdkLog.Write("Chartboost.CacheMoreApps"); }
    public static void ShowMoreApps() { SdkLog.Write("Chartboost.ShowMoreApps"); }
    public static bool InterstitialOpened() { return false; }
}
