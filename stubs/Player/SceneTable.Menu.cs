// The scene table, scene 0, the main menu: its components and links (see SceneTable.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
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
        loadGame.listType = ListingPage.ListType.Saves;
        scenarios.listType = ListingPage.ListType.Scenarios;
        SettingsMenu settings = Add<SettingsMenu>();
        Add(typeof(BackgroundManager), typeof(MenuDataManager), typeof(ModalRandomNames), typeof(CanvasSize));
        foreach (ListingPage page in new[] { newGame, loadGame, scenarios })
        {
            Link(Child<DataShowcase>(page, "showcase"), "mapSprites", Blank(3));
        }
        Link(menu, "newGameView", newGame.transform);
        Link(menu, "loadGameView", loadGame.transform);
        Link(menu, "scenariosView", scenarios.transform);
        Link(menu, "settingsView", settings.transform);
    }

    static void MainMenuLinks()
    {
        var menu = Get<MainMenu>();
        // The five tabs are one group that starts with none on; Load Game and Scenarios open once
        // their lists have loaded.
        var tabs = new GameObject("MainMenu.tabs").AddComponent<ToggleGroup>();
        tabs.allowSwitchOff = true;
        foreach (string tab in new[] { "newGameTgl", "loadGameTgl", "scenariosTgl", "settingsTgl", "creditsTgl" }) Field<Toggle>(menu, tab).group = tabs;
        Field<Toggle>(menu, "loadGameTgl").interactable = Field<Toggle>(menu, "scenariosTgl").interactable = false;
        // The pages wait below the screen, where the first one shown rises from.
        foreach (string view in new[] { "newGameView", "loadGameView", "scenariosView", "settingsView", "creditsView" }) Field<RectTransform>(menu, view).anchoredPosition = new Vector2(0, -100);
        // The tab toggles that the listing pages switch are the menu's own.
        Link(Get<ListingPage_LoadGame>(), "loadGameMainTgl", Field<Toggle>(menu, "loadGameTgl"));
        Link(Get<ListingPage_LoadGame>(), "newGameMainTgl", Field<Toggle>(menu, "newGameTgl"));
        Link(Get<ListingPage_Scenarios>(), "scenariosMainTgl", Field<Toggle>(menu, "scenariosTgl"));
        Link(Get<ListingPage_Scenarios>(), "newGameMainTgl", Field<Toggle>(menu, "newGameTgl"));
        // The language box: a button for each language, each calling ChangeLanguage with its name.
        var box = Field<RectTransform>(menu, "languageView");
        foreach (string language in Enum.GetNames(typeof(LocalizationSystem.Language)))
        {
            Button button = language == "English" ? Field<Button>(menu, "englishButton") : new GameObject("MainMenu." + language.ToLower() + "Button").AddComponent<Button>();
            button.transform.SetParent(box, false);
            button.onClick.AddListener(() => menu.ChangeLanguage(language));
        }
        SettingsRanges(Get<SettingsMenu>());
        var names = Get<ModalRandomNames>();
        foreach (string widget in new[] { "prefixes", "suffixes", "fullNames", "allianceNames", "confirmButton", "declineButton" })
        {
            Under(Field<Component>(names, widget), Field<Transform>(names, "modalWindow").gameObject);
        }
        foreach (DataShowcase showcase in Object.FindObjectsByType<DataShowcase>(FindObjectsSortMode.None))
        {
            foreach (string toggle in new[] { "presetDiplomacyAlliances", "presetDiplomacyPuppets", "presetDiplomacyWars" })
            {
                Under(Field<Toggle>(showcase, toggle), Field<GameObject>(showcase, "presetDiplomacy"));
            }
        }
        CommonLinks();
    }
}
