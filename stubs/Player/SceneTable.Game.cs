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
        Add(typeof(Session), typeof(Map), typeof(Events), typeof(EventGiver), typeof(Inputs), typeof(AreaPainter),
            typeof(SetupUI), typeof(SetupNationView), typeof(SetupCityView), typeof(SetupWar), typeof(BottomCanvas),
            typeof(PauseManager), typeof(SpeedAdjust), typeof(GodModePanel), typeof(NationView), typeof(NationViewPanelButtons),
            typeof(NationActionsView), typeof(NationEconomyView), typeof(CityPopup), typeof(PopupCommands),
            typeof(HistoryLogManager), typeof(StatsManager), typeof(BonusManager), typeof(EconomyManager),
            typeof(DoubleToggleManager), typeof(NationDiplomacy), typeof(FlagGenerator), typeof(ModalFlagWindow),
            typeof(ModalNationSelect), typeof(ModalWorkshopShare),
            typeof(RichPresenceTimer), typeof(SettingsMenu));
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
        var window = Get<ModalFlagWindow>();
        Link(Field<ModalFlagDefaultFlags>(window, "defaultFlags"), "painter", Field<ModalFlagPainter>(window, "painter"));
        var nationView = Get<NationView>();
        Under(Field<AllianceInfo>(nationView, "allianceInfo"), Field<GameObject>(nationView, "yesAllianceSection"));
        Under(Field<GameObject>(nationView, "yesAllianceSection").transform, Field<GameObject>(nationView, "panelObject"));
        var setupNationView = Get<SetupNationView>();
        Under(Field<AllianceInfo>(setupNationView, "allianceInfo"), Field<GameObject>(setupNationView, "allianceBox"));
        Under(Field<GameObject>(setupNationView, "allianceBox").transform, Field<GameObject>(setupNationView, "nationViewGO"));
    }

}
