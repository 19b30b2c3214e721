/*
 * These tests run generated worlds through the live simulation and the in-game UI. They check AI
 * behaviour, time control, the camera, the nation and city panels, map modes, god mode, the
 * history log, statistics, saving and revolts. The helpers read two private fields by reflection,
 * the history log list and the map texture, and count scene objects by name. They also choose test
 * subjects from the current world, such as a pair of neighbouring nations with no ties between
 * them. Many tests start from Paused. Every test ends by requiring Engine.errors to be zero.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Kind = HistoryLogItem.HistoryLogType;

public class SimulationTests
{
    const string Confirm = "click ModalWindowPanel.confirmButton";
    /// <summary>
    /// Four clicks on faster, after which the speed text reads "5x" in
    /// SpacePausesAndSpeedSetsThePaceOfTime.
    /// </summary>
    static readonly string[] Fastest = Enumerable.Repeat("click SpeedAdjust.faster", 4).ToArray();
    /// <summary>
    /// This sequence leaves a running game for the main menu. It ends with a wait so the scene
    /// change can finish.
    /// </summary>
    static readonly string[] QuitToMenu = { "click BottomCanvas.menu", "click PauseManager.quit", Confirm, "wait 2" };

    /// <summary>
    /// Reads HistoryLogManager's private logItems field. If that field is renamed or retyped, every
    /// test that uses Log fails here.
    /// </summary>
    static List<HistoryLogItem> Log() => (List<HistoryLogItem>)typeof(HistoryLogManager)
        .GetField("logItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HistoryLogManager.Instance);

    static HashSet<Kind> Kinds(IEnumerable<HistoryLogItem> log) => log.Select(l => l.type).ToHashSet();
    /// <summary>
    /// Reads the pixels of Map's private mainTexture. Comparing two reads shows whether an action
    /// repainted the map.
    /// </summary>
    static Color[] Pixels() => ((Texture2D)typeof(Map).GetField("mainTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Map.Instance)).GetPixels();
    static string Tap(LandTile t) => $"tap {t.x} {t.y}";
    /// <summary>
    /// Counts scene Transforms whose name matches exactly, such as prefab clones named
    /// "...(Clone)". Unity's FindObjectsByType leaves inactive objects out, so rows hidden by a
    /// filter are not counted.
    /// </summary>
    static int Count(string name) => Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Count(t => t.name == name);
    /// <summary>
    /// Walks the grid in row-major order: x = i % width and y = i / width. With a width of 120, for
    /// example, i = 245 gives (5, 2).
    /// </summary>
    static IEnumerable<LandTile> Tiles() => Enumerable.Range(0, Map.grid.width * Map.grid.height).Select(i => Map.grid.GetValue(i % Map.grid.width, i / Map.grid.width));
    static JObject Json(GameRun run, params string[] path) => JObject.Parse(File.ReadAllText(run.File(path)));
    /// <summary>The selected nation's relations: enemies, allies, puppets, truces.</summary>
    static string[] Relations() => GameRun.Text("NationDiplomacy.relationsText").Split('\n');

    /// <summary>A random world that has filled its land, paused.</summary>
    static GameRun Paused() => new GameRun().RandomWorld(10, 10).Do("wait 8", "key space");

    /// <summary>The nation with the most cities that can revolt, and a neighbour that neither is allied, at war with or a puppet of
    /// (with peace: neither is at war at all).</summary>
    static (Nation, Nation) Neighbours(bool peace = false) => Events.activeNations.OrderByDescending(n => n.GetCityCount()).SelectMany(a => a.neighbours.Select(b => (a, b)))
        .First(p => !p.b.destroyed && p.b.neighbours.Contains(p.a) && !p.a.IsWarEnemyOf(p.b)
            && new[] { p.a, p.b }.All(n => !n.IsAllied() && !n.IsPuppet() && !n.IsLiege() && !(peace && n.IsAtWar())));

    /// <summary>
    /// Waits 0.1 after the commands so the texture can be redrawn, then reports whether any pixel
    /// changed.
    /// </summary>
    static bool Recolours(GameRun run, params string[] commands)
    {
        Color[] before = Pixels();
        run.Do(commands).Do("wait 0.1");
        return !before.SequenceEqual(Pixels());
    }

    [Fact]
    public void TheWorldRunsOnItsOwnAndTheHistoryLogRecordsIt()
    {
        // A world of 60 nations runs at 5x speed. The loop waits one step at a time, up to 400
        // steps, and stops early once every awaited event has been seen.
        using var run = new GameRun().RandomWorld(60, 20).Do(Fastest);
        var startArea = Events.activeNations.ToDictionary(n => n, n => n.area);
        var startOwners = Events.allCities.ToDictionary(c => c, c => c.owner);
        var kinds = new[] { Kind.DeclaredWar, Kind.ConqueredBy, Kind.FormedAlliance, Kind.JoinedAlliance, Kind.AllianceDisband, Kind.UnionFormed }.ToHashSet();
        // Maps each temporary bonus hit to the last nation seen holding it.
        var held = new Dictionary<BonusHit, Nation>();
        bool truce = false, battle = false, bonusGone = false;
        for (int i = 0; i < 400 && !(truce && battle && bonusGone && kinds.IsSubsetOf(Kinds(Log()))); i++)
        {
            run.Do("wait 1");
            truce |= Events.activeNations.Any(n => n.truces.Any(t => t.endDate > Events.Instance.inGameTime));
            battle |= Object.FindObjectsByType<BattleLogic>(FindObjectsSortMode.None).Length > 0;
            // The check runs before held is refreshed. It fires when a living nation no longer
            // holds a hit it held at an earlier step, which shows that temporary bonuses expire.
            bonusGone |= held.Any(p => !p.Value.destroyed && !p.Value.temporaryBonuses.Contains(p.Key));
            foreach (Nation n in Events.activeNations) n.temporaryBonuses.ForEach(h => held[h] = n);
        }
        Assert.Empty(kinds.Except(Kinds(Log())));
        Assert.True(truce && battle && bonusGone);
        // At least one nation gained area compared with the start.
        Assert.Contains(startArea, p => p.Key.area > p.Value);
        // Cities change hands, and the city, its tile and its owner still agree.
        Assert.Contains(startOwners, p => p.Key.owner != p.Value);
        Assert.All(Events.allCities, c => Assert.True(c.tile.city == c && c.tile.owner == c.owner && (c.owner == null || c.owner.cities.Contains(c))));
        // At least one recorded hit came from a random-based temporary bonus. Some nation must
        // also have income history and a spending-type static bonus.
        Assert.Contains(held.Keys, h => BonusManager.Instance.RandomBasedTemporaries.Contains(h.bonus));
        Assert.Contains(Events.activeNations, n => n.incomeHistory.Count > 0 && n.staticBonuses.Any(h => h.bonus is SpendatureBase));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void SpacePausesAndSpeedSetsThePaceOfTime()
    {
        using var run = new GameRun().RandomWorld(10, 5).Do("key space");
        float t = Events.Instance.inGameTime;
        run.Do("wait 2");
        // While paused, two waits leave inGameTime exactly unchanged.
        Assert.True(Session.Instance.gamePaused && Events.Instance.inGameTime == t);
        run.Do("key space", "wait 2");
        // At normal speed, two waits advance time by about 2.
        Assert.Equal(t + 2, Events.Instance.inGameTime, 0.1f);
        // The pause button pauses the game without resetting the speed, so the text still reads
        // "5x".
        run.Do(Fastest).Do("click BottomCanvas.pause");
        Assert.True(Session.Instance.gamePaused && GameRun.Text("SpeedAdjust.speedText") == "5x");
        t = Events.Instance.inGameTime;
        run.Do("click BottomCanvas.pause", "wait 2");
        // At 5x, two waits advance time by 2 × 5 = 10, within a tolerance of 0.5.
        Assert.Equal(t + 10, Events.Instance.inGameTime, 0.5f);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void CameraKeysMoveAndZoomAndClicksSelectANation()
    {
        using var run = Paused();
        Vector3 position = Camera.main.transform.position;
        float size = Camera.main.orthographicSize;
        // d and w move the camera toward larger x and y, and two presses of e shrink the
        // orthographic size.
        run.Do("key d", "key w", "key e", "key e", "wait 1");
        Assert.True(Camera.main.transform.position.x > position.x && Camera.main.transform.position.y > position.y && Camera.main.orthographicSize < size);
        var (a, b) = Neighbours();
        // Tapping a capital selects its nation. Pressing f then centres the camera within 0.5
        // units of that capital after 3 waits.
        run.Do(Tap(a.capital), "key f", "wait 3");
        Assert.True(Session.Instance.selectedNation == a && GameRun.Text("NationView.nationName") == a.name);
        Assert.True(((Vector2)(Map.grid.GetWorldPosition(a.capital) - Camera.main.transform.position)).magnitude < 0.5f);
        // Tapping a water tile clears the selection. A right tap on another nation's capital
        // selects that nation.
        run.Do(Tap(Tiles().First(t => !t.isLand)));
        Assert.Null(Session.Instance.selectedNation);
        run.Do(Tap(b.capital) + " right");
        Assert.Same(b, Session.Instance.selectedNation);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TheNationViewAndItsActionsChangeTheNationTheMapAndTheLog()
    {
        using var run = Paused();
        var (a, b) = Neighbours();
        int ce = a.combatEfficiency;
        // The gold edit overrides the goldPlus step, so gold ends at exactly 777. The test expects
        // luckMinus to change combatEfficiency, and ceLock to lock it.
        run.Do(Tap(a.capital), "click NationView.goldPlus", "click NationView.goldEdit", "type NationView.goldInput 777", "click NationView.luckMinus",
            "click NationView.ceLock", "click NationViewPanelButtons.economyToggle");
        Assert.True(a.StoredBns == 777 && a.combatEfficiency != ce && a.ceLock);
        // The economy view shows one block for each static and each temporary bonus hit.
        Assert.Equal(a.staticBonuses.Count + a.temporaryBonuses.Count, Count("NationEconomyView.bonusBlockPrefab(Clone)"));
        // Attacking b starts a war, repaints the map, and puts b's name at the end of the enemies
        // line.
        Assert.True(Recolours(run, "click NationViewPanelButtons.actionsToggle", "click NationActionsView.attackToggle", Tap(b.capital)) && a.IsWarEnemyOf(b) && Relations()[0].EndsWith(b.name));
        // Peace is made and then an alliance is formed. The unity input is left empty, and the two
        // nations must still be allied.
        run.Do("click NationActionsView.peaceToggle", Tap(b.capital), "click NationActionsView.allyToggle", Tap(b.capital),
            "click NationView.allianceInfo.unityEditButton", "type NationView.allianceInfo.unityInput ");
        Assert.True(!a.IsWarEnemyOf(b) && a.IsAlliedTo(b));
        run.Do("click NationActionsView.donateToggle", Tap(b.capital), "click NationActionsView.breakAllyButton");
        Assert.DoesNotContain(b.name, Relations()[1]);
        run.Do("click NationActionsView.puppetToggle", Tap(b.capital));
        // Taking b as a puppet costs gold, leaves a with no alliance, and lists b on the puppets
        // line.
        Assert.True(a.StoredBns < 777 && !a.IsAllied() && b.GetLiege() == a && Relations()[2].EndsWith(b.name));
        run.Do("click NationActionsView.releaseToggle", Tap(b.capital));
        Assert.DoesNotContain(b.name, Relations()[2]);
        // The second tap on b's capital selects b, so removeMasterBtn acts on the puppet and frees
        // it.
        run.Do("click NationActionsView.puppetToggle", Tap(b.capital), Tap(b.capital), "click NationView.removeMasterBtn");
        Assert.False(b.IsPuppet());
        int nations = Events.activeNations.Count;
        // The revolt button on a adds a new nation at the end of activeNations, with a as its
        // origin.
        run.Do(Tap(a.capital), "click NationActionsView.revoltButton");
        Nation revolt = Events.activeNations.Last();
        Assert.True(Events.activeNations.Count == nations + 1 && revolt.originId == a.id);
        run.Do(Tap(revolt.capital), "click NationView.originButton");
        // The origin button selects a again. Annexing b destroys it, records a as its killer, and
        // repaints the map.
        Assert.True(Session.Instance.selectedNation == a && Recolours(run, "click NationActionsView.annexToggle", Tap(b.capital)) && b.destroyed && b.killerId == a.id);
        // Picks an owned tile in the first 10 rows that is not a capital. Nuking it leaves the
        // tile without an owner.
        LandTile target = Tiles().First(t => t.owner != null && t.y < 10 && !t.isTheCapital());
        Assert.True(Recolours(run, "click NationActionsView.nukeToggle", Tap(target)) && target.owner == null);
        Assert.True(Recolours(run, Tap(revolt.capital), "click NationActionsView.killButton") && revolt.destroyed);
        Assert.Subset(Kinds(Log()), new[] { Kind.DeclaredWar, Kind.FormedAlliance, Kind.LeftAlliance, Kind.GainedPuppet, Kind.ReleasedPuppet, Kind.Revolted }.ToHashSet());
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TheCityPopupRenamesCoresMovesTheCapitalAndSpawnsAPuppet()
    {
        using var run = Paused();
        // Free is evaluated again at each call, so it may return the same city more than once.
        // Each step therefore reads the city's owner fresh before acting.
        City Free() => Events.allCities.First(c => c.owner != null && c.name != "" && c.isCity());
        City city = Free();
        Nation owner = city.owner;
        float progress = city.RevoltProgress;
        run.Do("click CityLogic " + city.name, "click CityPopup.renameButton", "type ModalInputPanel._inputField Newtown", "click CityPopup.revoltProgressPlus");
        Assert.Equal(("Newtown", "Newtown"), (city.name, GameRun.Text("CityPopup.cityName")));
        // One plus click adds 20, capped at 100; for example, 90 becomes 100. The popup shows the
        // rounded value with a percent sign.
        Assert.Equal((Mathf.Min(progress + 20, 100), Mathf.RoundToInt(city.RevoltProgress) + "%"), (city.RevoltProgress, GameRun.Text("CityPopup.revoltProgress")));
        run.Do("click CityPopup.coreButton");
        Nation core = city.rightfulOwner;
        run.Do("click CityPopup.revertButton");
        // The core button makes the current owner the rightful owner, and revert clears it again.
        Assert.True(core == owner && city.rightfulOwner == null);
        run.Do("click CityPopup.selectRightfulOwner", "click ModalNationSelect.currentOwnerButton", "click CityPopup.makeCapitalButton");
        Assert.True(city.rightfulOwner == owner && owner.capital == city.tile);
        City other = Free();
        Nation liege = other.owner;
        run.Do("click CityLogic " + other.name, "click CityPopup.puppetButton");
        // The puppet button hands the city to a new nation whose capital is that tile and whose
        // liege is the city's former owner.
        Assert.True(other.owner.GetLiege() == liege && other.owner.capital == other.tile);
        City doomed = Free();
        run.Do("click CityLogic " + doomed.name, "click CityPopup.deleteButton");
        // Deleting a city removes it both from allCities and from its tile.
        Assert.True(!Events.allCities.Contains(doomed) && doomed.tile.city == null);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void MapModesRecolourTheMapAndTheDisplayOptionsPersist()
    {
        // A nation is selected before the map-mode keys are tried.
        using var run = Paused().Do(Tap(Events.activeNations[0].capital));
        Assert.True(Recolours(run, "key f1"));
        run.Do("key f1", "key escape");
        foreach (string key in new[] { "f2", "f3", "f4", "f5", "f6" })
        {
            // Every mode key must repaint the map. The key is then pressed a second time before
            // the next key is tried.
            Assert.True(Recolours(run, "key " + key), key);
            run.Do("key " + key);
        }
        run.Do("click DoubleToggleManager.nationNamesInGame", "choose DoubleToggleManager.nameDropdownInGame 2", "click BottomCanvas.settingsToggle");
        // The name toggle turns nation names off, and dropdown index 2 is stored as NationDisplay
        // 2.
        Assert.True(!Settings.displayNationNames && Settings.displayNameLook == (Settings.NationDisplay)2);
        Assert.True(Recolours(run, "click BottomCanvas.do_faint_borders"));
        run.Do("click BottomCanvas.do_puppet_colors", "click BottomCanvas.pu_toggleAll").Do(QuitToMenu);
        JObject prefs = Json(run, "prefs.json");
        // The preferences are written to prefs.json on quitting. Faint borders, which were toggled
        // off, read 0. The puppet colours toggle and the toggle-all switch leave the other three
        // keys at 1.
        Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { "do_faint_borders", "do_puppet_colors", "pu_wars", "pu_peace_deals" }.Select(k => (int)prefs[k]));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void GodModeSwitchesReachTheAISettingsAndPersistAndItsToolsPaint()
    {
        using var run = Paused().Do("click BottomCanvas.godMode");
        // Every listed AI switch is clicked once. The next assertion requires each bool field of
        // AISettings to differ from a fresh default, so a new bool field added to AISettings must
        // also be added to this list, or the test fails.
        run.Do(new[] { "loopingMap", "startWars", "alwaysAnnex", "majorBattles", "joinAlliances", "createAlliances", "leaveAlliances", "revolts", "revoltNewNations",
            "coresFromRevolts", "createPuppets", "puppetIntegration", "puppetRevolts", "corePurchases", "donations", "unions", "allowRazing" }.Select(t => "click GodModePanel._wai_" + t).ToArray())
            .Do("slide GodModePanel._wai_allianceSize 4", "choose GodModePanel._wai_combatEfficiency 3", "choose GodModePanel._wai_revoltGeneration 3");
        AISettings ai = WorldAISettings.Instance.aiSettings;
        Assert.All(typeof(AISettings).GetFields().Where(f => f.FieldType == typeof(bool)), f => Assert.NotEqual(f.GetValue(new AISettings()), f.GetValue(ai)));
        // The slider value 4 is stored as is. Dropdown index 3 maps to Static for combat
        // efficiency and to Classic for revolt generation.
        Assert.Equal((4, AISettings.CombatEfficiencyType.Static, AISettings.RevoltGenerationType.Classic), (ai.allianceSize, ai.combatEfficiency, ai.revoltGeneration));
        // The tile is chosen with x and y above 5 so that it stays clear of the map edge.
        LandTile free = Tiles().First(t => t.isOwnableLand() && t.owner == null && t.city == null && t.x > 5 && t.y > 5);
        run.Do("click GodModePanel._t_spawnNations", Tap(free), "click GodModePanel._t_spawnNations");
        Nation spawned = free.owner;
        // Spawning a nation selects it and clears the iron-man achievement flag.
        Assert.True(spawned != null && Session.Instance.selectedNation == spawned && !Events.Instance.achievementData.ironMan);
        LandTile site = spawned.tiles.First(t => t.city == null && !t.isTheCapital());
        LandTile other = Tiles().First(t => t.isOwnableLand() && t.owner != null && t.owner != spawned && t.city == null);
        LandTile rough = Tiles().First(t => t.isOwnableLand() && t.type != Terrain.Land && t.city == null && t.x > 5 && t.y > 5);
        // A drag that starts and ends on the same tile paints just that tile. The territory brush
        // gives another nation's tile to the selected spawned nation, and the terrain brush is
        // expected to turn the rough tile into plain Land.
        run.Do("click GodModePanel._t_spawnCities", Tap(site), "click GodModePanel._t_editTerritory", $"drag {other.x} {other.y} {other.x} {other.y}",
            "click GodModePanel._t_editTerrain", $"drag {rough.x} {rough.y} {rough.x} {rough.y}");
        Assert.True(site.city != null && other.owner == spawned && rough.type == Terrain.Land);
        run.Do(QuitToMenu);
        // prefs.json stores the AI settings as a JsonUtility string under worldAISettings.
        Assert.Equal(JsonUtility.ToJson(ai), (string)Json(run, "prefs.json")["worldAISettings"]);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void F11WritesTheMapScreenshot()
    {
        // F11 writes exactly one PNG into Data/Screenshots, at map size.
        using var run = Paused().Do("key f11");
        var image = new Texture2D(2, 2);
        image.LoadImage(File.ReadAllBytes(Directory.GetFiles(run.File("Data", "Screenshots"), "*.png").Single()));
        Assert.Equal((Map.grid.width, Map.grid.height), (image.width, image.height));
        // The pixels are compared as Color32 so that small float differences from PNG encoding do
        // not count.
        Assert.Equal(Pixels().Select(c => (Color32)c), image.GetPixels().Select(c => (Color32)c));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TheHistoryLogFiltersSearchesExportsAndGoesIntoSaves()
    {
        const string Row = "HistoryLogManager.itemRowPrefab(Clone)";
        // The log is opened, closed and opened again. The open log pauses the game and shows one
        // row for each log item.
        using var run = new GameRun().RandomWorld(20, 10).Do(Fastest).Do("wait 6", "click BottomCanvas.history", "click HistoryLogManager.closeButton", "click BottomCanvas.history", "wait 0.1");
        List<HistoryLogItem> log = Log();
        Assert.True(HistoryLogManager.Instance.isActive && Session.Instance.gamePaused && Count(Row) == log.Count);
        run.Do("click HistoryLogManager.warToggle", "click HistoryLogManager.deathToggle");
        // The war and death toggles hide the DeclaredWar and ConqueredBy rows.
        Assert.Equal(log.Count(l => l.type != Kind.DeclaredWar && l.type != Kind.ConqueredBy), Count(Row));
        // The search term is the name of the nation whose id is the first parameter of the first
        // log item.
        string name = Events.allNations[(int)log[0].parameters[0]].name;
        run.Do("click HistoryLogManager.warToggle", "click HistoryLogManager.deathToggle", "type HistoryLogManager.search " + name, "wait 1");
        // A row is expected to match when any parameter contains the search text, ignoring case.
        // Integer parameters are read as nation ids and compared by nation name; other parameters
        // are compared through ToString.
        Assert.Equal(log.Count(l => l.parameters.Any(p => (p is int id ? Events.allNations[id].name : p.ToString()).Contains(name, System.StringComparison.OrdinalIgnoreCase))), Count(Row));
        Assert.All(Object.FindObjectsByType<HistoryLogRow>(FindObjectsSortMode.None), r => Assert.Contains(name, r.GetComponentsInChildren<TMP_Text>()[1].text));
        run.Do("click HistoryLogManager.saveHistoryButton", Confirm, "key escape");
        string[] lines = File.ReadAllLines(run.File("History Log.txt"));
        // The export writes the full log no matter what the search filter shows: two header lines
        // and then one line per item, so lines[2] is the first item. Escape closes the log.
        Assert.True(lines.Length == log.Count + 2 && lines[2].Contains(name) && !HistoryLogManager.Instance.isActive);
        run.Do("key escape", "click PauseManager.saveHistoryToggle", "click PauseManager.save", "type ModalInputPanel._inputField Kept");
        var saved = JsonUtility.FromJson<GameData>(File.ReadAllText(run.File("Saves", "Kept", "Save.aoc")));
        // A save made with the history toggle on holds the same entries in the same order,
        // compared by type and strings.
        Assert.Equal(log.Select(l => (l.type, string.Join(",", l.strings))), saved.history.Select(l => (l.type, string.Join(",", l.strings))));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void StatisticsRankNationsAlliancesAndCitiesAndARowSelectsIt()
    {
        using var run = new GameRun().RandomWorld(20, 10).Do(Fastest).Do("wait 8", "key space", "click BottomCanvas.statistics", "wait 0.1");
        // Each row's text is cut at its last " (", which leaves only the name.
        string[] Rows() => Player.Find("StatsManager.rowContainer").transform.Cast<Transform>().Select(t => t.GetComponentInChildren<TMP_Text>().text)
            .Select(t => t.Substring(0, t.LastIndexOf(" ("))).ToArray();
        var ranks = new System.Func<IEnumerable<Nation>>[] { () => Events.activeNations.OrderByDescending(n => n.area),
            () => Events.allNations.Skip(1).OrderByDescending(n => n.maxArea), () => Events.activeNations.OrderByDescending(n => n.GetAge()),
            () => Events.activeNations.OrderByDescending(n => n.storedBns), () => Events.activeNations.OrderByDescending(n => EconomyManager.Instance.GetNationIncome(n)) };
        // Dropdown indices pick the ranking of the same index: area, peak area (destroyed nations
        // included, slot 0 skipped), age, gold and income. Graph 1 is checked last so that its
        // list is still showing for the row click below.
        foreach (int graph in new[] { 0, 2, 3, 4, 1 })
        {
            run.Do("choose StatsManager.dropdown " + graph, "wait 0.1");
            Assert.Equal(ranks[graph]().Select(n => n.name), Rows());
        }
        int dead = ranks[1]().ToList().FindIndex(n => n.destroyed && n.killerId > 0);
        // FindIndex counts from 0, while the #n suffix in the command counts from 1, hence dead +
        // 1. The killer button must then select the nation recorded as the killer.
        run.Do($"click StatsManager.rowPrefabWithFlag(Clone)#{dead + 1}", "click NationView.killerButton");
        Assert.Same(Events.GetN(ranks[1]().ElementAt(dead).killerId), Session.Instance.selectedNation);
        run.Do("choose StatsManager.dropdown 5", "wait 0.1", "click StatsManager.rowPrefab(Clone)#1");
        List<Alliance> alliances = Events.alliances.OrderByDescending(a => a.GetArea()).ToList();
        // Index 5 lists alliances by area. Clicking the first row selects the first member of the
        // largest alliance.
        Assert.True(Rows().SequenceEqual(alliances.Select(a => a.name)) && Session.Instance.selectedNation == Events.GetN(alliances[0].ids[0]));
        run.Do("choose StatsManager.dropdown 6", "wait 0.1", "click StatsManager.rowPrefab(Clone)#1");
        // Index 6 lists only cities with revolt progress above 0. Clicking a row opens the city
        // popup.
        Assert.True(Rows().Length == Events.allCities.Count(c => c.revoltProgress > 0) && CityPopup.Instance.gameObject.activeSelf);
        Assert.Equal(0, Engine.errors);
    }

    /// <summary>What a save gives back: time, nations, land, alliances, wars and cities (gold earns an income as the game starts).</summary>
    static string World() => string.Join("\n", new[] { $"{Events.Instance.inGameTime:F2} {Events.activeWars.Count}", string.Join("", Tiles().Select(t => (char)('0' + (t.owner?.id ?? 0)))) }
        .Concat(Events.allNations.Skip(1).Select(n => $"{n.id} {n.name} {n.destroyed} {n.area} {n.combatEfficiency} {n.liegeId} {n.alliance?.name} {n.capital?.position}"))
        .Concat(Events.allCities.OrderBy(c => c.tile.x * 1000 + c.tile.y).Select(c => $"{c.name} {c.tile.position} {c.owner?.id} {c.rightfulOwner?.id} {Mathf.RoundToInt(c.RevoltProgress)}")));

    [Fact]
    public void ThePauseMenuSavesRestartsAndQuitsAndTheSaveLoadsTheSameWorld()
    {
        using var run = new GameRun().RandomWorld(20, 10).Do(Fastest).Do("wait 4", "key escape", "click PauseManager.controls");
        // The controls entry opens a modal with the localized controls header while the pause menu
        // stays shown and the game stays paused.
        Assert.True(Session.Instance.showMenu && Session.Instance.gamePaused && GameRun.Text("ModalWindowPanel.headerText") == LocalizationSystem.Localize("pm_controls"));
        run.Do(Confirm, "click PauseManager.settings");
        Assert.NotNull(Object.FindFirstObjectByType<SettingsMenu>());
        run.Do("key escape", "click PauseManager.saveHistoryToggle", "click PauseManager.save", "type ModalInputPanel._inputField World");
        // Escape closes the settings menu and leaves the pause menu open.
        Assert.True(Object.FindFirstObjectByType<SettingsMenu>() == null && Session.Instance.showMenu);
        // A save named "World" writes Save.aoc and flags.png.
        Assert.True(File.Exists(run.File("Saves", "World", "Save.aoc")) && File.Exists(run.File("Saves", "World", "flags.png")));
        run.Do("click PauseManager.save", "type ModalInputPanel._inputField World");
        // Saving again under the same name asks to replace the save. The confirm overwrites it,
        // and a blank name then keeps the input panel open with the rename disclaimer.
        Assert.Equal(LocalizationSystem.Localize("pm_save_replace_h"), GameRun.Text("ModalWindowPanel.headerText"));
        run.Do(Confirm, "click PauseManager.save", "type ModalInputPanel._inputField ");
        Assert.True(ModalInputPanel.Instance.isActive && GameRun.Text("ModalInputPanel._description").Contains(LocalizationSystem.Localize("nv_rename_disclaimer", "1")));
        run.Do("click ModalInputPanel._declineButton");
        (string world, int logged) = (World(), Log().Count);
        run.Do("click PauseManager.restart", Confirm, "wait 2");
        Assert.Equal(world, World());
        // The first nation is killed so that the live world differs from the saved one before
        // quitting.
        run.Do(Tap(Events.activeNations[0].capital), "click NationViewPanelButtons.actionsToggle", "click NationActionsView.killButton").Do(QuitToMenu);
        // Quitting has written usage statistics to steam/stats.json, and actions taken and
        // playtime must both be above 0.
        JToken stats = Json(run, "steam", "stats.json")["stats"];
        Assert.True(Object.FindFirstObjectByType<MainMenu>() != null && (int)stats["actions_taken"] > 0 && (float)stats["playtime"] > 0);
        run.Do("click MainMenu.loadGameTgl", "wait 1", "click ListingPage_LoadGame.showcase.playButton", "wait 2");
        Assert.Equal(world, World());
        Assert.True(Log().Count == logged && Session.Instance.gamePaused);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void AWarEndsInTrucesAndThenACityAtFullRevoltProgressBreaksAway()
    {
        // The startWars switch is flipped before the war is declared by hand.
        using var run = Paused().Do("click BottomCanvas.godMode", "click GodModePanel._wai_startWars", "click BottomCanvas.godMode");
        Nation a = Events.activeNations.OrderByDescending(n => n.area).First(n => n.cities.Any(c => c.isCity()));
        Nation b = a.neighbours.Where(n => !n.destroyed).OrderByDescending(n => n.area).First();
        City city = a.cities.First(c => c.isCity());
        // Five clicks of 20 each take the city's revolt progress from 0 to 100, the cap.
        run.Do("click CityLogic " + city.name).Do(Enumerable.Repeat("click CityPopup.revoltProgressPlus", 5).ToArray())
            .Do(Tap(a.capital), "click NationViewPanelButtons.actionsToggle", "click NationActionsView.attackToggle", Tap(b.capital));
        War war = Events.activeWars.Single(w => w.attackers.Contains(a.id) && w.defenders.Contains(b.id));
        // Each side's truce is expected to end 10 after the war's planned end, war.startTime +
        // war.targetLength, within 0.2.
        float end = war.startTime + war.targetLength;
        run.Do(Fastest).Do("key space");
        // Waits in half steps, at most 100 of them, until the war is no longer active.
        for (int i = 0; i < 100 && Events.activeWars.Contains(war); i++) run.Do("wait 0.5");
        Assert.False(a.destroyed || b.destroyed || a.IsWarEnemyOf(b));
        Assert.All(new[] { a.truces.Single(t => t.nationId == b.id), b.truces.Single(t => t.nationId == a.id) }, t => Assert.Equal(end + 10, t.endDate, 0.2f));
        Nation revolt = city.owner;
        // Once the war is over, the city at full progress breaks away as a new nation whose origin
        // is a and whose capital is that city.
        Assert.True(revolt != a && revolt.originId == a.id && revolt.capital == city.tile);
        // The Revolted log entry carries the new nation's id as its second parameter.
        Assert.Contains(Log(), l => l.type == Kind.Revolted && (int)l.parameters[1] == revolt.id);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void ARevoltMakesANewNationFromTheCitysTiles()
    {
        using var run = Paused();
        // Picks a city whose owner has the largest area, so the owner keeps land after the revolt.
        City city = Events.allCities.Where(c => c.owner != null && c.isCity()).OrderByDescending(c => c.owner.area).First();
        Nation origin = city.owner;
        var before = origin.tiles.ToHashSet();
        int gold = origin.StoredBns, nations = Events.allNations.Count;
        run.Do("click CityLogic " + city.name, "click CityPopup.revoltButton");
        Nation revolt = city.owner;
        Assert.True(Events.allNations.Count == nations + 1 && Events.activeNations.Contains(revolt) && revolt.originId == origin.id);
        Assert.True(revolt.capital == city.tile && city.rightfulOwner == origin && revolt.tiles.Contains(city.tile));
        // The new nation's tiles all come from the origin's previous tiles, and the origin keeps
        // exactly the rest.
        Assert.True(revolt.tiles.IsSubsetOf(before) && origin.tiles.SetEquals(before.Except(revolt.tiles)) && revolt.tiles.All(t => t.owner == revolt));
        // Gold is split between the two nations, and their sum equals the origin's gold before the
        // revolt.
        Assert.Equal(gold, origin.StoredBns + revolt.StoredBns);
        Assert.True(revolt.temporaryBonuses.Any(h => h.bonus is Temporary_NewNation) && origin.temporaryBonuses.Any(h => h.bonus is Temporary_RevoltSpawned));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TheAISwitchesStopTheirBehaviour()
    {
        using var run = new GameRun().RandomWorld(20, 10).Do("wait 3", "key space", "click BottomCanvas.godMode");
        var (liege, puppet) = Neighbours(peace: true);
        // Seven AI switches are flipped, and then a is made the liege of b by hand while both are
        // at peace with no ties.
        run.Do(new[] { "startWars", "createAlliances", "joinAlliances", "revolts", "createPuppets", "puppetIntegration", "puppetRevolts" }.Select(t => "click GodModePanel._wai_" + t).ToArray())
            .Do("click BottomCanvas.godMode", Tap(liege.capital), "click NationViewPanelButtons.actionsToggle", "click NationActionsView.puppetToggle", Tap(puppet.capital));
        Assert.Same(liege, puppet.GetLiege());
        int logged = Log().Count;
        run.Do(Fastest).Do("key space", "wait 20");
        // After 20 waits at 5x, none of the listed event kinds appear among the new log entries,
        // and the puppet's integration stays at 0.
        Assert.Empty(Kinds(Log().Skip(logged)).Intersect(new[] { Kind.DeclaredWar, Kind.FormedAlliance, Kind.JoinedAlliance, Kind.Revolted, Kind.GainedPuppet }));
        Assert.True(puppet.puppetIntegration == 0 && puppet.GetLiege() == liege);
        int area = puppet.area;
        run.Do("click BottomCanvas.godMode", "click GodModePanel._wai_puppetIntegration", "click BottomCanvas.godMode", "wait 20");
        // Switching integration back on must, within 20 waits, raise integration, shrink the
        // puppet, or end with the liege annexing it.
        Assert.True(puppet.puppetIntegration > 0 || puppet.area < area || puppet.killerId == liege.id);
        Assert.Equal(0, Engine.errors);
    }
}
