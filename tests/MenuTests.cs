/*
 * Checks the main menu's pages against data folders built for them: tab switching, settings and
 * language kept across restarts, list contents and order, the showcase, deleting, custom names,
 * version filtering and search. The saves are copies of one world, which is played and saved once
 * per process in played; Save rewrites their version and write time. Rows reads a page's rows by
 * name prefix, while Get and GameRun.Text read widgets. A restart is a second GameRun on the same
 * data folder.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    // A world played once from the menu and saved as "Alpha".
    static readonly Lazy<string> played = new Lazy<string>(() =>
    {
        using var run = new GameRun();
        // Saves under Alpha without the dialog, through the call command.
        run.RandomWorld(4, 3).Do("call PersistentDataManager.SetFilename Alpha", "call PersistentDataManager.SaveGame False");
        return run.dataPath;
    });

    /// <summary>A data folder with the saves Alpha (older) and Beta, the custom scenario Alpha, the
    /// custom map Island and a PNG too small to be a map.</summary>
    static string DataFolder()
    {
        // Beta is newer than Alpha, so it leads the save list; tiny.png lets the tests check that
        // a 10 by 10 image is not listed as a map.
        string dir = GameRun.NewDataFolder();
        Save(dir, "Alpha", "4.0.0", DateTime.Now.AddDays(-1));
        Save(dir, "Beta", "4.0.0", DateTime.Now);
        Save(dir, "Alpha", "4.0.0", DateTime.Now, "Custom Scenarios", "Alpha.aoc");
        Directory.CreateDirectory(Path.Combine(dir, "Custom Maps"));
        // Island is a copy of the built-in Continents image.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "DefaultMaps", "Continents.png"), Path.Combine(dir, "Custom Maps", "Island.png"));
        File.WriteAllBytes(Path.Combine(dir, "Custom Maps", "tiny.png"), new Texture2D(10, 10).EncodeToPNG());
        return dir;
    }

    /// <summary>
    /// Writes a copy of the played save to folder/name/file with the version field swapped and the
    /// write time set; that time orders the save list.
    /// </summary>
    static void Save(string dir, string name, string version, DateTime time, string folder = "Saves", string file = "Save.aoc")
    {
        string path = Path.Combine(dir, folder, name, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string data = File.ReadAllText(Path.Combine(played.Value, "Saves", "Alpha", "Save.aoc"));
        // Only a version field equal to Player.Version is rewritten; all other text is copied as
        // it is.
        File.WriteAllText(path, data.Replace("\"version\":\"" + Player.Version + "\"", "\"version\":\"" + version + "\""));
        File.SetLastWriteTime(path, time);
    }

    /// <summary>The names of a page's rows, top to bottom.</summary>
    static string[] Rows(string page) => Object.FindObjectsByType<MenuListRow>(FindObjectsSortMode.None)
        .Where(r => r.name.StartsWith(page + ".")).Select(r => r.collection.filename).ToArray();

    static T Get<T>(string name) where T : Component => Player.Find(name).GetComponent<T>();

    /// <summary>
    /// Confirms whichever modal panel is open.
    /// </summary>
    const string Confirm = "click ModalWindowPanel.confirmButton";

    [Fact]
    public void EachTabShowsItsPageAndQuitSavesTheSettings()
    {
        using var run = new GameRun(0, DataFolder());
        // Each tab toggle is paired with the page it should bring into view.
        var views = new[] { ("newGame", "ListingPage_NewGame"), ("loadGame", "ListingPage_LoadGame"), ("scenarios", "ListingPage_Scenarios"),
            ("settings", "SettingsMenu"), ("credits", "MainMenu.creditsView") };
        run.Do("wait 1");
        // The first tab comes again at the end, so going back to it is checked too.
        foreach (var (tab, view) in views.Append(views[0]))
        {
            run.Do("click MainMenu." + tab + "Tgl", "wait 1");
            // Exactly one page sits at anchored position zero: the one for the tab just clicked.
            Assert.Equal(new[] { view }, views.Select(v => v.Item2).Where(v => ((RectTransform)Player.Find(v).transform).anchoredPosition == Vector2.zero));
        }
        run.Do("click MainMenu.quitBtn");
        Assert.Equal("Quit the game?", GameRun.Text("ModalWindowPanel.headerText"));
        run.Do(Confirm, "wait 2");
        // Confirming quit asks the engine to quit, and writes prefs.json with the settings.
        Assert.True(Engine.quitRequested);
        Assert.Contains("\"randomNameCultures\"", File.ReadAllText(run.File("prefs.json")));
        Assert.Equal(0, Engine.errors);
    }

    /// <summary>
    /// German chosen in one run becomes the default language of the next run on the same folder.
    /// </summary>
    [Fact]
    public void GermanIsKeptAcrossARestart()
    {
        string dir;
        using (var run = new GameRun())
        {
            dir = run.dataPath;
            Assert.Equal("Saved games", GameRun.Text("ListingPage_LoadGame.headerText"));
            run.Do("click MainMenu.languageButton", "click MainMenu.germanButton");
            Assert.Equal("Spielstände", GameRun.Text("ListingPage_LoadGame.headerText"));
        }
        using (var run = new GameRun(0, dir))
        {
            Assert.Equal(LocalizationSystem.Language.German, LocalizationSystem.GetDefaultLanguage());
            Assert.Equal("Spielstände", GameRun.Text("ListingPage_LoadGame.headerText"));
            // Switches back to English at the end.
            run.Do("click MainMenu.languageButton", "click MainMenu.englishButton");
            Assert.Equal("Saved games", GameRun.Text("ListingPage_LoadGame.headerText"));
            Assert.Equal(0, Engine.errors);
        }
    }

    [Fact]
    public void ListsFillAndTheShowcaseShowsTheSelectedRow()
    {
        string dir = DataFolder();
        using (var run = new GameRun(0, dir))
        {
            run.Do("wait 1", "click MainMenu.newGameTgl");
            Assert.Equal(new[] { "Continents", "Island" }, Rows("ListingPage_NewGame"));
            run.Do("click ListingPage_NewGame.infoBubble");
            // The info bubble copies the data folder's path to the clipboard.
            Assert.Equal(run.dataPath, GUIUtility.systemCopyBuffer);
            run.Do("click MainMenu.loadGameTgl");
            // Newest save first: Beta was written now and Alpha a day ago; the showcase shows the
            // top row.
            Assert.Equal(new[] { "Beta", "Alpha" }, Rows("ListingPage_LoadGame"));
            Assert.Equal("Beta", GameRun.Text("ListingPage_LoadGame.showcase.showcaseName"));
            Assert.Equal("120 x 80", GameRun.Text("ListingPage_LoadGame.showcase.showcaseMapSize"));
            Assert.Equal("4", GameRun.Text("ListingPage_LoadGame.showcase.showcaseMapNations"));
            Assert.Equal("3", GameRun.Text("ListingPage_LoadGame.showcase.showcaseMapCities"));
            Assert.NotEqual("", GameRun.Text("ListingPage_LoadGame.showcase.showcaseMapTime"));
            Texture2D preview = Get<Image>("ListingPage_LoadGame.showcase.previewImage").sprite.texture;
            // The preview keeps the map's 120 by 80 shape: width times 80 equals height times 120.
            Assert.Equal(preview.width * 80, preview.height * 120);
            run.Do("click MainMenu.scenariosTgl");
            // The built-in scenario comes before the custom ones.
            Assert.Equal(new[] { "Four Realms", "Alpha" }, Rows("ListingPage_Scenarios"));
            // The showcase name carries the scenario's group before its name.
            Assert.Equal("Examples Four Realms", GameRun.Text("ListingPage_Scenarios.showcase.showcaseName"));
            // Loaded again, the lists hold what the folders hold now.
            Save(dir, "Gamma", "4.0.0", DateTime.Now.AddMinutes(1));
            Save(dir, "Delta", "4.0.0", DateTime.Now, "Custom Scenarios", "Delta.aoc");
            // The three loads reread the folders.
            run.Do("call MenuDataManager.LoadAllMaps", "call MenuDataManager.LoadAllSaves", "call MenuDataManager.LoadAllScenarios", "wait 1");
            Assert.Equal(new[] { "Gamma", "Beta", "Alpha" }, Rows("ListingPage_LoadGame"));
            // Custom scenarios follow the built-in one in name order.
            Assert.Equal(new[] { "Four Realms", "Alpha", "Delta" }, Rows("ListingPage_Scenarios"));
            // The diplomacy wars preset is turned off before quitting; the restart below shows it
            // kept off while alliances stay on.
            run.Do("click ListingPage_Scenarios.showcase.presetDiplomacyWars", "click MainMenu.quitBtn", Confirm);
            Assert.False(Settings.presetDiplomacyWars);
            Assert.Equal(0, Engine.errors);
        }
        using var restart = new GameRun(0, dir);
        restart.Do("wait 1", "click MainMenu.scenariosTgl");
        Assert.False(Get<Toggle>("ListingPage_Scenarios.showcase.presetDiplomacyWars").isOn);
        Assert.True(Get<Toggle>("ListingPage_Scenarios.showcase.presetDiplomacyAlliances").isOn);
    }

    [Fact]
    public void DeletingAsksThenRemovesTheFileAndTheRow()
    {
        using var run = new GameRun(0, DataFolder());
        // The second new-game row is Island.
        run.Do("wait 1", "click MainMenu.newGameTgl", "click ListingPage_NewGame.mapRowPrefab(Clone).selfToggle#2",
            "click ListingPage_NewGame.showcase.deleteButton");
        // Delete only asks first; the file is still there until the delete is confirmed.
        Assert.True(File.Exists(run.File("Custom Maps", "Island.png")));
        run.Do(Confirm, "wait 1");
        Assert.False(File.Exists(run.File("Custom Maps", "Island.png")));
        Assert.Equal(new[] { "Continents" }, Rows("ListingPage_NewGame"));
        // The load page's showcase shows the top save, Beta, so Beta is deleted first.
        run.Do("click MainMenu.loadGameTgl", "click ListingPage_LoadGame.showcase.deleteButton", Confirm, "wait 1");
        Assert.False(Directory.Exists(run.File("Saves", "Beta")));
        Assert.Equal(new[] { "Alpha" }, Rows("ListingPage_LoadGame"));
        run.Do("click ListingPage_LoadGame.showcase.deleteButton", Confirm, "wait 1");
        Assert.False(Directory.Exists(run.File("Saves", "Alpha")));
        // With no save left, the load tab is disabled and the menu falls back to the new-game tab.
        Assert.True(Get<Toggle>("MainMenu.newGameTgl").isOn);
        Assert.False(Get<Toggle>("MainMenu.loadGameTgl").interactable);
        run.Do("click MainMenu.scenariosTgl", "click ListingPage_Scenarios.mapRowPrefab(Clone).selfToggle",
            "click ListingPage_Scenarios.showcase.deleteButton", Confirm, "wait 1");
        Assert.False(Directory.Exists(run.File("Custom Scenarios", "Alpha")));
        Assert.Equal(new[] { "Four Realms" }, Rows("ListingPage_Scenarios"));
        // The scenarios page's create button leads to the new-game tab.
        run.Do("click ListingPage_Scenarios.createNewMapButton");
        Assert.True(Get<Toggle>("MainMenu.newGameTgl").isOn);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void SettingsAreKeptAcrossARestart()
    {
        string dir;
        using (var run = new GameRun())
        {
            dir = run.dataPath;
            // Changes most of the settings in one go; quitting then writes them.
            run.Do("click MainMenu.settingsTgl", "slide SettingsMenu.zoomSensitivity 2.5", "choose SettingsMenu.timescaleDropdown 0",
                "click SettingsMenu.richPresence", "click SettingsMenu.randomCityNames", "click SettingsMenu.rn0", "click SettingsMenu.rn1",
                "slide SettingsMenu.uiScale 2", "choose SettingsMenu.colorSchemeDropdown 0", "click SettingsMenu.pixelFont",
                "click SettingsMenu.flagOverlay", "slide SettingsMenu.gameVolume 20", "slide SettingsMenu.uiVolume 0", "slide SettingsMenu.musicVolume 35");
            // UI scale 2 shrinks the reference resolution by 2 x 0.1, to 0.8 of the constant.
            Assert.True(Constants.UI_REFERENCE_RESOLUTION * (1 - 2 * 0.1f) == Object.FindFirstObjectByType<CanvasScaler>().referenceResolution);
            run.Do("click MainMenu.quitBtn", Confirm);
        }
        using (var run = new GameRun(0, dir))
        {
            // The index-0 choices of the timescale and colour scheme dropdowns read back as Days
            // and Light.
            Assert.Equal((2.5f, TimeScale.Days, false, true, 2f, ColorScheme.Light, true, false), (Settings.scrollSensitivity, Settings.timeScale,
                Settings.richPresence, Settings.randomCityNames, Settings.uiScale, Settings.colorScheme, Settings.usePixelFont, Settings.flagOverlay));
            Assert.Equal(new[] { 0, 2, 3, 4, 5 }, Settings.randomNameCultures.Select(c => (int)c).OrderBy(c => c));
            // The volume sliders show the saved values again.
            Assert.Equal(new[] { 20f, 0f, 35f }, new[] { "game", "ui", "music" }.Select(s => Get<Slider>("SettingsMenu." + s + "Volume").value));
            Assert.True(Get<Toggle>("SettingsMenu.rn0").isOn);
            Assert.Equal(0, Engine.errors);
        }
    }

    /// <summary>
    /// Custom random names are checked in the modal, saved to a file and then used for new nations.
    /// </summary>
    [Fact]
    public void CustomNamesAreSavedAndNameTheNextNations()
    {
        using var run = new GameRun();
        run.Do("click MainMenu.settingsTgl", "click SettingsMenu.rnCustomEdit", "type ModalRandomNames.prefixes Nor",
            "type ModalRandomNames.fullNames Avalon, Camelot", "click ModalRandomNames.confirmButton");
        // With the prefix Nor set, the names are not saved: the alert shows and no file is
        // written.
        Assert.Equal("Names not saved.", GameRun.Text("ModalAlertPanel._titleText"));
        Assert.False(File.Exists(run.File("RandomNameSettings.json")));
        // Clearing the prefixes lets the names save; custom names are then switched on and rn1 to
        // rn5 clicked.
        run.Do("type ModalRandomNames.prefixes ", "click ModalRandomNames.confirmButton", "click SettingsMenu.rnCustom",
            "click SettingsMenu.rn1", "click SettingsMenu.rn2", "click SettingsMenu.rn3", "click SettingsMenu.rn4", "click SettingsMenu.rn5");
        Assert.Contains("Camelot", File.ReadAllText(run.File("RandomNameSettings.json")));
        run.RandomWorld(4, 0);
        // With four nations and no cities, each nation takes one of the full custom names.
        Assert.All(Events.activeNations, n => Assert.Contains(n.name, new[] { "Avalon", "Camelot" }));
        Assert.Equal(0, Engine.errors);
        // The file edited by hand, the custom names kept: first names with no last names stand alone.
        File.WriteAllText(run.File("RandomNameSettings.json"), "{\"firstNames\": [\"Nor\"], \"fullNames\": [\"Avalon\"]}");
        // A second run on the same folder reads the edited file.
        using var edited = new GameRun(0, run.dataPath);
        edited.RandomWorld(4, 0);
        Assert.All(Events.activeNations, n => Assert.Contains(n.name, new[] { "Nor", "Avalon" }));
        Assert.Equal(0, Engine.errors);
    }

    /// <summary>
    /// Versions 3.9.0 and 4.0.1 drop out of the saves and 3.0.0 out of the scenarios, while the
    /// 4.0.0 ones stay.
    /// </summary>
    [Fact]
    public void OnlySavesAndScenariosOfAWorkingVersionAreListedInNaturalOrder()
    {
        string dir = DataFolder();
        Save(dir, "Old", "3.9.0", DateTime.Now);
        Save(dir, "Next", "4.0.1", DateTime.Now);
        Save(dir, "Older", "3.0.0", DateTime.Now, "Custom Scenarios", "Older.aoc");
        Save(dir, "Map 10", "4.0.0", DateTime.Now, "Custom Scenarios", "Map 10.aoc");
        Save(dir, "map 9", "4.0.0", DateTime.Now, "Custom Scenarios", "map 9.aoc");
        using var run = new GameRun(0, dir);
        run.Do("wait 1");
        Assert.Equal(new[] { "Beta", "Alpha" }, Rows("ListingPage_LoadGame"));
        // Natural order ignores case and reads digits as numbers, so map 9 comes before Map 10.
        Assert.Equal(new[] { "Four Realms", "Alpha", "map 9", "Map 10" }, Rows("ListingPage_Scenarios"));
    }

    [Fact]
    public void SearchMatchesTheNameWithItsGroupIgnoringCaseAndShowsTheFirstMatch()
    {
        using var run = new GameRun(0, DataFolder());
        // EXAMPLES matches Four Realms through its group, ignoring case.
        run.Do("wait 1", "click MainMenu.scenariosTgl", "type ListingPage_Scenarios.searchField EXAMPLES");
        Assert.Equal(new[] { "Four Realms" }, Rows("ListingPage_Scenarios"));
        run.Do("type ListingPage_Scenarios.searchField alP");
        Assert.Equal(new[] { "Alpha" }, Rows("ListingPage_Scenarios"));
        // The showcase moves to the first match.
        Assert.Equal("Alpha", GameRun.Text("ListingPage_Scenarios.showcase.showcaseName"));
        // Each page has its own search field and showcase.
        run.Do("click MainMenu.loadGameTgl", "type ListingPage_LoadGame.searchField alp", "click MainMenu.newGameTgl", "type ListingPage_NewGame.searchField isl");
        Assert.Equal(("Alpha", "Island"), (GameRun.Text("ListingPage_LoadGame.showcase.showcaseName"), GameRun.Text("ListingPage_NewGame.showcase.showcaseName")));
        run.Do("type ListingPage_Scenarios.searchField ");
        // An empty search lists every row again.
        Assert.Equal(new[] { "Four Realms", "Alpha" }, Rows("ListingPage_Scenarios"));
        Assert.Equal(0, Engine.errors);
    }
}
