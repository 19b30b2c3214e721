/*
 * The setup and editor state. Enter raises setupStateStarted, subscribes the two play handlers to
 * ActionService, initializes the setup views, and then either starts scenario editing directly or
 * asks the player to choose a setup method. Each frame it updates the setup views and redraws the
 * map late. Both handlers finish by changing to the active-game state, which runs Exit, and Exit
 * removes the subscriptions and disables the views.
 */
using UnityEngine;

public class State_Setup : BaseState
{
    public State_Setup(Session stateMachine) : base("State_Setup", stateMachine) { }
    public override void Enter()
    {
        base.Enter();
        Session.Instance.SetupStateStarted();

        // Each Enter adds one subscription that Exit removes, so the handlers fire only while this
        // state is current.
        ActionService.randomSetupPlay += PlayRandomSetup;
        ActionService.scenarioSetupPlay += PlayScenario;

        MySingleton<SetupUI>.Instance.InitializeSetupUI();
        MySingleton<SetupNationView>.Instance.InitNationViewUI();
        MySingleton<SetupCityView>.Instance.InitCityViewUI();

        // Initialize in the Editor
        if (Settings.initState == SimStartState.EditScenario)
        {
            // Editor mode skips the choice dialog entirely.
            MySingleton<SetupUI>.Instance.BeginScenarioSetup();
            return;
        }

        // The three buttons start scenario setup, start random setup, or fade to scene 0 to quit.
        MySingleton<ModalWindowPanel>.Instance.Show(
        LocalizationSystem.Localize("setup_method"),
        null,
        LocalizationSystem.Localize("setup_advice"),
        "setup_create_scenario",
        "setup_randomize_world",
        "quit",
        () =>
        {
            MySingleton<SetupUI>.Instance.BeginScenarioSetup();
        },
        () =>
        {
            MySingleton<SetupUI>.Instance.BeginRandomSetup();
        },
        () =>
        {
            MySingleton<FadeCanvas>.Instance.FadeToScene(0);
        }, false);
    }

    public override void Exit()
    {
        base.Exit();

        ActionService.randomSetupPlay -= PlayRandomSetup;
        ActionService.scenarioSetupPlay -= PlayScenario;
        MySingleton<SetupUI>.Instance.DisableSetupViews();
        MySingleton<SetupNationView>.Instance.DisableNationViewUI();
        MySingleton<SetupCityView>.Instance.DisableCityViewUI();
        MySingleton<SetupUI>.Instance.CloseAnySetupUI();
    }

    public override void LateUpdateLogic()
    {
        base.LateUpdateLogic();

        // Update map
        MySingleton<Map>.Instance.LateUpdateMap();
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();

        MySingleton<SetupUI>.Instance.UpdateSetupUI();
        MySingleton<SetupNationView>.Instance.UpdateNationViewUI();
        MySingleton<SetupCityView>.Instance.UpdateCityViewUI();
    }

    void PlayScenario()
    {
        // Change terrain to land
        MySingleton<AreaPainter>.Instance.SetNewTerrain(Terrain.Land, false);

        // Pausing before the switch makes the active game start paused, so its Enter does not fade
        // music in.
        MySingleton<PauseManager>.Instance.PauseGame();

        MySingleton<Events>.Instance.GetAchievementStats(false, false);

        MySingleton<ModalAlertPanel>.Instance.Show("", LocalizationSystem.Localize("press_space",
        "<sprite name=space>"), false, 5f);

        // Start the simulation state
        stateMachine.ChangeState(((Session)stateMachine).activeGameState);
    }

    /// <summary>
    /// Unlike PlayScenario, this path does not pause, so the active game can start running and fade
    /// in music immediately.
    /// </summary>
    void PlayRandomSetup()
    {
        // Create random state
        MySingleton<Events>.Instance.SpawnRandomNationsAndCities();

        // Passes the flags (false, true), whereas the scenario path passes (false, false).
        MySingleton<Events>.Instance.GetAchievementStats(false, true);

        // Start the simulation state
        stateMachine.ChangeState(((Session)stateMachine).activeGameState);
    }
}
