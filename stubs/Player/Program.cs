// The start: stands in for the engine's player. It registers the scene table, loads the scene
// named on the command line (default 0, the main menu) and reads typed commands, one a line,
// that stand in for the mouse, the keyboard and the screen, until `quit` or the end of input.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Player.Boot(args.Length > 0 ? int.Parse(args[0]) : 0);
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (!Player.Execute(line)) break;
        }
        return 0;
    }
}
