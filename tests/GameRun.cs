using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene through the player's table on a scratch data folder and drives it with the
/// player's commands, collecting what the game prints.
/// </summary>
public sealed class GameRun : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    public readonly string dataPath;
    static readonly string link = Path.Combine(Path.GetTempPath(), "game-test-link-" + Guid.NewGuid().ToString("N"));

    public GameRun(int scene = 0, string dataPath = null)
    {
        this.dataPath = dataPath ?? NewDataFolder();
        Directory.CreateDirectory(this.dataPath);
        // The game keeps its data folders (Constants) from the first run of the process: they are
        // made under a link that each run points at its own folder.
        if (Directory.Exists(link)) System.IO.File.Delete(link);
        Directory.CreateSymbolicLink(link, this.dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", link);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Constants).TypeHandle);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", this.dataPath);
        Console.SetOut(output);
        Engine.Reset();
        // As in a new process, no handler of an earlier run is left on the game's static events.
        foreach (var f in typeof(Session).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.FieldType.ContainsGenericParameters && !f.DeclaringType.ContainsGenericParameters) f.SetValue(null, null);
        }
        UnityEngine.Random.InitState(1);
        Player.Boot(scene);
    }

    /// <summary>A fresh scratch data folder.</summary>
    public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public string Output => output.ToString();

    public GameRun Do(params string[] commands)
    {
        foreach (string c in commands) Player.Execute(c);
        return this;
    }

    /// <summary>From the menu: plays the default map and randomizes the world.</summary>
    public GameRun RandomWorld(int nations = 20, int cities = 10)
    {
        return Do("click MainMenu.newGameTgl", "wait 1", "click ListingPage_NewGame.mapRowPrefab(Clone).selfToggle",
            "click ListingPage_NewGame.showcase.playButton", "wait 2", "click ModalWindowPanel.declineButton",
            "slide SetupUI._nationCountSlider " + nations, "slide SetupUI._cityCountSlider " + cities,
            "click SetupUI._playRandomButton", "wait 1");
    }

    /// <summary>What the widget called NAME reads.</summary>
    public static string Text(string name) => Player.Find(name).GetComponentInChildren<TMPro.TMP_Text>().text;

    public string File(params string[] parts) => Path.Combine(dataPath, Path.Combine(parts));

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
    }
}
