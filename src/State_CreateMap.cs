/*
 * A transient first state that builds the map according to Settings.initState and then, still
 * inside Enter, changes to the setup or active-game state. Because ChangeState calls Exit on this
 * state before entering the next one, Exit runs during Enter: it clears the LandTile flag, fades
 * the screen in and applies saved audio levels. Its per-frame methods do nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class State_CreateMap : BaseState
{
    public State_CreateMap(Session stateMachine) : base("State_CreateMap", stateMachine) { }
    public override void Enter()
    {
        base.Enter();

        // Set only while the map is created here, and cleared again in Exit.
        LandTile._insertDelegatesDuringSafetyCheck = true;

        MySingleton<BottomCanvas>.Instance.bottomCanvas.enabled = false;

        Session.Instance.gameSpeed = 1f;

        // An undefined start mode falls back to the map's editorStartState.
        if (Settings.initState == SimStartState.Undefined)
            Settings.initState = MySingleton<Map>.Instance.editorStartState;

        BaseState nextState;
        switch (Settings.initState)
        {
            case SimStartState.PlayEmptyMap:
                MySingleton<Map>.Instance.CreateEmptyMap();
                nextState = ((Session)stateMachine).setupState;
                break;
            // The save and scenario paths differ only in the first argument to
            // GetAchievementStats. Both pause first, so the active game begins paused with the
            // space prompt shown.
            case SimStartState.PlaySave:
                MySingleton<PauseManager>.Instance.PauseGame();
                MySingleton<Map>.Instance.CreateMapFromGameData();
                MySingleton<Events>.Instance.GetAchievementStats(true, false);
                nextState = ((Session)stateMachine).activeGameState;
                MySingleton<ModalAlertPanel>.Instance.Show("", LocalizationSystem.Localize("press_space",
                "<sprite name=space>"), false, 5f);
                break;
            case SimStartState.PlayScenario:
                MySingleton<PauseManager>.Instance.PauseGame();
                MySingleton<Map>.Instance.CreateMapFromGameData();
                MySingleton<Events>.Instance.GetAchievementStats(false, false);
                nextState = ((Session)stateMachine).activeGameState;
                MySingleton<ModalAlertPanel>.Instance.Show("", LocalizationSystem.Localize("press_space",
                "<sprite name=space>"), false, 5f);
                break;
            // EditScenario and any value not listed above build from game data and go to setup.
            case SimStartState.EditScenario: // Initialize editor
            default:
                MySingleton<Map>.Instance.CreateMapFromGameData();
                nextState = ((Session)stateMachine).setupState;
                break;
        }
        // Called from inside Enter, so Exit below and the next state's Enter both run before this
        // method returns.
        stateMachine.ChangeState(nextState);
    }

    public override void Exit()
    {
        base.Exit();

        LandTile._insertDelegatesDuringSafetyCheck = false;
        MySingleton<FadeCanvas>.Instance.FadeIn();
        Session.Instance.SetAudio();
    }

    public override void LateUpdateLogic()
    {
        base.LateUpdateLogic();
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();
    }
}
