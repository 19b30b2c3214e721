/*
 * Drives the flag window of a running game through player commands and checks its pixels, files
 * and saves. FlagWindow builds a random world and opens the window on the first active nation. The
 * tests then send widget commands built from the painter prefix P and the default-flags prefix D,
 * and read the painter's current texture through Canvas and At. SavedWithFlags reads a save back
 * with its own FileDataHandler and parses its flag sheet, and Png reads pack images from disk.
 * Each test ends by asserting that the engine logged no errors.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlagTests
{
    /// <summary>
    /// Widget names are one of these prefixes plus a field name, as both Player.Find and the
    /// command strings expect.
    /// </summary>
    const string P = "ModalFlagWindow.painter.", D = "ModalFlagWindow.defaultFlags.";
    /// <summary>
    /// Pure blue, the colour the hex input #0000FF gives, so it can be compared exactly with canvas
    /// pixels.
    /// </summary>
    static readonly Color Blue = new Color(0, 0, 1);

    /// <summary>A random world with the flag window open on its first nation.</summary>
    static GameRun FlagWindow(out Nation nation, int nations = 5, string dataPath = null)
    {
        // A dataPath from an earlier run lets this world see that run's packs and files; null
        // gives a fresh folder.
        var run = new GameRun(0, dataPath).RandomWorld(nations, 5);
        nation = Events.activeNations[0];
        // Tapping the capital opens the nation's view, whose flag button opens the window; the
        // wait lets the window open before the caller's commands run.
        return run.Do($"tap {nation.capital.x} {nation.capital.y}", "click NationView.flagButton", "wait 1");
    }

    /// <summary>
    /// Looked up anew on each read, so it follows whatever texture the flag image shows after
    /// clears, applies and random flags.
    /// </summary>
    static Texture2D Canvas => Player.Find(P + "flagImage").GetComponent<Image>().sprite.texture;

    static Color At(int x, int y) => Canvas.GetPixel(x, y);

    static Texture2D Png(string path)
    {
        // The 1 by 1 size is only a start: LoadImage replaces it with the PNG's own size.
        var texture = new Texture2D(1, 1);
        texture.LoadImage(File.ReadAllBytes(path));
        return texture;
    }

    /// <summary>The save NAME, read back with the flags of its sheet.</summary>
    static DataCollection SavedWithFlags(GameRun run, string name, out Texture2D sheet)
    {
        // These are the same three folders the game reads under the run's data path, so the save
        // is read as the game would read it.
        var files = new FileDataHandler(run.File("Saves"), run.File("Custom Scenarios"), run.File("Custom Maps"));
        DataCollection save = files.LoadSave(run.File("Saves", name));
        // The sheet has to be loaded before ParseFlags, which cuts it into save.flags; the tests
        // index that list with flagId - 1.
        sheet = files.LoadFlagCanvasTexture(save);
        PersistentDataManager.Instance.ParseFlags(save, sheet);
        return save;
    }

    /// <summary>NAME#k of the object called NAME whose text is TEXT.</summary>
    static string Named(string name, string text) => name + "#" + (1 + Object.FindObjectsByType<Transform>(FindObjectsSortMode.None)
        .Where(t => t.name == name).TakeWhile(t => t.GetComponentInChildren<TextMeshProUGUI>().text != text).Count());

    /// <summary>
    /// Uses each painter tool in turn; every step builds on the canvas the one before left, so the
    /// order of commands matters.
    /// </summary>
    [Fact]
    public void PainterToolsEditTheFlagAndConfirmPutsItOnTheNation()
    {
        using var run = FlagWindow(out Nation nation);
        run.Do("click " + P + "clearFlagButton", "type " + P + "colorPicker.hexInput #00FF00", "press " + P + "flagImage 5 5");
        // After the clear, the only opaque pixels are the four of one press: a 2 by 2 block that
        // covers (4,4) and (5,5).
        Assert.Equal(new[] { Color.green, Color.green }, new[] { At(4, 4), At(5, 5) });
        Assert.Equal(4, Canvas.GetPixels().Count(c => c.a > 0));
        // The bucket from (20,20) fills the transparent area out to the corner but stops at the
        // green block, which stays green.
        run.Do("click " + P + "bucketToggle", "type " + P + "colorPicker.hexInput #0000FF", "press " + P + "flagImage 20 20");
        Assert.Equal((Blue, Color.green), (At(0, 0), At(5, 5)));
        // The pipette reads green back into the hex input, so the brush strokes below paint green;
        // show prints the input to Output.
        run.Do("click " + P + "pipetteToggle", "press " + P + "flagImage 5 5", "show " + P + "colorPicker.hexInput");
        Assert.Contains("hexInput: #00FF00", run.Output);
        // Shift holds the stroke to the line its first move takes: here a vertical one at x 10.
        run.Do("click " + P + "brushToggle", "press " + P + "flagImage 10 10 12 11 15 12 shift");
        // Only (10,12), on the held vertical line, turns green; the pressed points at x 12 and 15
        // keep the bucket's blue.
        Assert.Equal((Color.green, Blue, Blue), (At(10, 12), At(12, 11), At(15, 12)));
        // Alt stamps a circle of the brush size; one over the flag's edge undoes to the flag as it was.
        Color[] before = Canvas.GetPixels();
        // (0,12) sits on the left edge and (35,0) on the bottom-right pixel of the 36-wide flag,
        // so both circles reach past the canvas.
        run.Do("slide " + P + "brushSizeSlider 4", "press " + P + "flagImage 0 12 alt", "click " + P + "undoButton",
            "slide " + P + "brushSizeSlider 5", "press " + P + "flagImage 35 0 alt", "click " + P + "undoButton");
        Assert.Equal(before, Canvas.GetPixels());
        run.Do("slide " + P + "brushSizeSlider 5", "press " + P + "flagImage 28 12 alt");
        // A size-5 circle at (28,12) reaches 2 along each axis, to (28,14) and (30,12), but not to
        // the corner (30,14) at offset (2,2).
        Assert.Equal((Color.green, Color.green, Blue), (At(28, 14), At(30, 12), At(30, 14)));
        run.Do("click " + P + "undoButton");
        // One undo takes away just the circle: (28,14) is blue again, while the earlier shift
        // stroke at (10,12) stays green.
        Assert.Equal((Blue, Color.green), (At(28, 14), At(10, 12)));
        // Ctrl+Z undoes the next step back, which is the shift stroke.
        run.Do("key ctrl+z");
        Assert.Equal(Blue, At(10, 12));
        run.Do("click " + P + "eraserToggle", "press " + P + "flagImage 5 5");
        // Still at size 5, the eraser clears (3,3) and (7,7), two off diagonally, but not (8,8),
        // three off.
        Assert.Equal((0f, 0f, 1f), (At(3, 3).a, At(7, 7).a, At(8, 8).a));
        // Held before the click so that its activeSelf can still be read after the toggle hides
        // it.
        GameObject grid = Player.Find(P + "gridParent");
        run.Do("click " + P + "toggleGridButton");
        Assert.False(grid.activeSelf);
        run.Do("click " + P + "randomFlagButton");
        // A random flag leaves every pixel opaque and empties the undo history, so Undo is
        // disabled.
        Assert.True(Canvas.GetPixels().All(c => c.a == 1));
        Assert.False(Player.Find(P + "undoButton").GetComponent<Button>().interactable);
        Color[] painted = Canvas.GetPixels();
        run.Do("click ModalFlagWindow.confirmButton", "wait 1");
        // Confirm copies the canvas onto the nation's flag and closes the window.
        Assert.Equal(painted, nation.flag.GetPixels());
        Assert.False(ModalFlagWindow.Instance.isActive);
        Assert.Equal(0, Engine.errors);
    }

    /// <summary>
    /// Paints one pixel, confirms, saves and checks the saved flag sheet, then plays the save again
    /// from the menu.
    /// </summary>
    [Fact]
    public void TheFlagSheetOfASaveParsesBackToTheNationsFlags()
    {
        using var run = FlagWindow(out Nation nation, 12);
        // The flag is saved through the pause menu under the name Flagged, which SavedWithFlags
        // then reads back.
        run.Do("click " + P + "clearFlagButton", "press " + P + "flagImage 1 1", "click ModalFlagWindow.confirmButton", "wait 1",
            "key escape", "key escape", "click PauseManager.save", "type ModalInputPanel._inputField Flagged", "wait 1");
        DataCollection save = SavedWithFlags(run, "Flagged", out Texture2D sheet);
        // The sheet is two 36-pixel flags wide and ten 24-pixel flags tall.
        Assert.Equal((2 * 36, 10 * 24), (sheet.width, sheet.height));
        var flagged = save.gameData.nations.Where(n => n.flagId > 0).ToList();
        // flagId 0 marks a nation without a flag: the nations with a positive id are exactly as
        // many as the nations holding a flag.
        Assert.Equal(Events.allNations.Count(n => n.flag != null), flagged.Count);
        // flagId counts from 1, so save.flags is indexed by flagId - 1.
        foreach (NationBase n in flagged)
            Assert.Equal(Events.allNations.First(a => a.id == n.id).flag.GetPixels(), save.flags[n.flagId - 1].GetPixels());
        // Played again from the menu, the painted flag is the nation's.
        Color[] painted = nation.flag.GetPixels();
        // The fresh folder holds only this save, so the first load row is Flagged.
        run.Do("click PauseManager.quit", "click ModalWindowPanel.confirmButton", "wait 2", "click MainMenu.loadGameTgl", "wait 1",
            "click ListingPage_LoadGame.mapRowPrefab(Clone).selfToggle", "click ListingPage_LoadGame.showcase.playButton", "wait 2");
        // The reload builds new nations, so the painted nation is found again by its name.
        Assert.Equal(painted, Events.activeNations.First(n => n.name == nation.name).flag.GetPixels());
        Assert.Equal(0, Engine.errors);
    }

    /// <summary>
    /// Picks the first flag of the built-in pack, applies and confirms it, then saves as Plain.
    /// </summary>
    [Fact]
    public void TheDefaultFlagsOpenOnTheBuiltInPackWhoseFlagGoesOnTheNationAndIntoASave()
    {
        using var run = FlagWindow(out Nation nation);
        run.Do("click " + D + "toggleViewBtn", "show " + D + "flagCountText", "click " + D + "flagTogglePrefab(Clone)", "click " + D + "applyFlagButton",
            "click ModalFlagWindow.confirmButton", "wait 1", "key escape", "key escape", "click PauseManager.save", "type ModalInputPanel._inputField Plain", "wait 1");
        // The count line is the localized label, a colon and the number; the built-in pack has six
        // flags.
        Assert.Contains("flagCountText: " + LocalizationSystem.Localize("fl_flag_count") + ": 6", run.Output);
        // The first built-in flag is plain black.
        Assert.All(nation.flag.GetPixels(), c => Assert.Equal(Color.black, c));
        DataCollection save = SavedWithFlags(run, "Plain", out _);
        // The save's flag for this nation, found at flagId - 1, holds the same pixels.
        Assert.Equal(nation.flag.GetPixels(), save.flags[save.gameData.nations.First(n => n.id == nation.id).flagId - 1].GetPixels());
        Assert.Equal(0, Engine.errors);
    }

    /// <summary>
    /// Takes one pack through its whole life: created, filled, saved, reverted, searched, trimmed,
    /// applied and deleted.
    /// </summary>
    [Fact]
    public void PacksAreMadeFilledSavedRevertedSearchedAppliedAndDeleted()
    {
        using var run = FlagWindow(out _);
        // The slash in My/Pack does not reach the folder name, which is MyPack below.
        run.Do("click " + D + "toggleViewBtn", "click " + D + "newGroupBtn", "type ModalInputPanel._inputField My/Pack", "wait 1",
            "click " + D + "addFlagBtn", "type ModalInputPanel._inputField Alpha", "wait 1");
        // Adding a flag leaves the canvas as it was, so this snapshot is Alpha's image.
        Color[] alpha = Canvas.GetPixels();
        run.Do("click " + P + "randomFlagButton", "click " + D + "addFlagBtn", "type ModalInputPanel._inputField Beta", "wait 1",
            "click " + D + "saveGroupBtn", "wait 1");
        string pack = run.File("Flag Packs", "MyPack");
        // Names are written one per line, in the order the flags were added.
        Assert.Equal(new[] { "Alpha", "Beta" }, File.ReadAllLines(Path.Combine(pack, "flagPackNames.txt")));
        // Alpha, the first flag, fills the 36 by 24 block at the image's origin.
        Assert.Equal(alpha, Png(Path.Combine(pack, "flagPack.png")).GetPixels(0, 0, 36, 24));
        // Revert drops the unsaved Gamma, so the count falls back to the two that were saved.
        run.Do("click " + D + "addFlagBtn", "type ModalInputPanel._inputField Gamma", "wait 1", "click " + D + "revertChangesBtn", "wait 1",
            "show " + D + "flagCountText");
        Assert.Contains("flagCountText: " + LocalizationSystem.Localize("fl_flag_count") + ": 2", run.Output);
        // The search leaves Alpha's toggle alone; it is picked and removed, and the pack saved.
        run.Do("type " + D + "search alp", "click " + D + "flagTogglePrefab(Clone)", "click " + D + "removeFlagBtn",
            "click ModalWindowPanel.confirmButton", "wait 1", "click " + D + "saveGroupBtn", "wait 1");
        // After Alpha is removed and the pack saved, only Beta is left in the names file.
        Assert.Equal(new[] { "Beta" }, File.ReadAllLines(Path.Combine(pack, "flagPackNames.txt")));
        run.Do("click " + P + "clearFlagButton", "type " + D + "search b", "click " + D + "flagTogglePrefab(Clone)", "click " + D + "applyFlagButton");
        // With one flag left, the pack image is exactly Beta, and applying it fills the whole
        // canvas.
        Assert.Equal(Png(Path.Combine(pack, "flagPack.png")).GetPixels(), Canvas.GetPixels());
        run.Do("click " + D + "deleteGroupBtn", "click ModalWindowPanel.confirmButton", "wait 1");
        // Deleting, once confirmed, removes the pack's folder.
        Assert.False(Directory.Exists(pack));
        // In a new pack, Remove with no flag of it picked takes nothing away.
        run.Do("click " + D + "newGroupBtn", "type ModalInputPanel._inputField Other", "wait 1", "click " + D + "addFlagBtn",
            "type ModalInputPanel._inputField Gamma", "wait 1", "click " + D + "removeFlagBtn", "click ModalWindowPanel.confirmButton");
        // Read from the widget itself, without a show command.
        Assert.Equal(LocalizationSystem.Localize("fl_flag_count") + ": 1", GameRun.Text(D + "flagCountText"));
        Assert.Equal(0, Engine.errors);
    }

    /// <summary>
    /// Shares a saved pack to the workshop folder, then reopens the window in a second run on the
    /// same data folder.
    /// </summary>
    [Fact]
    public void ASharedPackGoesToTheWorkshopAndListsBesideTheSavedOnes()
    {
        string dataPath;
        using (var run = FlagWindow(out _))
        {
            // Kept so that the second run opens the same folder.
            dataPath = run.dataPath;
            run.Do("click " + D + "toggleViewBtn", "click " + D + "newGroupBtn", "type ModalInputPanel._inputField Mine", "wait 1",
                "click " + D + "addFlagBtn", "type ModalInputPanel._inputField Alpha", "wait 1", "click " + D + "saveGroupBtn", "wait 1",
                "click " + D + "shareGroupBtn", "type ModalWorkshopShare._titleInput Shared/Pack", "click ModalWorkshopShare._confirmButton", "wait 2");
            // The share lands in workshop item 1 with the same names, and its image is a byte copy
            // of the saved pack's PNG, named after the title without its slash.
            Assert.Equal(new[] { "Alpha" }, File.ReadAllLines(run.File("steam", "workshop", "1", "flagPackNames.txt")));
            Assert.Equal(File.ReadAllBytes(run.File("Flag Packs", "Mine", "flagPack.png")), File.ReadAllBytes(run.File("steam", "workshop", "1", "SharedPack.png")));
            Assert.Equal(0, Engine.errors);
        }
        using var again = FlagWindow(out _, dataPath: dataPath);
        // Two Do calls: the second one's arguments, with their Named lookups, are built only after
        // the first has shown the pack list, so the toggles exist to be found.
        again.Do("click " + D + "toggleViewBtn").Do("click " + Named(D + "groupTogglePrefab(Clone)", "Mine"), "show " + D + "unsavedChangesText",
            "click " + Named(D + "groupTogglePrefab(Clone)", "SharedPack"), "show " + D + "unsavedChangesText");
        Assert.Contains("unsavedChangesText: " + LocalizationSystem.Localize("fl_all_changes_saved"), again.Output);
        // The local pack reads as saved, and the shared one as a workshop item.
        Assert.Contains("unsavedChangesText: " + LocalizationSystem.Localize("fl_workshop_item"), again.Output);
        Assert.Equal(0, Engine.errors);
    }

    /// <summary>
    /// Lets a random world run and checks the flags its nations carry.
    /// </summary>
    [Fact]
    public void EveryNewNationGetsARandomFlag()
    {
        using var run = new GameRun().RandomWorld(10, 5).Do("wait 30");
        // Takes all nations but the first in allNations.
        var flags = Events.allNations.Skip(1).Select(n => n.flag).ToList();
        Assert.All(flags, f => Assert.True(f != null && f.width == 36 && f.height == 24 && f.GetPixels().All(c => c.a == 1)));
        // Different corner colours show that the flags are not one shared image.
        Assert.True(flags.Select(f => f.GetPixel(0, 0)).Distinct().Count() > 1);
        Assert.Equal(0, Engine.errors);
    }
}
