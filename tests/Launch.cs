using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static: one launch at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches of the game as the start makes them, each with its own PlayerPrefs file and a fixed seed.
/// </summary>
public static class Launch
{
    public static string Prefs(params string[] values)
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, values);
        return path;
    }

    /// <summary>A launch past the loader.</summary>
    public static Game Start(string prefs)
    {
        Game game = new Game(prefs, 7);
        Run(game, "wait 6");
        return game;
    }

    /// <summary>A launch of a player who has finished the tutorial, with more saved values.</summary>
    public static Game Played(params string[] values)
    {
        string[] all = new string[values.Length + 2];
        all[0] = "WasBriefing\t1";
        all[1] = "WasBriefingMiniGame\t1";
        values.CopyTo(all, 2);
        return Start(Prefs(all));
    }

    /// <summary>Runs the lines and checks that no script threw.</summary>
    public static string Run(Game game, params string[] lines)
    {
        string screen = null;
        foreach (string line in lines)
        {
            screen = game.Run(line);
            Assert.DoesNotContain("unknown line", screen);
            Assert.Empty(Engine.Errors);
        }
        return screen;
    }

    public static Character Character { get { return Singleton<Character>.Instance; } }

    public static string At(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        return ((int)screen.x) + " " + ((int)screen.y);
    }

    public static bool Shows(string name) { return Game.Find(name) != null; }

    public static int Count(string sdkLine) { return SdkLog.Lines.FindAll(line => line.StartsWith(sdkLine)).Count; }
}
