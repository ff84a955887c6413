using System;
using System.IO;

/// <summary>
/// The start: one launch of the game, fed lines on standard input; the end of input quits.
/// PlayerPrefs live in game.prefs in the working directory unless a path is given.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Game game = new Game(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "game.prefs"), args.Length > 1 ? int.Parse(args[1]) : 1);
        Console.WriteLine(game.Screen());
        string line;
        while (!game.HasQuit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(game.Run(line));
        }
        if (!game.HasQuit) Console.WriteLine(game.Run("quit"));
    }
}
