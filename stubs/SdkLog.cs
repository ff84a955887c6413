// Where the ad and analytics stand-ins (Chartboost, Mocean, Flurry) record what they were asked:
// each call is one line on the console and one entry here, for the host and the tests to read.
using System;
using System.Collections.Generic;

public static class SdkLog
{
    public static readonly List<string> Lines = new List<string>();

    public static void Write(string line)
    {
        Lines.Add(line);
        Console.WriteLine("[sdk] " + line);
    }
}
