using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SimulationTests
{
    static List<HistoryLogItem> Log() => (List<HistoryLogItem>)typeof(HistoryLogManager).GetField("logItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HistoryLogManager.Instance);

    [Fact]
    public void Explore()
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();
        using var run = new GameRun().RandomWorld(40, 20);
        run.Do("click SpeedAdjust.faster", "click SpeedAdjust.faster", "click SpeedAdjust.faster", "click SpeedAdjust.faster", "show SpeedAdjust.speedText");
        var lines = new List<string> { "setup " + sw.Elapsed };
        var temps = new HashSet<string>();
        var statics = new HashSet<string>();
        int truces = 0;
        for (int i = 0; i < 20; i++)
        {
            run.Do("wait 30");
            foreach (var n in Events.activeNations) { foreach (var h in n.temporaryBonuses) temps.Add(h.bonus.GetType().Name); foreach (var h in n.staticBonuses) statics.Add(h.bonus.GetType().Name); }
            truces = Events.allNations.Sum(n => n.truces.Count);
            lines.Add($"t={Events.Instance.inGameTime} {sw.Elapsed} nations={Events.activeNations.Count} all={Events.allNations.Count} wars={Events.activeWars.Count} alli={Events.alliances.Count} puppets={Events.activeNations.Count(n => n.IsPuppet())} truces={truces} everPuppets={Events.allNations.Count(n => n.IsPuppet())} lieges={Events.allNations.Sum(n => n.puppetIds.Count)} gold={Events.activeNations.Sum(n => n.StoredBns)} errors={Engine.errors}");
        }
        lines.Add(string.Join(",", Log().GroupBy(l => l.type).Select(g => g.Key + ":" + g.Count())));
        lines.Add("temps " + string.Join(",", temps));
        lines.Add("statics " + string.Join(",", statics));
        File.WriteAllLines("/tmp/h10/explore.txt", lines);
        File.WriteAllText("/tmp/h10/explore_out.txt", run.Output);
    }
}
