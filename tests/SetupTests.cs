using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SetupTests
{
    /// <summary>From the menu: plays the default map and chooses "create scenario".</summary>
    static GameRun Create() => new GameRun().Do("click MainMenu.newGameTgl", "wait 1", "click ListingPage_NewGame.mapRowPrefab(Clone).selfToggle",
        "click ListingPage_NewGame.showcase.playButton", "wait 2", "click ModalWindowPanel.confirmButton", "wait 1");

    static LandTile At(int x, int y) => Map.grid.GetValue(x, y);

    static Nation N(int id) => Events.allNations[id];

    static string Text(string name) => Player.Find(name).GetComponent<TMPro.TMP_Text>().text;

    [Fact]
    public void ScenarioIsBuiltByClickingTheMap()
    {
        using var run = Create().Do("click SetupUI._spawnToggle", "tap 30 40", "tap 90 40", "tap 20 20");
        Assert.Equal(new[] { 1, 2, 3 }, Events.activeNations.Select(n => n.id));
        Assert.All(Events.activeNations, n => Assert.Equal(n, n.capital.city.owner));
        Assert.Same(N(3), Session.Instance.selectedNation);
        run.Do("click SetupUI._territoryToggle", "drag 20 25 30 25");
        Assert.Same(N(3), At(25, 25).owner);
        run.Do("click SetupUI.bucketTool", "tap 105 6", "wait 1", "click SetupUI.bucketTool");
        Assert.Same(N(3), At(102, 8).owner);
        run.Do("click SetupUI._spawnCitiesToggle", "tap 40 50", "tap 25 25");
        Assert.Null(At(40, 50).city.rightfulOwner);
        Assert.Same(N(3), At(25, 25).city.rightfulOwner);
        var land = Map.Instance.landArea;
        run.Do("click SetupUI._terrainToggle", "tap 5 5 right", "drag 40 60 45 60");
        Assert.Equal(Terrain.Water, At(42, 60).type);
        Assert.True(Map.Instance.landArea < land);
        run.Do("choose SetupUI.startMonthDropdown 4", "type SetupUI._yearInput 1444");
        Assert.Equal((1444, 4), (Events.Instance.startYear, Events.Instance.startMonth));
        Assert.Equal(("3", "1", "1"), (Text("SetupUI._nationsCount"), Text("SetupUI._citiesCount"), Text("SetupUI._coresCount")));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void NationsCitiesAndDiplomacyAreEditedInTheSetupViews()
    {
        using var run = Create().Do("click SetupUI._spawnToggle", "tap 30 40", "tap 33 40", "tap 30 43", "tap 36 40", "tap 90 40", "click SetupUI._spawnToggle",
            "click SetupNationView.renameButton", "type ModalInputPanel._inputField Avalon", "click SetupNationView.recolorToggle",
            "type SetupNationView.colorPicker.hexInput #FF0000", "type SetupNationView.goldInput 500", "type SetupNationView.bonusInput 250");
        Assert.Equal(("Avalon", Color.red, 500, 100), (N(5).name, N(5).color, N(5).storedBns, N(5).customBns));
        run.Do("click SetupNationView.deleteButton");
        Assert.True(N(5).destroyed);
        run.Do("tap 30 40", "click SetupNationView.createJoinAllianceToggle", "tap 30 43", "click SetupNationView.allianceInfo.renameAllianceBtn",
            "type ModalInputPanel._inputField North Pact", "click SetupNationView.allianceInfo.unityEditButton", "type SetupNationView.allianceInfo.unityInput 55");
        Alliance pact = Events.alliances.Single();
        Assert.Equal(("North Pact", 55f, new[] { 1, 3 }), (pact.name, pact.Unity, pact.ids.OrderBy(i => i).ToArray()));
        run.Do("tap 33 40", "click SetupNationView.claimPuppetToggle", "tap 36 40", "click SetupNationView.createWarToggle", "tap 30 40",
            "list SetupNationView.warsPrefab");
        Assert.Equal(2, N(4).liegeId);
        War war = Events.activeWars.Single();
        Assert.Equal((new[] { 2 }, new[] { 1 }), (war.attackers.ToArray(), war.defenders.ToArray()));
        File.WriteAllText("/tmp/s9/explore.txt", run.Output);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void Explore()
    {
        using var run = Create().Do("click SetupUI._spawnToggle", "tap 30 40", "tap 90 40", "tap 20 20", "tap 100 60", "tap 80 25", "click SetupUI._spawnToggle",
            "list SetupNationView", "click SetupNationView.createWarToggle", "tap 30 40", "list SetupNationView.warsPrefab", "list CityPopup", "list SetupCityView", "list ModalNationSelect");
        File.WriteAllText("/tmp/s9/explore.txt", run.Output + "\n" + string.Join("\n", Events.allNations.Select(n => n.id + " " + n.name + " " + n.capital?.x + "," + n.capital?.y + " area " + n.area + " city " + n.capital?.city.name)));
    }
}
