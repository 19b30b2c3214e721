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
            "click ModalFlagWindow.defaultFlags.newGroupBtn", "list ModalInputPanel._input", "type ModalInputPanel._inputField My/Pack", "wait 1",
            "list ModalFlagWindow.defaultFlags", "click ModalFlagWindow.defaultFlags.toggleViewBtn",
            "type ModalFlagWindow.painter.colorPicker.hexInput #00FF00", "click ModalFlagWindow.painter.randomFlagButton",
            "click ModalFlagWindow.defaultFlags.addFlagBtn", "type ModalInputPanel._inputField Green", "wait 1",
            "click ModalFlagWindow.defaultFlags.saveGroupBtn", "wait 1",
            "click ModalFlagWindow.painter.clearFlagButton", "click ModalFlagWindow.defaultFlags.addFlagBtn", "type ModalInputPanel._inputField Blue", "wait 1",
            "show ModalFlagWindow.defaultFlags.flagCountText", "click ModalFlagWindow.defaultFlags.revertChangesBtn", "wait 1", "show ModalFlagWindow.defaultFlags.flagCountText",
            "click ModalFlagWindow.defaultFlags.addFlagBtn", "type ModalInputPanel._inputField Blue", "wait 1",
            "click ModalFlagWindow.defaultFlags.flagTogglePrefab(Clone)#1", "click ModalFlagWindow.defaultFlags.removeFlagBtn", "wait 1", "list ModalWindowPanel", "click ModalWindowPanel.confirmButton", "wait 1",
            "show ModalFlagWindow.defaultFlags.flagCountText", "click ModalFlagWindow.defaultFlags.saveGroupBtn", "wait 1",
            "click ModalFlagWindow.defaultFlags.flagTogglePrefab(Clone)#1", "click ModalFlagWindow.defaultFlags.applyFlagButton",
            "type ModalFlagWindow.defaultFlags.search xyz", "list flagTogglePrefab", "type ModalFlagWindow.defaultFlags.search BL", "list flagTogglePrefab",
            "click ModalFlagWindow.defaultFlags.shareGroupBtn", "wait 1", "list ModalWorkshopShare", "type ModalWorkshopShare._titleInput Shared/Pack", "click ModalWorkshopShare._confirmButton", "wait 2",
            "click ModalFlagWindow.defaultFlags.deleteGroupBtn", "click ModalWindowPanel.confirmButton", "wait 1", "list ModalFlagWindow.defaultFlags.group",
            "click ModalFlagWindow.confirmButton", "wait 1");
        System.Console.WriteLine("flag " + n.flag?.GetPixel(1,1));
        File.WriteAllText("/tmp/flag/out.txt", run.Output + string.Join(",", Directory.GetFiles(run.dataPath, "*", SearchOption.AllDirectories)) + " errors " + Engine.errors);
    }
}
