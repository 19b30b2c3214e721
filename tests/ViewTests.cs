using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ViewTests
{
    [Fact]
    public void ScreenshotKeyWritesTheMapImage()
    {
        using var run = new GameRun().RandomWorld(10, 0);
        run.Do("key f11");
        string[] shots = Directory.GetFiles(run.File("Data", "Screenshots"), "*.png");
        Assert.Single(shots);
        var image = new Texture2D(2, 2);
        Assert.True(image.LoadImage(File.ReadAllBytes(shots[0])));
        Assert.Equal(Map.grid.width, image.width);
    }

    [Fact]
    public void SaveNameIsCleanedOfPathCharacters()
    {
        using var run = new GameRun().RandomWorld(10, 0);
        run.Do("key escape", "click PauseManager.save", "type ModalInputPanel._inputField My/Save:One");
        Assert.True(File.Exists(run.File("Saves", "MySaveOne", "Save.aoc")));
    }

    [Fact]
    public void AttackOnAClickedNeighbourStartsAWarAndTheEconomyViewListsBonuses()
    {
        using var run = new GameRun().RandomWorld(20, 0);
        run.Do("key space", "wait 2");
        Nation a = Events.activeNations.OrderByDescending(n => n.area).First(n => n.wars.Count == 0 && n.neighbours.Any(b => b.wars.Count == 0 && b.alliance == null));
        Nation b = a.neighbours.First(x => x.wars.Count == 0 && x.alliance == null);
        run.Do($"tap {a.pos.x} {a.pos.y}");
        Assert.Same(a, Session.Instance.selectedNation);
        run.Do("click NationActionsView.attackToggle", $"tap {b.pos.x} {b.pos.y}");
        Assert.Contains(a.wars, w => w.GetDefenders().Contains(b) || w.GetAttackers().Contains(b));

        run.Do("key space", "wait 6", "key space", "list NationEconomyView.bonusBlockPrefab(Clone)");
        Assert.Contains("bonusBlockPrefab(Clone)", run.Output);
        Assert.Equal(0, Engine.errors);
    }
}
