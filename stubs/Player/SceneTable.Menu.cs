// The scene table, scene 0, the main menu: its components and links (see SceneTable.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class SceneTable
{
    static void MainMenuScene()
    {
        Persistent();
        MainMenu menu = Add<MainMenu>();
        ListingPage newGame = Add<ListingPage_NewGame>();
        ListingPage loadGame = Add<ListingPage_LoadGame>();
        ListingPage scenarios = Add<ListingPage_Scenarios>();
        SettingsMenu settings = Add<SettingsMenu>();
        Add(typeof(BackgroundManager), typeof(MenuDataManager), typeof(ModalRandomNames));
        foreach (ListingPage page in new[] { newGame, loadGame, scenarios })
        {
            Link(Child<DataShowcase>(page, "showcase"), "mapSprites", Blank(3));
        }
        Link(menu, "newGameView", newGame.transform);
        Link(menu, "loadGameView", loadGame.transform);
        Link(menu, "scenariosView", scenarios.transform);
        Link(menu, "settingsView", settings.transform);
    }

}
