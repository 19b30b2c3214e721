using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SimulationTests
{
    static List<HistoryLogItem> Log() => (List<HistoryLogItem>)typeof(HistoryLogManager).GetField("logItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HistoryLogManager.Instance);
    static string Tap(LandTile t) => $"tap {t.x} {t.y}";
    static IEnumerable<LandTile> Tiles() => Enumerable.Range(0, Map.grid.width * Map.grid.height).Select(i => Map.grid.GetValue(i % Map.grid.width, i / Map.grid.width));
    static List<string> lines = new List<string>();
    static void P(string s) => lines.Add(s);

    [Fact]
    public void Probe1()
    {
        using var run = new GameRun().RandomWorld(10, 5);
        try {
        float t0 = Events.Instance.inGameTime;
        run.Do("key space", "wait 2");
        P($"paused {Session.Instance.gamePaused} dt={Events.Instance.inGameTime - t0}");
        t0 = Events.Instance.inGameTime;
        run.Do("key space", "wait 2");
        P($"resumed {Session.Instance.gamePaused} dt={Events.Instance.inGameTime - t0}");
        t0 = Events.Instance.inGameTime;
        run.Do("click SpeedAdjust.faster", "click SpeedAdjust.faster", "wait 2", "show SpeedAdjust.speedText");
        P($"faster dt={Events.Instance.inGameTime - t0} ts={Time.timeScale}");
        run.Do("key space");
        var cam = Camera.main.transform.position; float size = Camera.main.orthographicSize;
        run.Do("key d", "key d", "key w", "wait 0.5");
        P($"cam {cam} -> {Camera.main.transform.position} size {size}");
        run.Do("key e", "key e", "wait 0.5");
        var inp = typeof(Inputs).GetField("inputs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Inputs.Instance) as InputControls;
        UnityEngine.InputSystem.Keyboard.current.Press(UnityEngine.InputSystem.Key.E); Engine.RunFrame(); Engine.RunFrame();
        P("zoomval " + inp.CameraControls.ZoomCamera.ReadValue<float>() + " zoom " + typeof(Inputs).GetField("zoom", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Inputs.Instance) + " blockers " + Inputs.Instance.movementBlockers.Count);
        UnityEngine.InputSystem.Keyboard.current.Release(UnityEngine.InputSystem.Key.E);
        run.Do("key e", "key e", "key e", "wait 0.5");
        P($"zoom {size} -> {Camera.main.orthographicSize}");
        var a = Events.activeNations.First(n => n.neighbours.Count > 0);
        var b = a.neighbours[0];
        run.Do(Tap(a.capital), "show NationView.nationName");
        P($"selected {Session.Instance.selectedNation?.name} a={a.name}");
        var water = Tiles().First(t => !t.isLand);
        run.Do($"tap {water.x} {water.y}");
        P($"after water {Session.Instance.selectedNation?.name}");
        run.Do(Tap(a.capital), "list NationView", "list NationViewPanelButtons", "click NationViewPanelButtons.actionsToggle", "list NationActionsView", "click NationViewPanelButtons.economyToggle", "list NationEconomyView");
        int gold = a.StoredBns;
        run.Do("click NationView.goldPlus");
        P($"gold {gold} -> {a.StoredBns}");
        int ce = a.combatEfficiency;
        run.Do("click NationView.luckPlus");
        P($"ce {ce} -> {a.combatEfficiency}");
        run.Do("click NationActionsView.attackToggle", Tap(b.capital));
        P($"war {a.IsWarEnemyOf(b)} sel={Session.Instance.selectedNation?.name}");
        run.Do("click NationActionsView.peaceToggle", Tap(b.capital));
        P($"peace {!a.IsWarEnemyOf(b)}");
        run.Do("click NationActionsView.allyToggle", Tap(b.capital));
        P($"ally {a.IsAlliedTo(b)}");
        run.Do("click NationActionsView.donateToggle", Tap(b.capital));
        run.Do("click NationActionsView.breakAllyButton");
        P($"break {a.alliance}");
        run.Do("click NationActionsView.puppetToggle", Tap(b.capital));
        P($"puppet {b.liegeId == a.id}");
        run.Do("click NationActionsView.releaseToggle", Tap(b.capital));
        P($"release {b.liegeId}");
        int nn = Events.activeNations.Count;
        run.Do("click NationActionsView.revoltButton");
        P($"revolt {nn} -> {Events.activeNations.Count}");
        run.Do("click NationActionsView.annexToggle", Tap(b.capital));
        P($"annex {b.destroyed}");
        run.Do("click NationActionsView.nukeToggle", Tap(a.capital));
        var c = Events.activeNations.First(n => n != a);
        run.Do(Tap(c.capital), "click NationActionsView.killButton");
        P($"kill {c.destroyed}");
        P(string.Join(",", Log().Select(l => l.type)));
        } finally {
        File.WriteAllLines("/tmp/h10/probe1.txt", lines);
        File.WriteAllText("/tmp/h10/probe1_out.txt", run.Output);
        }
    }

    static Color[] Pixels() => ((Texture2D)typeof(Map).GetField("mainTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Map.Instance)).GetPixels();
    static int Active(string name) => Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Count(t => t.name == name);

    [Fact]
    public void Probe2()
    {
        lines.Clear();
        using var run = new GameRun().RandomWorld(10, 10);
        try {
        run.Do("wait 15", "key space");
        P("cities " + string.Join(",", Events.allCities.Select(c => c.name + ":" + c.owner?.name + ":" + c.tile.isTheCapital())));
        var city = Events.allCities.First(c => c.owner != null && c.name != "" && !c.tile.isTheCapital());
        var owner = city.owner;
        run.Do("click CityLogic " + city.name, "list CityPopup");
        run.Do("click CityPopup.renameButton", "type ModalInputPanel._inputField Newtown");
        P($"rename {city.name}");
        run.Do("click CityPopup.revoltProgressPlus");
        P($"revolt {city.RevoltProgress}");
        run.Do("click CityPopup.coreButton");
        P($"core {city.rightfulOwner?.name} owner {owner.name}");
        run.Do("click CityPopup.revertButton");
        P($"revert {city.rightfulOwner?.name}");
        run.Do("click CityPopup.selectRightfulOwner", "list ModalNationSelect");
        run.Do("click ModalNationSelect.currentOwnerButton");
        P($"rightful {city.rightfulOwner?.name}");
        run.Do("click CityPopup.revertButton");
        int n0 = Events.activeNations.Count;
        run.Do("click CityPopup.revoltButton");
        P($"spawnrevolt {n0} -> {Events.activeNations.Count} cityowner {city.owner.name}");
        var city2 = Events.allCities.First(c => c.owner != null && c.name != "" && !c.tile.isTheCapital() && c.rightfulOwner != c.owner);
        run.Do("click CityLogic " + city2.name, "click CityPopup.puppetButton");
        P($"spawnpuppet owner {city2.owner.name} puppet {city2.owner.IsPuppet()}");
        var city3 = Events.allCities.First(c => c.owner != null && c.name != "" && !c.tile.isTheCapital());
        run.Do("click CityLogic " + city3.name, "click CityPopup.makeCapitalButton");
        P($"capital {city3.tile.isTheCapital()}");
        var city4 = Events.allCities.First(c => c.owner != null && c.name != "" && !c.tile.isTheCapital());
        run.Do("click CityLogic " + city4.name, "click CityPopup.deleteButton");
        P($"delete {Events.allCities.Contains(city4)}");
        // P8
        var before = Pixels();
        foreach (var k in new[] { "f1", "f2", "f3", "f4", "f5", "f6" })
        {
            var b = Pixels();
            run.Do("key " + k, "wait 0.5");
            P($"{k} changed={!b.SequenceEqual(Pixels())}");
            run.Do("key " + k, "wait 0.5");
        }
        run.Do(Tap(Events.activeNations[0].capital), "wait 0.5");
        before = Pixels();
        run.Do("key f1", "wait 0.5");
        P($"diplo sel changed={!before.SequenceEqual(Pixels())}");
        run.Do("key f1");
        // P9
        run.Do("click BottomCanvas.settingsToggle", "list BottomCanvas");
        run.Do("click BottomCanvas.do_puppet_colors", "click BottomCanvas.pu_toggleAll");
        P($"puppetcolors {Settings.displayPuppetColors} wars {Settings.popupWars}");
        // P10
        run.Do("click BottomCanvas.godMode", "list GodModePanel");
        run.Do("click GodModePanel._wai_startWars");
        P($"startWars {WorldAISettings.Instance.aiSettings.startWars}");
        var free = Tiles().First(t => t.isLand && t.owner == null && t.x > 5 && t.y > 5);
        n0 = Events.activeNations.Count;
        run.Do("click GodModePanel._t_spawnNations", Tap(free), "click GodModePanel._t_spawnNations");
        P($"spawn {n0} -> {Events.activeNations.Count} owner {free.owner?.name}");
        // P19
        run.Do("key f11");
        P("shots " + string.Join(",", Directory.GetFiles(run.File("Data", "Screenshots"))));
        // P11
        run.Do("key space", "wait 20", "click BottomCanvas.history");
        int rows = Active("HistoryLogManager.itemRowPrefab(Clone)");
        P($"rows {rows} log {Log().Count}");
        run.Do("list HistoryLogManager.itemRowPrefab");
        run.Do("click HistoryLogManager.warToggle");
        P($"rows after war filter {Active("HistoryLogManager.itemRowPrefab(Clone)")}");
        run.Do("click HistoryLogManager.warToggle", "type HistoryLogManager.search " + Events.activeNations[0].name, "wait 1");
        P($"rows after search {Active("HistoryLogManager.itemRowPrefab(Clone)")}");
        run.Do("click HistoryLogManager.saveHistoryButton", "click ModalWindowPanel.confirmButton");
        P("history file " + File.Exists(run.File("History Log.txt")));
        run.Do("click HistoryLogManager.closeButton", "wait 1");
        // P14
        run.Do("click BottomCanvas.statistics", "wait 1", "list StatsManager");
        run.Do("choose StatsManager.dropdown 3", "wait 1", "list StatsManager");
        // P15-18
        run.Do("key escape", "list PauseManager", "click PauseManager.saveHistoryToggle", "click PauseManager.save", "type ModalInputPanel._inputField World");
        P("save " + File.Exists(run.File("Saves", "World", "Save.aoc")) + File.Exists(run.File("Saves", "World", "flags.png")));
        run.Do("click PauseManager.save", "type ModalInputPanel._inputField World", "list ModalWindowPanel", "click ModalWindowPanel.confirmButton");
        run.Do("click PauseManager.save", "type ModalInputPanel._inputField  ", "list Modal");
        P(string.Join(",", Log().Select(l => l.type)));
        } finally {
        File.WriteAllLines("/tmp/h10/probe2.txt", lines);
        File.WriteAllText("/tmp/h10/probe2_out.txt", run.Output);
        }
    }

    [Theory]
    [InlineData(60, 20, 1)]
    [InlineData(60, 20, 2)]
    [InlineData(60, 20, 3)]
    [InlineData(60, 20, 4)]
    [InlineData(40, 20, 5)]
    [InlineData(40, 20, 6)]
    public void Probe3(int nations, int cities, int k)
    {
        var L = new List<string>();
        var sw = System.Diagnostics.Stopwatch.StartNew();
        using var run = new GameRun().RandomWorld(nations, cities);
        run.Do("click SpeedAdjust.faster", "click SpeedAdjust.faster", "click SpeedAdjust.faster", "click SpeedAdjust.faster");
        L.Add("setup " + sw.Elapsed);
        var first = new Dictionary<string, float>();
        void Seen(string s) { if (!first.ContainsKey(s)) first[s] = Events.Instance.inGameTime; }
        for (int i = 0; i < 36; i++)
        {
            run.Do("wait 5");
            foreach (var l in Log()) Seen(l.type.ToString());
            foreach (var n in Events.allNations) { foreach (var h in n.temporaryBonuses) Seen(h.bonus.GetType().Name); if (n.truces.Count > 0) Seen("truce"); if (n.IsPuppet()) Seen("puppet"); if (n.puppetIntegration > 0) Seen("integration"); }
            if (i % 10 == 9) L.Add($"t={Events.Instance.inGameTime} {sw.Elapsed} nations={Events.activeNations.Count}");
        }
        L.AddRange(first.OrderBy(p => p.Value).Select(p => p.Key + " " + p.Value));
        File.WriteAllLines("/tmp/h10/probe3_" + k + ".txt", L);
    }
}
