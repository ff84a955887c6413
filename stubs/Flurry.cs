// Stand-in for the Flurry analytics SDK: nothing is sent anywhere, each event is only recorded
// with its values.
public static class Flurry
{
    public static void LogEvent(string eventName, params object[] values)
    {
        SdkLog.Write("Flurry." + eventName + (values.Length > 0 ? " " + string.Join(" ", values) : string.Empty));
    }
}
