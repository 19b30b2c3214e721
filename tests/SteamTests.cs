/*
 * xUnit tests that drive the game with scripted input commands through GameRun and check its
 * Steam-side results. They cover Workshop publishing and updating of a custom map and a scenario,
 * a custom-map play count and achievement written to a local stats.json, and the Steam and Discord
 * presence lines in the run's output. DataFolder prepares one data directory, so the two GameRun
 * sessions in the first test share it and the second session sees what the first one published.
 * Publish builds the command list for a submission, and Titles reads the published titles back in
 * sorted order. Each test ends by requiring Engine.errors to be zero.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SteamTests
{
    /// <summary>
    /// Each page prefix ends with a dot, so a control path can be appended directly, as in NewGame
    /// + "showcase.playButton".
    /// </summary>
    const string NewGame = "ListingPage_NewGame.", Scenarios = "ListingPage_Scenarios.", Confirm = "click ModalWindowPanel.confirmButton";

    /// <summary>A data folder with the custom map Island (and whatever the Steam folder is given).</summary>
    static string DataFolder(string stats = null)
    {
        string dir = GameRun.NewDataFolder();
        Directory.CreateDirectory(Path.Combine(dir, "Custom Maps"));
        // Copying the bundled Continents image under a new name gives the map list one custom map,
        // Island, without needing a map file of its own.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "DefaultMaps", "Continents.png"), Path.Combine(dir, "Custom Maps", "Island.png"));
        // The steam folder and stats.json are created only when stats JSON is passed in, and that
        // JSON becomes the starting stats the game reads and updates.
        if (stats != null) Directory.CreateDirectory(Path.Combine(dir, "steam"));
        if (stats != null) File.WriteAllText(Path.Combine(dir, "steam", "stats.json"), stats);
        return dir;
    }

    /// <summary>Publishes the selected row of a page from its Workshop view with this title.</summary>
    static string[] Publish(string page, string title, params string[] before) => before.Concat(new[] { "type " + page + "showcase.itemTitleInput " + title,
        "click " + page + "showcase.publishButton", Confirm, "wait 2" }).ToArray();

    /// <summary>
    /// Sorting the titles lets the assertions compare them without depending on the order in which
    /// items were published.
    /// </summary>
    static string[] Titles() => SteamWorkshop.publishedWorkshopItems.Select(i => i.m_rgchTitle).OrderBy(t => t).ToArray();

    [Fact]
    public void AMapAndAScenarioArePublishedListedAndUpdated()
    {
        string dir = DataFolder();
        using (var run = new GameRun(0, dir))
        {
            run.Do("wait 1", "click MainMenu.newGameTgl", "wait 1", "click " + NewGame + "mapRowPrefab(Clone).selfToggle#2",
                "click " + NewGame + "showcase.openWorkshopPageButton", Confirm);
            // Before the first publish no item exists yet, so the update button is absent.
            Assert.Null(Player.Find(NewGame + "showcase.updateButton"));
            run.Do("type " + NewGame + "showcase.itemTitleInput ab", "click " + NewGame + "showcase.publishButton");
            // A two-letter title is rejected with the short-title alert and nothing is published,
            // which the single title checked at 45 confirms.
            Assert.Equal(LocalizationSystem.Localize("menu_ws_item_title_short_h"), GameRun.Text("ModalAlertPanel._titleText"));
            run.Do(Publish(NewGame, "My Island", "type " + NewGame + "showcase.itemDescriptionInput An island", "click " + NewGame + "showcase.fantasyTag"));
            Assert.Equal("Submitted", GameRun.Text("ModalAlertPanel._titleText"));
            Assert.Equal(new[] { "My Island" }, Titles());
            // The first item's folder, steam/workshop/1, holds the map image named after the
            // item's title.
            Assert.True(File.Exists(run.File("steam", "workshop", "1", "My Island.png")));
            // A custom scenario made in the scenario editor: two nations on the default map, saved as Atlantis.
            run.Do("click " + NewGame + "mapRowPrefab(Clone).selfToggle#1", "click " + NewGame + "showcase.playButton", "wait 2", Confirm,
                "click SetupUI._spawnToggle", "tap 30 30", "wait 1", "tap 80 50", "wait 1", "click SetupUI._saveScenarioButton",
                "type ModalInputPanel._inputField Atlantis", "click ModalInputPanel._confirmButton", "wait 1");
            Assert.Equal(0, Engine.errors);
        }
        // A fresh run on the same folder must list the published map back as a Workshop row.
        using (var run = new GameRun(0, dir))
        {
            run.Do("wait 1", "click MainMenu.newGameTgl", "wait 1");
            // Single fails unless exactly one listed row comes from the Workshop.
            MenuListRow mine = Object.FindObjectsByType<MenuListRow>(FindObjectsSortMode.None).Single(r => r.collection.dataSource == DataSource.Workshop);
            Assert.Equal(("My Island", DataType.Map), (mine.collection.filename, mine.collection.dataType));
            // Choosing entry 0 in the created-items dropdown loads the existing item, so its saved
            // fantasy tag shows as set.
            run.Do("click " + NewGame + "mapRowPrefab(Clone).selfToggle#2", "click " + NewGame + "showcase.openWorkshopPageButton",
                "click " + NewGame + "showcase.updateButton", "choose " + NewGame + "showcase.createdItemsDropdown 0");
            Assert.True(Player.Find(NewGame + "showcase.fantasyTag").GetComponent<UnityEngine.UI.Toggle>().isOn);
            run.Do(Publish(NewGame, "Big Island"));
            // The update renamed item 1 rather than adding a new item, so there is still exactly
            // one title.
            Assert.Equal(new[] { "Big Island" }, Titles());

            run.Do("click MainMenu.scenariosTgl", "wait 1", "click " + Scenarios + "mapRowPrefab(Clone).selfToggle",
                "click " + Scenarios + "showcase.openWorkshopPageButton");
            // The title names the uploaded file, so a slash in it is left out.
            run.Do(Publish(Scenarios, "Atlantis/Rising"));
            Assert.Equal("Submitted", GameRun.Text("ModalAlertPanel._titleText"));
            Assert.Equal(new[] { "AtlantisRising", "Big Island" }, Titles());
            // The ordinal sort puts the upper-case "Preview.jpg" before "flags.png".
            Assert.Equal(new[] { "AtlantisRising.aoc", "Preview.jpg", "flags.png" },
                Directory.GetFiles(run.File("steam", "workshop", "2")).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal(0, Engine.errors);
        }
    }

    [Fact]
    public void PlayingACustomMapCountsAndUnlocksItsAchievement()
    {
        // The stats start with two custom-map plays, so one more play must bring the count to 3.
        using var run = new GameRun(0, DataFolder("{\"stats\": {\"map_custom_plays\": 2}, \"achievements\": {}}"));
        run.Do("wait 1", "click MainMenu.newGameTgl", "wait 1", "click " + NewGame + "mapRowPrefab(Clone).selfToggle#2", "click " + NewGame + "showcase.playButton",
            "wait 2", "click ModalWindowPanel.declineButton", "slide SetupUI._nationCountSlider 4", "click SetupUI._playRandomButton", "wait 1");
        JObject stats = JObject.Parse(File.ReadAllText(run.File("steam", "stats.json")));
        // The count is read back from the same stats.json, which shows the game wrote the new
        // value to disk.
        Assert.Equal(3, (int)stats["stats"]["map_custom_plays"]);
        Assert.True((bool)stats["achievements"]["ACH_PlayCustomMap"]);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TheMenuAndARunningGameShowTheirPresence()
    {
        using var run = new GameRun();
        run.Do("wait 1");
        Assert.Contains("[Steam] rich presence steam_display=#Status_AtMainMenu", run.Output);
        Assert.Contains("[Discord] activity details=At the Main Menu", run.Output);
        run.RandomWorld(4, 3).Do("wait 11");
        Assert.Contains("[Steam] rich presence steam_display=#Status_SimulatingWorldInTheYearX", run.Output);
        // The last presence, sent 10 s into a world that starts in year 1 and ages a year in 6 s:
        // Steam's and Discord's year are 2, and the leader is one of the game's nations.
        var last = Regex.Matches(run.Output, @"rich presence currentYear=(\d+)\n.*\n\[Discord\] activity details=Simulating a World in (\d+) state=(.+) is in the lead!").Last();
        // The pattern requires exactly one line between Steam's currentYear line and the Discord
        // line, and Last takes the newest pair, so a missing match fails the test.
        Assert.Equal(("2", "2"), (last.Groups[1].Value, last.Groups[2].Value));
        // The leader named by Discord must be one of the nations in the running world.
        Assert.Contains(last.Groups[3].Value, Events.allNations.Select(n => n.name));
        Assert.Equal(0, Engine.errors);
    }
}
