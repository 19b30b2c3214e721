/*
 * Session is the single scene-wide state machine that owns the game's phase states (map creation,
 * setup, active game) and the global flags, speed and rank thresholds that those states and the UI
 * read. Awake builds the states, and the base Start then enters the one GetInitialState returns;
 * Unity runs Awake before Start, so the states exist by then. States call SetupStateStarted and
 * ActiveStateStarted from their Enter methods to raise the matching events. SetSelectedNation is
 * the one setter for selectedNation and notifies listeners after any map redraw.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Audio;

public class Session : BaseStateMachine
{
    public static Session Instance;
    public bool isEditor;
    [SerializeField] AudioMixer audioMixer;
    [HideInInspector] public State_CreateMap createMapState;
    [HideInInspector] public State_Setup setupState;
    [HideInInspector] public State_Setup manualSpawnState;
    [HideInInspector] public State_ActiveGame activeGameState;
    [HideInInspector] public bool activeStateOn;
    [HideInInspector] public bool musicStarted;
    /// <summary>
    /// Copied into Time.timeScale by SpeedAdjust, and reset to 1 each time State_CreateMap is
    /// entered.
    /// </summary>
    [HideInInspector] public float gameSpeed = 1f;
    /// <summary>
    /// Both thresholds are compared with Nation.maxArea. For example, a maxArea of 3000 counts as
    /// kingdom rank (3000 &gt;= 2000) but not empire rank (3000 &lt; 5000).
    /// </summary>
    [HideInInspector] public int kingdomRank = 2000;
    [HideInInspector] public int empireRank = 5000;
    [HideInInspector] public bool gamePaused;
    [HideInInspector] public bool showMenu;
    /// <summary>
    /// Unscaled time, so pausing or changing gameSpeed does not affect the measured real time.
    /// </summary>
    private float simulationStartRealTime; // Real time when simulation started
    [HideInInspector] public bool isChangingColor;
    [HideInInspector] public string scenarioName;

    public Nation selectedNation { get; private set; }

    public event Action<Nation> selectedNationChanged;

    /// <summary>
    /// Listeners receive the nation after any redraw. Null is passed on as is, which
    /// State_ActiveGame uses to clear the selection.
    /// </summary>
    public void SetSelectedNation(Nation nation)
    {
        selectedNation = nation;
        if (Settings.diploView || MySingleton<AreaPainter>.Instance.IsPaintingTerritory())
        {
            MySingleton<Map>.Instance.UpdateWholeMap();
        }

        selectedNationChanged?.Invoke(selectedNation);
    }

    public event Action setupStateStarted;

    public event Action activeStateStarted;

    public void SetupStateStarted()
    {
        setupStateStarted?.Invoke();
    }

    public void ActiveStateStarted()
    {
        activeStateStarted?.Invoke();
    }

    void Awake()
    {
        // A duplicate removes only this component, not its GameObject, and skips all setup.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        // Time.timeScale is global and survives scene loads, so a speed set in an earlier session
        // is cleared here.
        Time.timeScale = 1;

        // Instantiate possible states that we can change to
        createMapState = new State_CreateMap(this);
        setupState = new State_Setup(this);
        // A second, separate State_Setup instance with the same name as setupState.
        manualSpawnState = new State_Setup(this);
        activeGameState = new State_ActiveGame(this);

        simulationStartRealTime = Time.unscaledTime; // Record the real time when simulation starts
    }

    protected override BaseState GetInitialState()
    {
        // In editor mode the base Start enters no state, and nothing runs each frame until
        // ChangeState is called.
        if (isEditor == false)
            return createMapState;
        else
            return null;
    }

    public bool DisplayCrossings()
    {
        // Before the active game starts these always return true. Afterwards they follow the
        // user's Settings.
        return activeStateOn == false || Settings.displayCrossings;
    }

    public bool DisplayTerrain()
    {
        return activeStateOn == false || Settings.displayTerrain;
    }

    public void SetAudio()
    {
        // Volumes are stored as ints in PlayerPrefs and passed to the mixer's exposed parameters.
        // A missing key reads as 0.
        audioMixer.SetFloat("Game Volume", (PlayerPrefs.GetInt("Game Volume")));
        audioMixer.SetFloat("UI Volume", (PlayerPrefs.GetInt("UI Volume")));
        audioMixer.SetFloat("Music Volume", (PlayerPrefs.GetInt("Music Volume")));
    }

    public bool isEmpireRank(Nation nation)
    {
        return nation.maxArea >= empireRank;
    }

    public bool isKingdomRank(Nation nation)
    {
        return nation.maxArea >= kingdomRank;
    }

    // Get real time spent in simulation
    public float GetRealTimeSpentInSimulation()
    {
        return Time.unscaledTime - simulationStartRealTime;
    }
}
