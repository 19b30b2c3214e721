/*
 * The running-simulation state. Enter resets the area painter, closes setup UI, shows the bottom
 * canvas, has the nation views follow changes, clears the selection, rechecks bonuses, marks the
 * game active, sets up ranks, enables input, and fades music in if the game is not paused. Each
 * unpaused frame advances in-game time and runs events, stats and bonus updates. LateUpdate ends
 * wars and updates the map even while paused, and Space toggles pause.
 */
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class State_ActiveGame : BaseState
{
    public State_ActiveGame(Session stateMachine) : base("State_ActiveGame", stateMachine) { }

    /// <summary>
    /// A per-instance field, and Session creates this state once, so the unlock below is attempted
    /// at most once per Session.
    /// </summary>
    private bool thousandYearsReached = false; // Track if the in-game time reached the achievement threshold

    public override void Enter()
    {
        base.Enter();

        Session.Instance.ActiveStateStarted();
        MySingleton<AreaPainter>.Instance.spawnSize = 2;
        MySingleton<AreaPainter>.Instance.SetNewTerrain(Terrain.Land, false);
        MySingleton<AreaPainter>.Instance.ClearMaskTerrain();

        MySingleton<SetupUI>.Instance.CloseAnySetupUI();

        MySingleton<BottomCanvas>.Instance.bottomCanvas.enabled = true;

        MySingleton<NationView>.Instance.FollowNationChanges();
        MySingleton<NationActionsView>.Instance.FollowNationChanges();
        MySingleton<NationViewPanelButtons>.Instance.FollowNationChanges();
        MySingleton<NationEconomyView>.Instance.FollowNationChanges();

        // Clearing the selection raises selectedNationChanged with null.
        Session.Instance.SetSelectedNation(null);
        MySingleton<BonusManager>.Instance.CheckBonusForAll();

        // From here on, Session.DisplayCrossings and DisplayTerrain follow Settings.
        Session.Instance.activeStateOn = true;
        MySingleton<Map>.Instance.SetupRanks();

        MySingleton<Inputs>.Instance.EnableInputs();

        // MUSIC
        if (Session.Instance.gamePaused == false)
        {
            // musicStarted records that the fade began. It stays false when this state is entered
            // paused, as the save and scenario paths do.
            MySingleton<MusicStarter>.Instance.FadeMusicIn(3f);
            Session.Instance.musicStarted = true;
        }

        // SteamStats
        MySingletonPersistent<SteamStatsManager>.Instance?.SaveStatsOnSimulationStart();
    }

    public void SaveStatsOnSimulationStart()
    {
    }

    public override void Exit()
    {
        base.Exit();
    }

    public override void LateUpdateLogic()
    {
        base.LateUpdateLogic();

        // Runs every frame, including while paused.
        MySingleton<Events>.Instance.EndWars();

        // Update map
        MySingleton<Map>.Instance.LateUpdateMap();
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();

        if (Session.Instance.gamePaused == false)
        {
            // deltaTime is scaled, so at 2x gameSpeed the in-game time advances two seconds per
            // real second.
            MySingleton<Events>.Instance.inGameTime += UnityEngine.Time.deltaTime;

            // Check if the in-game time has reached the achievement threshold
            if (thousandYearsReached == false && MySingleton<Events>.Instance.inGameTime >= 3000f)
            {
                // The flag makes the achievement check fire only the first time the threshold is
                // crossed.
                thousandYearsReached = true;
                // Unlock Achiev
                MySingletonPersistent<SteamStatsManager>.Instance?.UnlockAchievement(SteamStatsManager.achievementNames.Simulate500Years, true, false);
            }
            
            MySingleton<Events>.Instance.MakeMoves();
            MySingleton<StatsManager>.Instance.UpdateLoop();
            MySingleton<BonusManager>.Instance.UpdateLoop();
        }

        // If we press space, toggle pause
        if (Keyboard.current != null && Keyboard.current.spaceKey.wasPressedThisFrame)
        {
            // The key is checked outside the pause guard so that Space can also resume.
            // Keyboard.current is null when no keyboard is present.
            MySingleton<PauseManager>.Instance.TogglePause();
        }

    }
}
