/*
 * Unit checks of model pieces: wraparound and world-to-cell mapping on SimpleGrid, the terrain
 * colour lookup, and alliance membership changes in a generated world.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ModelTests
{
    [Fact]
    public void GridWrapsAcrossTheMapEdgeAndMapsWorldPointsToCells()
    {
        int made = 0;
        // A 4 by 3 grid with cell size 2 and origin (10, 0). The factory counts up, so every cell
        // holds a different string and equal values mean the same cell. The last check expects
        // cell (2, 1) to span x 14 to 16 and y 2 to 4, so the point (14.5, 2.5) falls inside it.
        var grid = new SimpleGrid<string>(4, 3, 2f, new Vector3(10, 0), () => "c" + made++);
        // With the wrap flag, x = -1 reads column 3 and x = 4 reads column 0 in this width-4 grid.
        // Without the flag, -1 is out of range and reads null.
        Assert.Equal(grid.GetValue(3, 1), grid.GetValue(-1, 1, true));
        Assert.Equal(grid.GetValue(0, 1), grid.GetValue(4, 1, true));
        Assert.Null(grid.GetValue(-1, 1));
        grid.GetXY(grid.GetWorldPosition(2, 1, true), out int x, out int y);
        Assert.Equal((2, 1), (x, y));
        Assert.Equal(grid.GetValue(2, 1), grid.GetValue(new Vector3(14.5f, 2.5f)));
    }

    [Fact]
    public void TerrainColoursRoundTripAndNearColoursStillRead()
    {
        foreach (Terrain t in System.Enum.GetValues(typeof(Terrain)))
        {
            Assert.Equal(t, MapUtils.GetLandType(MapUtils.GetTerrainImageColor(t)));
        }
        // This colour is not taken from GetTerrainImageColor, yet the test expects it to read as
        // Forest.
        Assert.Equal(Terrain.Forest, MapUtils.GetLandType(new Color32(35, 35, 35, 255)));
    }

    [Fact]
    public void AllianceOfThreeLosesAMemberAndAllianceOfOneDisbands()
    {
        using var run = new GameRun().RandomWorld(20, 0);
        run.Do("key space");
        var free = Events.activeNations.Where(n => n.alliance == null).Take(3).ToList();
        foreach (Nation n in free.Skip(1)) Assert.True(Events.Instance.ManualAlly(free[0], n));
        Alliance alliance = free[0].alliance;
        // Removing one member of three keeps the alliance listed. Removing a second leaves a
        // single member, and that disbands the alliance: it leaves Events.alliances and every
        // former member's alliance is cleared.
        alliance.RemoveFromAlliance(free[2]);
        Assert.Contains(alliance, Events.alliances);
        Assert.Null(free[2].alliance);
        alliance.RemoveFromAlliance(free[1]);
        Assert.DoesNotContain(alliance, Events.alliances);
        Assert.All(free, n => Assert.Null(n.alliance));
    }
}
