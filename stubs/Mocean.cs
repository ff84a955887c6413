// Stand-in for the Mocean banner ad SDK: no banner is shown, each call is only recorded.
public static class Mocean
{
    private static int s_banners;

    public static int Init(int site, int zone, int x, int y, int height)
    {
        SdkLog.Write("Mocean.Init");
        return s_banners++;
    }

    public static void Reposition(int banner, int x, int y) { SdkLog.Write("Mocean.Reposition " + banner + " " + x + " " + y); }
    public static void Kill(int banner) { SdkLog.Write("Mocean.Kill " + banner); }
}
