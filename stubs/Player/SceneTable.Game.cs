// The scene table, scene 1, the game: its components and links (see SceneTable.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class SceneTable
{
    static void GameScene()
    {
        Persistent();
        // The session's listeners start before it, as the scene's execution order had them.
        Add(typeof(RichPresenceTimer), typeof(DoubleToggleManager));
        Add(typeof(Session), typeof(Map), typeof(Events), typeof(EventGiver), typeof(Inputs), typeof(AreaPainter),
            typeof(SetupUI), typeof(SetupNationView), typeof(SetupCityView), typeof(BottomCanvas),
            typeof(PauseManager), typeof(SpeedAdjust), typeof(GodModePanel), typeof(NationView), typeof(NationViewPanelButtons),
            typeof(NationActionsView), typeof(NationEconomyView), typeof(CityPopup), typeof(PopupCommands),
            typeof(HistoryLogManager), typeof(StatsManager), typeof(BonusManager), typeof(EconomyManager),
            typeof(NationDiplomacy), typeof(FlagGenerator), typeof(ModalFlagWindow),
            typeof(ModalNationSelect), typeof(ModalWorkshopShare), typeof(SettingsMenu));
        // The city marker prefab, in a parent that is off as a prefab is: copies are active.
        var cityShelf = new GameObject("Events.cityPrefab.parent");
        cityShelf.SetActive(false);
        var city = new GameObject("Events.cityPrefab").AddComponent<CityLogic>();
        city.transform.SetParent(cityShelf.transform, false);
        Link(Object.FindFirstObjectByType<Events>(), "cityPrefab", city.gameObject);
        var bonuses = Object.FindFirstObjectByType<BonusManager>();
        bonuses.StaticBonuses = new List<StaticBonusBase> { Asset<Bonus_Land>(), Asset<Bonus_Cities>(), Asset<Bonus_Cores>(),
            Asset<Bonus_Alliance>(), Asset<Bonus_MostlyDesert>(), Asset<Bonus_Puppet>(), Asset<Bonus_PuppetMaster>(), Asset<Bonus_Trade>() };
        bonuses.OptionalSpendatures = new List<SpendatureBase> { Asset<Spendature_CombatEfficiency>(), Asset<Spendature_RevoltSuppression>() };
        bonuses.EventBasedTemporaries = new List<TempBonusBase> { Asset<Temporary_NewNation>(), Asset<Temporary_RevoltSpawned>(),
            Asset<Temporary_MovedCapital>(), Asset<Temporary_WarReparationsLoser>(), Asset<Temporary_WarReparationsWinner>() };
        bonuses.RandomBasedTemporaries = new List<TempBonusBase> { Asset<Temporary_EconomicBoom>(), Asset<Temporary_EconomicSlump>(),
            Asset<Temporary_HarshWinters>(), Asset<Temporary_LoneWolf>(), Asset<Temporary_CityStateTourism>(), Asset<Temporary_PanicUnderStress>(),
            Asset<Temporary_ThrivingUnderStress>(), Asset<Temporary_WarMachine>(), Asset<Temporary_PuppetProblems>() };
        var economy = Object.FindFirstObjectByType<EconomyManager>();
        economy.cityCurve = Line(0, 1, 20, 0.5f);
        economy.tradeCurve = Line(0, 0, 8, 1);
        var palette = ScriptableObject.CreateInstance<SO_ColorScheme>();
        palette.colors = new List<Color> { Color.red, Color.white, new Color(0f, 0f, 1f), Color.yellow, new Color(0f, 0.5f, 0f), Color.black, new Color(0.5f, 0f, 0.5f) };
        var flags = Object.FindFirstObjectByType<FlagGenerator>();
        Link(flags, "flagBases", Blank(1).ToList());
        Link(flags, "icons", Blank(1).ToList());
        Link(flags, "colorSchemes", new List<SO_ColorScheme> { palette });
        Link(Object.FindFirstObjectByType<Map>(), "incomeMapGradient", new Gradient
        {
            colorKeys = new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.green, 1f) },
        });
    }

    static void GameLinks()
    {
        var inputs = Get<Inputs>();
        Link(inputs, "cameraMovement", Camera.main.gameObject.AddComponent<CameraFollowZoom>());
        Link(Get<NationActionsView>(), "clickActionsGroup", Field<UnityEngine.UI.ToggleGroup>(inputs, "leftClickPreventerToggles"));
        FlagLinks();
        var nationView = Get<NationView>();
        Link(nationView, "crownList", Blank(3));
        Under(Field<AllianceInfo>(nationView, "allianceInfo"), Field<GameObject>(nationView, "yesAllianceSection"));
        // The views' widgets sit in their panels, so a closed view's widgets are off.
        foreach (string widget in new[] { "goldInput", "goldEditAccept" }) Under(Field<Component>(nationView, widget), Field<GameObject>(nationView, "goldEditView"));
        Panel(nationView);
        Under(Field<Component>(Get<NationDiplomacy>(), "relationsText"), Field<GameObject>(nationView, "panelObject"));
        // The actions and economy panels open from the panel buttons, which hide without a selected nation.
        foreach (Component view in new Component[] { Get<NationActionsView>(), Get<NationEconomyView>() })
        {
            Panel(view);
            Under(Field<GameObject>(view, "panelObject").transform, Get<NationViewPanelButtons>().gameObject);
        }
        Panel(Get<ModalNationSelect>(), "_modalWindow");
        Panel(Get<ModalWorkshopShare>(), "_modalWindow");
        Panel(Get<GodModePanel>(), "_viewObject");
        Panel(Get<HistoryLogManager>(), "modalWindow");
        // A city marker's gold text sits in its gold background, which hides with the gold display.
        var cityMarker = Field<GameObject>(Get<Events>(), "cityPrefab").GetComponent<CityLogic>();
        Under(Field<Component>(cityMarker, "goldText"), Field<RectTransform>(cityMarker, "goldBackgroundRect").gameObject);
        var setupNationView = Get<SetupNationView>();
        Under(Field<AllianceInfo>(setupNationView, "allianceInfo"), Field<GameObject>(setupNationView, "allianceBox"));
        Panel(setupNationView, "nationViewGO");
        Panel(Get<SetupCityView>(), "cityView");
        Numbers((Get<SetupUI>(), "_yearInput"), (setupNationView, "goldInput"), (setupNationView, "bonusInput"), (nationView, "goldInput"),
            (Field<AllianceInfo>(setupNationView, "allianceInfo"), "unityInput"), (Field<AllianceInfo>(nationView, "allianceInfo"), "unityInput"));
        Field<GameObject>(setupNationView, "nationViewGO").SetActive(false);
        SetupLinks();
        SimulationLinks();
        CommonLinks();
    }

    /// <summary>The setup views' links: the map-click tools and modes share the click preventer group.</summary>
    static void SetupLinks()
    {
        var clickGroup = Field<UnityEngine.UI.ToggleGroup>(Get<Inputs>(), "leftClickPreventerToggles");
        foreach (string tool in new[] { "_spawnToggle", "_territoryToggle", "_spawnCitiesToggle", "_terrainToggle" }) Field<UnityEngine.UI.Toggle>(Get<SetupUI>(), tool).group = clickGroup;
        // The random setup's widgets sit in its view, the others in the scenario view.
        var setup = Get<SetupUI>();
        foreach (string widget in new[] { "_nationCountSlider", "_cityCountSlider", "_playRandomButton" }) Under(Field<Component>(setup, widget), Field<GameObject>(setup, "_randomSimulationView"));
        Panel(setup, "_scenarioView", "_randomSimulationView");
        foreach (string mode in new[] { "createJoinAllianceToggle", "addAllyToggle", "claimPuppetToggle", "addPuppetToggle", "annexToggle", "createWarToggle" }) Field<UnityEngine.UI.Toggle>(Get<SetupNationView>(), mode).group = clickGroup;
        foreach (var (slider, max, value) in new[] { ("_spawnSize", 10, 2), ("_territoryBrushSize", 50, 5), ("_terrainBrushSize", 50, 5) })
        {
            var brush = Field<UnityEngine.UI.Slider>(Get<SetupUI>(), slider);
            Range(brush, 1, max);
            brush.value = value;
        }
    }

    /// <summary>The flag window, in its modal panel: one painter, its flag area, the tool group (brush first) and the brush sizes;
    /// the packs view's pack widgets in its left panel, its flag widgets in its right.</summary>
    static void FlagLinks()
    {
        var window = Get<ModalFlagWindow>();
        var painter = Field<ModalFlagPainter>(window, "painter");
        var defaultFlags = Field<ModalFlagDefaultFlags>(window, "defaultFlags");
        Object.Destroy(Field<ModalFlagPainter>(defaultFlags, "painter").transform.parent.gameObject);
        Link(defaultFlags, "painter", painter);
        foreach (string widget in new[] { "groupListContent", "groupToggleGroup", "selectedGroupTitle", "flagCountText", "unsavedChangesText",
            "newGroupBtn", "saveGroupBtn", "revertChangesBtn", "deleteGroupBtn", "shareGroupBtn" }) Under(Field<Component>(defaultFlags, widget), Field<GameObject>(defaultFlags, "leftPanel"));
        foreach (string widget in new[] { "previewImage", "applyFlagButton", "search", "flagListContent", "flagToggleGroup", "addFlagBtn", "removeFlagBtn" })
            Under(Field<Component>(defaultFlags, widget), Field<GameObject>(defaultFlags, "rightPanel"));
        var flagImage = Field<UnityEngine.UI.Image>(painter, "flagImage");
        flagImage.rectTransform.sizeDelta = new Vector2(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT);
        Link(flagImage.gameObject.AddComponent<FlagPainterFlag>(), "flagPainterModal", painter);
        var tools = painter.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
        foreach (string tool in new[] { "brushToggle", "eraserToggle", "bucketToggle", "pipetteToggle" })
            Field<UnityEngine.UI.Toggle>(painter, tool).group = tools;
        Field<UnityEngine.UI.Toggle>(painter, "brushToggle").isOn = true;
        var brushSize = Field<UnityEngine.UI.Slider>(painter, "brushSizeSlider");
        Range(brushSize, 1, 9);
        brushSize.value = 2;
        Panel(window, "modalWindow");
    }

    /// <summary>The running game's links: god mode tools share the click preventer group, the god mode
    /// sliders' ranges; the pause menu holds its buttons and opens the settings panel (hidden, with
    /// the menu scene's slider ranges); the font library's outline materials that the history rows name.</summary>
    static void SimulationLinks()
    {
        var clickGroup = Field<UnityEngine.UI.ToggleGroup>(Get<Inputs>(), "leftClickPreventerToggles");
        foreach (string tool in new[] { "_t_spawnNations", "_t_editTerritory", "_t_spawnCities", "_t_editTerrain" }) Field<UnityEngine.UI.Toggle>(Get<GodModePanel>(), tool).group = clickGroup;
        foreach (var (slider, min, max, value) in new[] { ("_spawnSize", 1, 10, 2), ("_t_territorySlider", 1, 50, 5), ("_t_terrainSlider", 1, 50, 5), ("_wai_allianceSize", 2, 21, 10) })
        {
            var s = Field<UnityEngine.UI.Slider>(Get<GodModePanel>(), slider);
            Range(s, min, max);
            s.value = value;
        }
        var pause = Get<PauseManager>();
        foreach (Component widget in new Component[] { pause.resume, pause.save, pause.settings, pause.controls, pause.restart, pause.quit,
            Field<UnityEngine.UI.Toggle>(pause, "saveHistoryToggle") }) Under(widget, pause.menu);
        pause.menu.SetActive(false);
        var settings = Get<SettingsMenu>();
        SettingsRanges(settings);
        Link(pause, "settingsMenu", settings.gameObject);
        settings.gameObject.SetActive(false);
        var fonts = Get<FontManager>().baseFontFamily;
        Material Outline(string name) { var m = (Material)Activator.CreateInstance(typeof(Material), true); m.name = name; return m; }
        fonts.basicTextMaterialOutlineBlack ??= Outline("OutlineBlack");
        fonts.pixelTextMaterialOutlineBlack ??= Outline("PixelOutlineBlack");
    }
}
