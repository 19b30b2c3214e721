/*
 * These tests drive the scenario editor end to end through GameRun command strings and then
 * inspect the world kept in Events, Map and Session. The commands click named UI objects, tap and
 * drag at tile coordinates, type, choose and wait. Most tests begin with Create, which goes from
 * the main menu into a new scenario on the default map. Every test ends by requiring Engine.errors
 * to be zero. World flattens the whole live state into one string, so a save and reload can be
 * compared with a single equality.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SetupTests
{
    /// <summary>From the menu: plays the default map and chooses "create scenario".</summary>
    static GameRun Create() => new GameRun().Do("click MainMenu.newGameTgl", "wait 1", "click ListingPage_NewGame.mapRowPrefab(Clone).selfToggle",
        "click ListingPage_NewGame.showcase.playButton", "wait 2", "click ModalWindowPanel.confirmButton", "wait 1");

    /// <summary>
    /// Tiles are read by the same x, y coordinates that the tap and drag commands take, as the
    /// checks after each edit show.
    /// </summary>
    static LandTile At(int x, int y) => Map.grid.GetValue(x, y);

    /// <summary>
    /// allNations is indexed by id. A random world of 30 nations holds 31 entries, and Skip(1)
    /// passes over entry 0, so spawned nations start at id 1.
    /// </summary>
    static Nation N(int id) => Events.allNations[id];

    [Fact]
    public void RandomWorldStartsWithNamedNationsTheirCapitalsAndTheCities()
    {
        // 30 nations plus 10 further cities give 40 cities, because every capital is itself a
        // city. The nation list has 31 entries: the 30 nations plus slot 0.
        using var run = new GameRun().RandomWorld(30, 10);
        Assert.True(Session.Instance.activeStateOn);
        Assert.Equal(31, Events.allNations.Count);
        Assert.All(Events.allNations.Skip(1), n => Assert.True(n.name.Length > 0 && n.capital.city.owner == n));
        Assert.Equal(40, Events.allCities.Count);
        // Capital cities are left out, so only the extra cities must carry names.
        Assert.All(Events.allCities.Where(c => !c.tile.isTheCapital()), c => Assert.True(c.name.Length > 0));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void ScenarioIsBuiltByClickingTheMap()
    {
        // The three spawn taps create nations 1, 2 and 3 in tap order. Each one founds its capital
        // city, and the last nation spawned stays selected.
        using var run = Create().Do("click SetupUI._spawnToggle", "tap 30 40", "tap 90 40", "tap 20 20");
        Assert.Equal(new[] { 1, 2, 3 }, Events.activeNations.Select(n => n.id));
        Assert.All(Events.activeNations, n => Assert.Equal(n, n.capital.city.owner));
        Assert.Same(N(3), Session.Instance.selectedNation);
        // The territory drag along row 25 paints tiles for the selected nation, 3. The test
        // expects tile (25, 25) to end up owned by nation 3.
        run.Do("click SetupUI._territoryToggle", "drag 20 25 30 25");
        Assert.Same(N(3), At(25, 25).owner);
        // The bucket tool is turned on, used once and turned off again. Tile (102, 8) is not
        // tapped directly, so its new owner shows the fill spreading out from (105, 6).
        run.Do("click SetupUI.bucketTool", "tap 105 6", "wait 1", "click SetupUI.bucketTool");
        Assert.Same(N(3), At(102, 8).owner);
        // The city at (40, 50) lies on land nobody owns and gets no rightful owner. The city at
        // (25, 25) sits on nation 3's painted land and gets nation 3 as its rightful owner.
        run.Do("click SetupUI._spawnCitiesToggle", "tap 40 50", "tap 25 25");
        Assert.Null(At(40, 50).city.rightfulOwner);
        Assert.Same(N(3), At(25, 25).city.rightfulOwner);
        // The land area is captured before painting so the test can show that turning tiles to
        // water shrinks it.
        var land = Map.Instance.landArea;
        run.Do("click SetupUI._terrainToggle", "tap 5 5 right", "drag 40 60 45 60");
        Assert.Equal(Terrain.Water, At(42, 60).type);
        Assert.True(Map.Instance.landArea < land);
        // After this, startMonth holds the dropdown index exactly as chosen (4) and startYear
        // holds the typed year.
        run.Do("choose SetupUI.startMonthDropdown 4", "type SetupUI._yearInput 1444");
        Assert.Equal((1444, 4), (Events.Instance.startYear, Events.Instance.startMonth));
        Assert.Equal(("3", "1", "1"), (GameRun.Text("SetupUI._nationsCount"), GameRun.Text("SetupUI._citiesCount"), GameRun.Text("SetupUI._coresCount")));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void NationsCitiesAndDiplomacyAreEditedInTheSetupViews()
    {
        // Five nations are spawned: ids 1 to 5 at (30,40), (33,40), (30,43), (36,40) and (90,40).
        // Nation 5 stays selected when spawning is toggled off, so every SetupNationView edit in
        // this chain applies to it.
        using var run = Create().Do("click SetupUI._spawnToggle", "tap 30 40", "tap 33 40", "tap 30 43", "tap 36 40", "tap 90 40", "click SetupUI._spawnToggle",
            "click SetupNationView.renameButton", "type ModalInputPanel._inputField Avalon", "click SetupNationView.recolorToggle",
            "type SetupNationView.colorPicker.hexInput #FF0000", "type SetupNationView.goldInput 500", "type SetupNationView.bonusInput 250",
            "click SetupNationView.cePlus", "click SetupNationView.cePlus", "click SetupNationView.ceMinus", "click SetupNationView.ceLock");
        // The colour typed as #FF0000 must equal Color.red. Two increments and one decrement leave
        // combat efficiency at 3, and the lock stays on.
        Assert.Equal(("Avalon", Color.red, 500, 100), (N(5).name, N(5).color, N(5).storedBns, N(5).customBns));
        Assert.Equal((3, true), (N(5).combatEfficiency, N(5).ceLock));
        // A deleted nation still resolves through N(5), because it stays in allNations and is only
        // flagged as destroyed.
        run.Do("click SetupNationView.deleteButton");
        Assert.True(N(5).destroyed);
        // Tapping (30, 40) selects nation 1. The alliance toggle followed by a tap on nation 3's
        // capital creates one alliance holding ids 1 and 3, which is then renamed and given a
        // unity of 55.
        run.Do("tap 30 40", "click SetupNationView.createJoinAllianceToggle", "tap 30 43", "click SetupNationView.allianceInfo.renameAllianceBtn",
            "type ModalInputPanel._inputField North Pact", "click SetupNationView.allianceInfo.unityEditButton", "type SetupNationView.allianceInfo.unityInput 55");
        Alliance pact = Events.alliances.Single();
        // The ids are sorted before joining because the test does not depend on the order in which
        // members are stored.
        Assert.Equal(("North Pact", 55f, "1 3"), (pact.name, pact.Unity, string.Join(" ", pact.ids.OrderBy(i => i))));
        // Nation 2 is selected. A brush of size 1 gives it tile (31, 40), next to nation 1, which
        // sets up a border. Nation 4 is then claimed as its puppet, and a war is started against
        // nation 1.
        run.Do("tap 33 40", "slide SetupUI._territoryBrushSize 1", "click SetupUI._territoryToggle", "tap 31 40", "click SetupUI._territoryToggle",
            "click SetupNationView.claimPuppetToggle", "tap 36 40", "click SetupNationView.createWarToggle", "tap 30 40");
        Assert.Equal(2, N(4).liegeId);
        War war = Events.activeWars.Single();
        Assert.Equal(("2", "1"), (string.Join(" ", war.attackers), string.Join(" ", war.defenders)));
        // Nation 3 is added to the defenders twice. The defenders still read "1 3", so a second
        // add of the same nation is expected to leave the list unchanged.
        run.Do("click SetupNationView.warsPrefab(Clone).addAlly2", "tap 30 43", "click SetupNationView.warsPrefab(Clone).addAlly2", "tap 30 43");
        Assert.Equal("1 3", string.Join(" ", war.defenders));
        // Annexing nation 4 destroys it, and its capital tile passes to the annexing nation, 2.
        run.Do("click SetupNationView.annexToggle", "tap 36 40");
        Assert.True(N(4).destroyed);
        Assert.Same(N(2), At(36, 40).owner);
        run.Do("click SetupNationView.warsPrefab(Clone).deleteButton");
        Assert.DoesNotContain(2, war.attackers);
        run.Do("click SetupUI._spawnCitiesToggle", "tap 32 40", "tap 34 40", "click SetupUI._spawnCitiesToggle");
        // The city names are read before each command string is built, because the command finds
        // the CityLogic object by the city's current name. The first city is renamed and made
        // nation 2's capital. The second city gets a new preset revolt nation, "Rebels", as
        // rightful owner and is then revived, which hands the city to that nation.
        run.Do("click CityLogic " + At(32, 40).city.name, "click SetupCityView.renameCity", "type ModalInputPanel._inputField Harbor", "click SetupCityView.turnIntoCapital",
            "click CityLogic " + At(34, 40).city.name, "click SetupCityView.selectRightfulOwnerButton", "click ModalNationSelect.newPresetRevoltButton",
            "type ModalInputPanel._inputField Rebels", "wait 1", "click SetupCityView.reviveButton");
        Assert.Equal(("Harbor", At(32, 40)), (At(32, 40).city.name, N(2).capital));
        Nation rebels = Events.allNations.Last();
        Assert.Equal(("Rebels", false, rebels), (rebels.name, rebels.destroyed, At(34, 40).owner));
        Assert.Contains(rebels, Events.activeNations);
        // A nation created from a preset starts without a flag. The fill-empty-flags action,
        // confirmed in the modal, is what gives it one.
        Assert.Null(rebels.flag);
        run.Do("click SetupUI._fillEmptyFlags", "click ModalWindowPanel.confirmButton", "wait 1", "click SetupUI._coreAllButton", "click ModalWindowPanel.confirmButton");
        Assert.NotNull(rebels.flag);
        // After the core-all action, every city that has an owner counts as a core.
        Assert.All(Events.allCities.Where(c => c.owner != null), c => Assert.True(c.isCore()));
        run.Do("wait 1", "click SetupUI._cityAllButton", "click ModalWindowPanel.confirmButton");
        // After the city-all action, a city counts as a core exactly when its tile is a capital.
        Assert.All(Events.allCities, c => Assert.Equal(c.tile.isTheCapital(), c.isCore()));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void ScenarioIsSavedByNameOverwrittenOnlyWhenConfirmedAndAutosaved()
    {
        // Pressing autosave before the scenario has ever been saved shows the localized autosave
        // warning in an alert.
        using var run = Create().Do("click SetupUI._spawnToggle", "tap 30 40", "tap 90 40", "click SetupUI.autosaveButton", "list ModalAlertPanel");
        Assert.Contains(LocalizationSystem.Localize("autosave_warning"), run.Output);
        // The path of the .aoc file is built up front. Saving under "My World" writes it, together
        // with flags.png and flagNames.txt, into a folder of the same name.
        string aoc = run.File("Custom Scenarios", "My World", "My World.aoc");
        run.Do("click SetupUI._saveScenarioButton", "type ModalInputPanel._inputField My World");
        // The saved file holds 2 nations, one for each nation spawned.
        Assert.Equal(2, JsonUtility.FromJson<GameData>(File.ReadAllText(aoc)).nations.Count);
        Assert.True(File.Exists(run.File("Custom Scenarios", "My World", "flags.png")));
        Assert.Contains(Events.allNations[2].name, File.ReadAllText(run.File("Custom Scenarios", "My World", "flagNames.txt")));
        run.Do("tap 20 20", "click SetupUI._saveScenarioButton", "type ModalInputPanel._inputField My World");
        // Saving again under a name already in use asks for confirmation. The file keeps its 2
        // nations until the overwrite is confirmed, and then it holds 3.
        Assert.Equal("Replace scenario?", GameRun.Text("ModalWindowPanel.headerText"));
        Assert.Equal(2, JsonUtility.FromJson<GameData>(File.ReadAllText(aoc)).nations.Count);
        run.Do("click ModalWindowPanel.confirmButton", "wait 1");
        Assert.Equal(3, JsonUtility.FromJson<GameData>(File.ReadAllText(aoc)).nations.Count);
        // A name made only of a space is refused: the input panel stays open, and the decline
        // button then closes it.
        run.Do("click SetupUI._saveScenarioButton", "type ModalInputPanel._inputField  ", "wait 1");
        Assert.True(ModalInputPanel.Instance.isActive);
        // Autosave is turned on and a fourth nation is added. After 100 waits the file still holds
        // 3 nations; after 21 more it holds 4. So the autosave interval falls between those two
        // totals.
        run.Do("click ModalInputPanel._declineButton", "click SetupUI.autosaveButton", "tap 100 60", "wait 100");
        Assert.Equal(3, JsonUtility.FromJson<GameData>(File.ReadAllText(aoc)).nations.Count);
        run.Do("wait 21");
        Assert.Equal(4, JsonUtility.FromJson<GameData>(File.ReadAllText(aoc)).nations.Count);
        // A declined overwrite leaves autosave on the name last saved under.
        run.Do("click SetupUI._saveScenarioButton", "type ModalInputPanel._inputField Other", "click SetupUI._saveScenarioButton",
            "type ModalInputPanel._inputField My World", "click ModalWindowPanel.declineButton", "tap 75 30", "wait 121");
        Assert.Equal(4, JsonUtility.FromJson<GameData>(File.ReadAllText(aoc)).nations.Count);
        Assert.Equal(5, JsonUtility.FromJson<GameData>(File.ReadAllText(run.File("Custom Scenarios", "Other", "Other.aoc"))).nations.Count);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TerrainIsSavedAsAMapUnlessTooLittleLandIsLeft()
    {
        // The default map saves as a 120 by 80 PNG in Custom Maps.
        using var run = Create().Do("click SetupUI._saveMapButton", "type ModalInputPanel._inputField Map One");
        var png = new Texture2D(2, 2);
        png.LoadImage(File.ReadAllBytes(run.File("Custom Maps", "Map One.png")));
        Assert.Equal((120, 80), (png.width, png.height));
        // A size-50 water brush dragged across rows 25 and 55 cuts the land area below 2500. The
        // map save button then becomes non-interactable, which GameRun reports in its output.
        run.Do("click SetupUI._terrainToggle", "tap 5 5 right", "slide SetupUI._terrainBrushSize 50", "drag 25 25 95 25", "drag 25 55 95 55",
            "click SetupUI._saveMapButton");
        Assert.True(Map.Instance.landArea < 2500);
        Assert.Contains("_saveMapButton is not interactable", run.Output);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void SavedScenarioIsEditedAndPlayedFromTheMenuAndTheHomeButtonLeavesTheSetup()
    {
        // A two-nation scenario named "Pair" is saved with month 2 and year 1200. The test then
        // quits to the menu, which is scene index 0.
        using var run = Create().Do("click SetupUI._spawnToggle", "tap 30 40", "tap 90 40", "click SetupUI._spawnToggle", "choose SetupUI.startMonthDropdown 2",
            "type SetupUI._yearInput 1200", "click SetupUI._saveScenarioButton", "type ModalInputPanel._inputField Pair",
            "click SetupUI.homeButton", "click PauseManager.quit", "click ModalWindowPanel.confirmButton", "wait 2");
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        // The names are read after quitting, while Events still holds the world that was just
        // left, and are compared with the world loaded back from the listing.
        string[] names = Events.allNations.Select(n => n.name).ToArray();
        run.Do("click MainMenu.scenariosTgl", "wait 1", "click ListingPage_Scenarios.mapRowPrefab(Clone).selfToggle",
            "click ListingPage_Scenarios.showcase.editButton", "wait 2");
        // Opening the scenario through the edit button loads it into the editor, with
        // activeStateOn false.
        Assert.False(Session.Instance.activeStateOn);
        Assert.Equal(names, Events.allNations.Select(n => n.name));
        run.Do("show SetupUI._yearInput", "show SetupUI.startMonthDropdown");
        // The month dropdown shows index 2 together with its label, so the saved month was
        // restored as chosen.
        Assert.Contains("SetupUI._yearInput: 1200\nSetupUI.startMonthDropdown: 2 March", run.Output);
        // Playing from the editor starts the game paused and shows the press-space prompt.
        // Pressing space unpauses it.
        run.Do("click SetupUI._playScenarioButton", "click ModalWindowPanel.confirmButton", "wait 1", "list ModalAlertPanel._description");
        Assert.True(Session.Instance.activeStateOn && Session.Instance.gamePaused);
        Assert.Contains("Press <sprite name=space> to start", run.Output);
        run.Do("key space", "wait 1");
        Assert.False(Session.Instance.gamePaused);
        // Playing "Pair" straight from the menu gives the same names and date as editing it did,
        // and also starts paused.
        run.Do("key escape", "click PauseManager.quit", "click ModalWindowPanel.confirmButton", "wait 2", "click MainMenu.scenariosTgl", "wait 1",
            "click ListingPage_Scenarios.mapRowPrefab(Clone).selfToggle", "click ListingPage_Scenarios.showcase.playButton", "wait 2");
        Assert.True(Session.Instance.activeStateOn && Session.Instance.gamePaused);
        Assert.Equal(names, Events.allNations.Select(n => n.name));
        Assert.Equal((1200, 2), (Events.Instance.startYear, Events.Instance.startMonth));
        Assert.Equal(0, Engine.errors);
    }

    /// <summary>The live world: date, every tile, nations, cities, alliances and wars.</summary>
    static string World()
    {
        // The first line is the start date. Then every tile is written in row-major order as
        // terrain number, owner id and "o" when occupied, each followed by a comma. Next come one
        // line per nation, the active ids, cities sorted by x and then y so that creation order
        // does not matter, alliances and wars.
        var world = new System.Text.StringBuilder($"{Events.Instance.startYear}/{Events.Instance.startMonth}\n");
        for (int y = 0; y < Map.grid.height; y++)
            for (int x = 0; x < Map.grid.width; x++)
                world.Append($"{(int)At(x, y).type}{At(x, y).owner?.id}{(At(x, y).occupied ? "o" : "")},");
        foreach (Nation n in Events.allNations)
            world.Append($"\n{n.id} {n.name} {n.destroyed} {(Color32)n.color} {n.capital?.x},{n.capital?.y} {n.liegeId} [{string.Join(" ", n.puppetIds)}] {n.storedBns} {n.customBns} {n.flag != null}");
        world.Append("\nactive " + string.Join(" ", Events.activeNations.Select(n => n.id)));
        foreach (City c in Events.allCities.OrderBy(c => c.tile.x).ThenBy(c => c.tile.y))
            world.Append($"\n{c.name} {c.tile.x},{c.tile.y} {c.owner?.id} {c.rightfulOwner?.id} {c.revoltProgress}");
        foreach (Alliance a in Events.alliances) world.Append($"\n{a.name} [{string.Join(" ", a.ids)}] {a.Unity} {a.unified}");
        foreach (War w in Events.activeWars) world.Append($"\nwar [{string.Join(" ", w.attackers)}] [{string.Join(" ", w.defenders)}]");
        return world.ToString();
    }

    [Fact]
    public void ScenarioSavedAndLoadedBackIsTheSameWorld()
    {
        // The chain sets every field that World writes. It creates five nations, an alliance of 2
        // and 5 named "Twin Pact", nation 4 as a puppet and a war on nation 1. It marks tile (30,
        // 41) as occupied by painting enemy land during the war, sets custom gold, adds two
        // cities, paints water at (42, 60) and sets the date.
        using var run = Create().Do("click SetupUI._spawnToggle", "tap 30 40", "tap 33 40", "tap 30 43", "tap 36 40", "tap 90 40", "click SetupUI._spawnToggle",
            "tap 33 40", "slide SetupUI._territoryBrushSize 1", "click SetupUI._territoryToggle", "tap 31 40", "click SetupUI._territoryToggle",
            "click SetupNationView.createJoinAllianceToggle", "tap 90 40", "click SetupNationView.allianceInfo.renameAllianceBtn", "type ModalInputPanel._inputField Twin Pact",
            "click SetupNationView.claimPuppetToggle", "tap 36 40", "click SetupNationView.createWarToggle", "tap 30 40", "click SetupUI._territoryToggle", "tap 30 41",
            "type SetupNationView.goldInput 321", "click SetupUI._spawnCitiesToggle", "tap 40 50", "tap 32 40", "click SetupUI._terrainToggle", "tap 5 5 right",
            "tap 42 60", "click SetupUI._terrainToggle", "choose SetupUI.startMonthDropdown 7", "type SetupUI._yearInput 800");
        // The city at (40, 50) gets the preset nation "Old Kingdom" as rightful owner. The
        // scenario is then saved as "Round Trip".
        run.Do("click CityLogic " + At(40, 50).city.name, "click SetupCityView.selectRightfulOwnerButton", "click ModalNationSelect.newPresetRevoltButton",
            "type ModalInputPanel._inputField Old Kingdom", "wait 1", "click SetupUI._saveScenarioButton", "type ModalInputPanel._inputField Round Trip");
        Assert.True(At(30, 41).occupied);
        // The snapshot is taken after saving. Reopening "Round Trip" through the edit button must
        // rebuild the exact same string.
        string saved = World();
        run.Do("click SetupUI.homeButton", "click PauseManager.quit", "click ModalWindowPanel.confirmButton", "wait 2", "click MainMenu.scenariosTgl", "wait 1",
            "click ListingPage_Scenarios.mapRowPrefab(Clone).selfToggle", "click ListingPage_Scenarios.showcase.editButton", "wait 2");
        Assert.Equal(saved, World());
        Assert.Equal(0, Engine.errors);
    }
}
