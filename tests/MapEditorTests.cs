/*
 * Drives the terrain editor from the main menu: map size limits, painting with each tool, saving a
 * map as PNG, and reopening and playing a custom map. NewMap and the tests walk the menu with
 * player commands. They then read the static TerrainEditor.grid through At, and the land count
 * from TerrainEditor.Instance. The saved PNG is checked pixel by pixel against MapUtils' terrain
 * colours in both directions.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapEditorTests
{
    /// <summary>
    /// Opens the editor setup, sets both size sliders and starts the map.
    /// </summary>
    static GameRun NewMap(int width, int height) => new GameRun().Do("click MainMenu.newGameTgl", "click ListingPage_NewGame.createNewMapButton",
        "wait 2", "slide MapEditorSetup.widthSlider " + width, "slide MapEditorSetup.heightSlider " + height, "click MapEditorSetup.startMapButton", "wait 3");

    static Terrain At(int x, int y) => TerrainEditor.grid.GetValue(x, y);

    static Slider SliderOf(string name) => Player.Find(name).GetComponent<Slider>();

    [Fact]
    public void NewMapFromTheMenuIsEmptyWaterWithinTheSizeLimits()
    {
        using var run = new GameRun().Do("click MainMenu.newGameTgl", "click ListingPage_NewGame.createNewMapButton", "wait 2",
            "slide MapEditorSetup.widthSlider 1600");
        // 1600 is clamped to the width slider's top of 800.
        Assert.Equal(800, SliderOf("MapEditorSetup.widthSlider").value);
        // Each slider's top depends on the other: height may reach 450 at width 800, and width may
        // reach 1500 at height 100.
        Assert.Equal(450, SliderOf("MapEditorSetup.heightSlider").maxValue);
        run.Do("slide MapEditorSetup.heightSlider 100");
        Assert.Equal(1500, SliderOf("MapEditorSetup.widthSlider").maxValue);
        run.Do("slide MapEditorSetup.widthSlider 120", "click MapEditorSetup.startMapButton", "wait 1");
        // The editor runs as build scene 2.
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Equal((120, 100), (TerrainEditor.grid.width, TerrainEditor.grid.height));
        Assert.True(TerrainEditor.grid.GetMatrix().Cast<Terrain>().All(t => t == Terrain.Water));
        Assert.Contains("#Status_PaintingMap", run.Output);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void EachTerrainPaintsWithBrushAndBucketAndTheSavedPngHoldsTheGrid()
    {
        using var run = NewMap(100, 60).Do("click TerrainEditor.forestTgl", "tap 50 30");
        Assert.Equal(Terrain.Water, At(50, 30));                      // the smart brush keeps terrain off the sea
        run.Do("click TerrainEditor.landTgl", "drag 10 10 40 10");
        // The drag leaves 35 by 5 land tiles; plain z must leave them, and only ctrl+z undoes the
        // drag.
        Assert.Equal(35 * 5, TerrainEditor.Instance.LandCount);
        run.Do("key z");
        Assert.Equal(35 * 5, TerrainEditor.Instance.LandCount);
        run.Do("key ctrl+z");
        Assert.Equal(0, TerrainEditor.Instance.LandCount);
        run.Do("click MapEditorHandler.saveBtn");
        Assert.Contains("saveBtn is not interactable", run.Output);  // fewer than 2500 land tiles
        // A bucket fill at (0,0) followed by Undo leaves no land.
        run.Do("click TerrainEditor.bucketTgl", "tap 0 0", "click TerrainEditor.undoButton");
        Assert.Equal(0, TerrainEditor.Instance.LandCount);
        run.Do("tap 0 0");
        // Filling again turns all 100 by 60 = 6000 tiles to land.
        Assert.Equal(6000, TerrainEditor.Instance.LandCount);
        string[] toggles = { "forest", "hills", "grassland", "desert", "tundra", "mountains", "water" };
        Terrain[] terrains = { Terrain.Forest, Terrain.Hill, Terrain.Grassland, Terrain.Desert, Terrain.Tundra, Terrain.Mountain, Terrain.Water };
        // Taps 10 apart along row 30, from x 10 to 70, keep each terrain on its own tiles; the
        // last tap, water, leaves a patch at (70,30).
        for (int i = 0; i < toggles.Length; i++)
        {
            run.Do("click TerrainEditor." + toggles[i] + "Tgl", $"tap {10 + 10 * i} 30");
            Assert.Equal(terrains[i], At(10 + 10 * i, 30));
            // Each toggle's tooltip starts with its localized text.
            Assert.StartsWith(LocalizationSystem.Localize("terrain_" + toggles[i] + "_tooltip"), Player.Find("TerrainEditor." + toggles[i] + "Tgl").GetComponent<TooltipTrigger>().content);
        }
        // After the seven taps, the land count is 50 below the full 6000.
        Assert.Equal(6000 - 2 * 25, TerrainEditor.Instance.LandCount);
        // With the smart brush on, a crossing tapped on land leaves land.
        run.Do("click TerrainEditor.crossingTgl", "tap 50 50");
        Assert.Equal(Terrain.Land, At(50, 50));
        // With the smart brush off, the crossing goes down at (50,50); the bucket at (70,30) then
        // fills the water left by the loop's last tap.
        run.Do("click TerrainEditor.smartBrushToggle", "tap 50 50", "slide TerrainEditor.brushSlider 1", "click TerrainEditor.bucketTgl", "tap 70 30");
        Assert.Equal(Terrain.Crossing, At(50, 50));
        Assert.Equal(Terrain.Crossing, At(72, 32));                   // the bucket filled the whole water square
        run.Do("click TerrainEditor.brushTgl", "click TerrainEditor.desertTgl", "tap 90 50", "click TerrainEditor.beautifulColorsTgl");
        // At brush size 1 the desert tap changes only (90,50), and its neighbours stay land; the
        // colour toggle leaves the grid alone.
        Assert.Equal(new[] { Terrain.Land, Terrain.Desert, Terrain.Land }, new[] { At(89, 50), At(90, 50), At(91, 50) });

        // Copied before saving, so the file is compared with the grid as it was painted.
        Terrain[,] painted = (Terrain[,])TerrainEditor.grid.GetMatrix().Clone();
        run.Do("click MapEditorHandler.saveBtn", "type ModalInputPanel._inputField Painted", "wait 2", "list mapRowPrefab");
        Assert.Contains("title: Painted", run.Output);
        var png = new Texture2D(1, 1);
        png.LoadImage(File.ReadAllBytes(run.File("Custom Maps", "Painted.png")));
        Assert.Equal((100, 60), (png.width, png.height));
        for (int x = 0; x < 100; x++)
        {
            for (int y = 0; y < 60; y++)
            {
                // Each pixel has the colour of its tile, and that colour maps back to the same
                // terrain.
                Assert.Equal(MapUtils.GetTerrainImageColor(painted[x, y]), png.GetPixel(x, y));
                Assert.Equal(painted[x, y], MapUtils.GetLandType(png.GetPixel(x, y)));
            }
        }
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void ACustomMapReopensWithItsTerrainQuitsToTheMenuAndPlays()
    {
        // Pixel i goes to x = i % 80, y = i / 80, which matches SetPixels' row order from the
        // bottom.
        var tex = new Texture2D(80, 50);
        tex.SetPixels(Enumerable.Range(0, 80 * 50).Select(i => (x: i % 80, y: i / 80))         // an island with a sea border, hills in the east
            .Select(p => MapUtils.GetTerrainImageColor(p.x < 1 || p.x >= 70 || p.y < 1 || p.y >= 49 ? Terrain.Water : p.x < 60 ? Terrain.Land : Terrain.Hill)).ToArray());
        // The PNG goes into the folder before the run starts, so the menu lists it as a custom
        // map.
        string data = GameRun.NewDataFolder();
        Directory.CreateDirectory(Path.Combine(data, "Custom Maps"));
        File.WriteAllBytes(Path.Combine(data, "Custom Maps", "Halves.png"), tex.EncodeToPNG());
        using var run = new GameRun(0, data);
        // #2 is the second row, after the built-in Continents.
        run.Do("click MainMenu.newGameTgl", "click ListingPage_NewGame.mapRowPrefab(Clone).selfToggle#2", "click ListingPage_NewGame.showcase.editButton", "wait 2");
        Assert.Equal((80, 50), (TerrainEditor.grid.width, TerrainEditor.grid.height));
        Assert.Equal((Terrain.Water, Terrain.Land, Terrain.Hill, Terrain.Water), (At(0, 0), At(1, 1), At(65, 48), At(70, 20)));
        // The land count includes hills: columns 1 to 69 and rows 1 to 48 make 69 x 48 tiles.
        Assert.Equal(69 * 48, TerrainEditor.Instance.LandCount);
        run.Do("click MapEditorHandler.quitBtn", "click ModalWindowPanel.confirmButton", "wait 2");
        // Quitting with confirm returns to the menu, scene 0.
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        run.Do("click ListingPage_NewGame.mapRowPrefab(Clone).selfToggle#2", "click ListingPage_NewGame.showcase.playButton", "wait 2",
            "click ModalWindowPanel.declineButton", "slide SetupUI._nationCountSlider 4", "slide SetupUI._cityCountSlider 2", "click SetupUI._playRandomButton", "wait 1");
        // Played from the menu, the map keeps its 80 by 50 size and the setup's four nations.
        Assert.Equal((80, 50), (Map.grid.width, Map.grid.height));
        Assert.Equal(4, Events.activeNations.Count);
        Assert.Equal(0, Engine.errors);
    }
}
