using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The selected nation's treasury, last income and one BonusBlock per static bonus, temporary
/// bonus and spendature. The rows are rebuilt whenever the selection changes or the selected
/// nation's bonuses are updated, whether or not the panel is expanded.
/// </summary>
public class NationEconomyView : MySingleton<NationEconomyView>
{
    private Nation selectedNation => Session.Instance.selectedNation;

    [SerializeField] private GameObject panelObject;

    [Header("Income")]
    [SerializeField] private TextMeshProUGUI goldText;
    [SerializeField] private TextMeshProUGUI incomeText;
    [SerializeField] private TextMeshProUGUI customBonusText;

    [Header("Bonuses")]
    [SerializeField] private GameObject bonusBlockPrefab;
    [SerializeField] private RectTransform staticBonusContainer;
    [SerializeField] private RectTransform temporaryBonusContainer;
    [SerializeField] private RectTransform spendatureContainer;

    private void Start()
    {
        panelObject.SetActive(false);
    }

    /// <summary>
    /// Subscribes without a guard, so it must be called once per scene.
    /// </summary>
    public void FollowNationChanges()
    {
        Session.Instance.selectedNationChanged += UpdateBonuses;
        MySingleton<BonusManager>.Instance.nationBonusesUpdated += OnNationBonusesUpdated;
    }

    public void ExpandEconomy(bool b)
    {
        panelObject.SetActive(b);
    }

    private void OnNationBonusesUpdated(Nation nation)
    {
        // The event fires for every nation; only the selected one is shown.
        if (nation == selectedNation)
            UpdateBonuses(nation);
    }

    private void Update()
    {
        if (panelObject.activeInHierarchy && selectedNation != null)
        {
            goldText.text = selectedNation.GetStoredBonusesText();
        }
    }

    private void UpdateBonuses(Nation nation)
    {
        ClearRows(staticBonusContainer);
        ClearRows(temporaryBonusContainer);
        ClearRows(spendatureContainer);
        if (nation == null)
            return;

        // Spendatures are kept in the static list; they get their own rows.
        foreach (BonusHit hit in nation.staticBonuses)
            AddRow(hit, hit.bonus is SpendatureBase ? spendatureContainer : staticBonusContainer);
        foreach (BonusHit hit in nation.temporaryBonuses.Where(hit => hit.GetEndTime() > MySingleton<Events>.Instance.inGameTime))
            AddRow(hit, temporaryBonusContainer);

        // The newest entry of the history is the income of the last check.
        int income = nation.incomeHistory.Count > 0 ? nation.incomeHistory[nation.incomeHistory.Count - 1] : 0;
        incomeText.text = income >= 0 ? $"<color=green>+{income}</color>" : $"<color=red>{income}</color>";
        customBonusText.text = nation.customBns.ToString();
        goldText.text = nation.GetStoredBonusesText();
    }

    private void AddRow(BonusHit hit, RectTransform container)
    {
        GameObject row = Instantiate(bonusBlockPrefab, container);
        row.GetComponent<BonusBlock>().Initialize(hit);
    }

    /// <summary>
    /// Destroy happens at the end of the frame, so the old rows still count as children until then.
    /// </summary>
    private void ClearRows(RectTransform container)
    {
        for (int i = container.childCount - 1; i >= 0; i--)
            Destroy(container.GetChild(i).gameObject);
    }
}
