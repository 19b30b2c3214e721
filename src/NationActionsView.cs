using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game actions on the selected nation. Buttons act on it at once; toggles arm an action that
/// takes its second nation, or the tile for a nuke, from the next map click.
/// </summary>
public class NationActionsView : MySingleton<NationActionsView>
{
    private Nation selectedNation => Session.Instance.selectedNation;

    [SerializeField] private GameObject panelObject;
    /// <summary>
    /// Must be the group that Inputs checks, so a map click goes to LeftClickOverrideCheck instead
    /// of switching the selection while one of the toggles is on.
    /// </summary>
    [SerializeField] private ToggleGroup clickActionsGroup;

    [Header("On a clicked nation")]
    [SerializeField] private Toggle attackToggle;
    [SerializeField] private Toggle attackToDeathToggle;
    [SerializeField] private Toggle peaceToggle;
    [SerializeField] private Toggle allyToggle;
    [SerializeField] private Toggle puppetToggle;
    [SerializeField] private Toggle releaseToggle;
    [SerializeField] private Toggle donateToggle;
    [SerializeField] private Toggle annexToggle;

    [Header("On a clicked tile")]
    [SerializeField] private Toggle nukeToggle;

    [Header("On the selected nation")]
    [SerializeField] private Button breakAllyButton;
    [SerializeField] private Button revoltButton;
    [SerializeField] private Button killButton;

    private Toggle[] clickToggles;

    private void Start()
    {
        clickToggles = new[] { attackToggle, attackToDeathToggle, peaceToggle, allyToggle, puppetToggle, releaseToggle, donateToggle, annexToggle, nukeToggle };
        // Switching off must be allowed, or the last armed toggle could never be disarmed.
        clickActionsGroup.allowSwitchOff = true;
        foreach (Toggle toggle in clickToggles)
            toggle.group = clickActionsGroup;

        breakAllyButton.onClick.AddListener(() => { IncrementActionAchievement(); MySingleton<Events>.Instance.ManualBreakAlly(selectedNation); });
        revoltButton.onClick.AddListener(() => { IncrementActionAchievement(); MySingleton<Events>.Instance.ManualRevolt(selectedNation); });
        killButton.onClick.AddListener(() => { IncrementActionAchievement(); MySingleton<Events>.Instance.ManualKill(selectedNation); });

        panelObject.SetActive(false);
    }

    /// <summary>
    /// Subscribes without a guard, so it must be called once per scene.
    /// </summary>
    public void FollowNationChanges()
    {
        Session.Instance.selectedNationChanged += OnSelectedNationChanged;
        Inputs.leftClickWhileToggleOn += LeftClickOverrideCheck;
    }

    private void OnDestroy()
    {
        // The click event is static and outlives the scene.
        Inputs.leftClickWhileToggleOn -= LeftClickOverrideCheck;
    }

    public void ExpandActions(bool b)
    {
        panelObject.SetActive(b);
        if (!b)
            CancelManualAction();
    }

    /// <summary>
    /// An action armed for one nation never carries over to the next selection.
    /// </summary>
    private void OnSelectedNationChanged(Nation nation)
    {
        CancelManualAction();
    }

    private void Update()
    {
        if (panelObject.activeInHierarchy && selectedNation != null)
        {
            // A destroyed nation can't act at all.
            bool alive = !selectedNation.destroyed;
            attackToggle.interactable = alive;
            attackToDeathToggle.interactable = alive;
            peaceToggle.interactable = alive && selectedNation.IsAtWar();
            allyToggle.interactable = alive;
            puppetToggle.interactable = alive;
            releaseToggle.interactable = alive && selectedNation.IsLiege();
            donateToggle.interactable = alive && selectedNation.IsAllied() && selectedNation.StoredBns >= 50;
            annexToggle.interactable = alive;
            nukeToggle.interactable = alive;
            breakAllyButton.interactable = alive && selectedNation.IsAllied();
            revoltButton.interactable = alive && selectedNation.GetCityCount() > 0;
            killButton.interactable = alive;
        }
    }

    /// <summary>
    /// Runs on a map click while any toggle of the group is on. Clicking the selected nation's own
    /// land or unowned land keeps the action armed. Actions that can fail for this pair (ally,
    /// puppet, donate) stay armed on failure, so another nation can be picked; the others disarm
    /// after one attempt.
    /// </summary>
    internal void LeftClickOverrideCheck(LandTile clickedTile)
    {
        Nation nation = selectedNation;
        if (clickToggles == null || !clickToggles.Any(toggle => toggle.isOn))
            return;

        if (nation == null || nation.destroyed)
        {
            CancelManualAction();
            return;
        }

        Events events = MySingleton<Events>.Instance;
        if (nukeToggle.isOn)
        {
            nukeToggle.isOn = false;
            IncrementActionAchievement();
            events.Nuke(clickedTile);
            return;
        }

        Nation clickedNation = clickedTile.owner;
        if (clickedNation == null || clickedNation == nation)
            return;

        IncrementActionAchievement();
        if (attackToggle.isOn)
        {
            attackToggle.isOn = false;
            events.ManualAttack(nation, clickedNation, false);
        }
        else if (attackToDeathToggle.isOn)
        {
            attackToDeathToggle.isOn = false;
            events.ManualAttack(nation, clickedNation, true);
        }
        else if (peaceToggle.isOn)
        {
            peaceToggle.isOn = false;
            events.ManualPeace(nation, clickedNation);
        }
        else if (allyToggle.isOn)
        {
            allyToggle.isOn = !events.ManualAlly(nation, clickedNation);
        }
        else if (puppetToggle.isOn)
        {
            puppetToggle.isOn = !events.ManualPuppet(nation, clickedNation);
        }
        else if (releaseToggle.isOn)
        {
            releaseToggle.isOn = false;
            events.ManualRelease(nation, clickedNation);
        }
        else if (donateToggle.isOn)
        {
            donateToggle.isOn = !events.ManualDonate(nation, clickedNation);
        }
        else if (annexToggle.isOn)
        {
            annexToggle.isOn = false;
            events.ManualAnnex(nation, clickedNation, true);
        }
    }

    private void CancelManualAction()
    {
        if (clickToggles == null)
            return;
        foreach (Toggle toggle in clickToggles)
            toggle.isOn = false;
    }

    private void IncrementActionAchievement()
    {
        MySingleton<Events>.Instance.achievementData.ironMan = false;
        MySingletonPersistent<SteamStatsManager>.Instance?.IncrementActionsDuringPlayTime();
    }
}
