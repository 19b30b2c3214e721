using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FlagTests
{
    [Fact]
    public void Explore()
    {
        using var run = new GameRun().RandomWorld(5, 5);
        var n = Events.activeNations[0];
        run.Do($"tap {n.capital.x} {n.capital.y}", "click NationView.flagButton", "wait 1",
            "type ModalFlagWindow.painter.colorPicker.hexInput #00FF00", "press ModalFlagWindow.painter.flagImage 5 5", "click ModalFlagWindow.confirmButton", "wait 1",
            "key escape", "click PauseManager.save", "type ModalInputPanel._inputField Flagged", "wait 1",
            "click PauseManager.quit", "wait 1", "list ModalWindow", "click ModalWindowPanel.confirmButton", "wait 2", "click MainMenu.loadGameTgl", "wait 1", "click ListingPage_LoadGame.mapRowPrefab(Clone).selfToggle", "click ListingPage_LoadGame.showcase.playButton", "wait 2");
        var m = Events.activeNations.First(x => x.name == n.name);
        foreach (var a in Object.FindObjectsByType<AllianceInfo>(FindObjectsSortMode.None)) System.Console.WriteLine("AI " + a.name + " " + a.transform.parent.parent?.name+ " " + a.transform.parent.parent?.parent?.name + " " + a.transform.parent.parent?.parent?.parent?.name);
        File.WriteAllText("/tmp/flag/out.txt", run.Output + string.Join(",", Directory.GetFiles(run.dataPath, "*", SearchOption.AllDirectories)) + m.flag.GetPixel(5,5) + m.flag.GetPixel(3,3) + Events.activeNations.Count + " errors " + Engine.errors);
    }
}
