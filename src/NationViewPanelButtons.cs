/*
 * Handles the two toggles that expand the actions and economy views of the nation panel, showing
 * the background only when both are collapsed, and hides this whole button strip whenever the
 * selection becomes null.
 */
using UnityEngine;
using UnityEngine.UI;

public class NationViewPanelButtons : MySingleton<NationViewPanelButtons>
{
    [SerializeField] private Toggle actionsToggle, economyToggle; 
    [SerializeField] private Image background;

    void Start()
    {
        actionsToggle.onValueChanged.AddListener(PanelToggle);
        economyToggle.onValueChanged.AddListener(PanelToggle);
        if(!Session.Instance.activeStateOn) OverallShow(false);
    }

    public void FollowNationChanges()
    {
        Session.Instance.selectedNationChanged += OnSelectedNationChanged;
    }

    void OnSelectedNationChanged(Nation nation) => OverallShow(nation!=null);

    /// <summary>
    /// The toggle value is ignored; both toggles are read again, so a change to either one
    /// reapplies both views.
    /// </summary>
    void PanelToggle(bool a)
    {
        background.enabled = !actionsToggle.isOn && !economyToggle.isOn;
        MySingleton<NationActionsView>.Instance.ExpandActions(actionsToggle.isOn);
        MySingleton<NationEconomyView>.Instance.ExpandEconomy(economyToggle.isOn);
    }

    void OverallShow(bool show) => this.gameObject.SetActive(show);
}
