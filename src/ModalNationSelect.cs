/*
 * Lets the player pick a nation from a searchable, colour-coded list and hands the choice to a
 * callback supplied by the caller. Show(title, owner, callback) stores the callback and owner,
 * rebuilds one row per nation and plays the open animation. Each way out (row click, current-owner
 * button, new preset revolt, cancel) goes through Close, which plays the reverse animation. While
 * the panel is open it is registered in the input movement blockers. The search box filters the
 * existing rows in place by toggling their active state rather than rebuilding them.
 */
using System;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalNationSelect : MySingleton<ModalNationSelect>
{
    [SerializeField]
    private Transform _modalWindow;
    [SerializeField]
    private Image _background;
    [SerializeField]
    private TextMeshProUGUI _headerText;

    // Big right buttons
    [SerializeField]
    private Button currentOwnerButton;
    [SerializeField]
    private Button newPresetRevoltButton;

    // Big left column
    [SerializeField]
    private TMP_InputField search;
    [SerializeField]
    private Transform grid;

    [SerializeField]
    private GameObject nationRowPrefab;

    [SerializeField]
    private Button cancelButton;

    /// <summary>
    /// Replaced on every Show call and invoked with the chosen nation just before Close.
    /// </summary>
    private Action<Nation> onConfirmAction;
    private Nation currentOwner;

    /// <summary>
    /// Set true at the start of Show and false at the start of Close, so it is already false while
    /// the close animation is still playing.
    /// </summary>
    public bool isActive;
    private Sequence _sequence;
    private const float UI_TRANSITION_TIME = 0.5f;

    #region MonoBehaviour
    public override void Awake()
    {
        base.Awake();

        // The panel starts hidden; Show turns the window and background back on.
        _modalWindow.gameObject.SetActive(false);
        _background.enabled = false;

        currentOwnerButton.onClick.AddListener(SelectCurrentOwner);
        newPresetRevoltButton.onClick.AddListener(PresetRevolt);
        cancelButton.onClick.AddListener(Cancel);

        search.onValueChanged.AddListener(OnSearchChanged);
    }
    #endregion

    #region Listeners

    private void OnSearchChanged(string input) {
        foreach (Transform t in grid)
        {
            TextMeshProUGUI tmp = t.GetComponentInChildren<TextMeshProUGUI>(true);
            // An empty query shows every row; otherwise the trimmed query is matched
            // case-insensitively anywhere in the row's label, so "fra" matches "France". A query
            // of only spaces trims to "" and, since every string contains "", also shows all rows.
            if (string.IsNullOrEmpty(input) || tmp.text.Contains(input.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                t.gameObject.SetActive(true);
            } else
            {
                t.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region Show
    public void Show(string title, Nation currentOwner, Action<Nation> selectAction)
    {
        onConfirmAction = selectAction;
        this.currentOwner = currentOwner;

        // Without a current owner the shortcut button is disabled, so a click can never make
        // SelectCurrentOwner pass null.
        currentOwnerButton.interactable = currentOwner != null;

        _headerText.text = title;

        // Clears the previous query so the new rows start unfiltered.
        search.text = "";
        // Walks backwards so that removing children by index does not skip any of them.
        for (int i = grid.childCount - 1; i >= 0; i--)
        {
            Destroy(grid.GetChild(i).gameObject);
        }

        // Sorting on !destroyed puts destroyed nations (false) before living ones (true), and each
        // group is then alphabetical, so a destroyed "Zeta" comes before a living "Alpha".
        foreach (Nation nation in Events.allNations
            .OrderBy(n => !n.destroyed)
            .ThenBy(n => n.name)
            .ToList())
        {
            // The nation with id 0 never gets a row.
            if (nation.id == 0)
            {
                continue;
            }

            GameObject row = Instantiate(nationRowPrefab, grid);
            SetNationData(nation, row);
        }
        Show();
    }

    private void SetNationData(Nation nation, GameObject row)
    {
        row.GetComponent<Image>().color = nation.color;
        // Child 1 of the row is shown only for destroyed nations, and the label's left margin
        // grows from 1 to 8 to make room for it.
        row.transform.GetChild(1).gameObject.SetActive(nation.destroyed);
        row.GetComponentInChildren<TextMeshProUGUI>().margin = nation.destroyed ? new Vector4(8, 0, 1, 0) : new Vector4(1, 0);
        row.GetComponentInChildren<TextMeshProUGUI>().color = nation.GetTextColor();
        row.GetComponentInChildren<TextMeshProUGUI>().text = nation.name;
        // The lambda captures this iteration's nation, so each row reports its own nation.
        row.GetComponent<Button>().onClick.AddListener(() =>
        {
            ClickNation(nation);
        });
    }

    private void ClickNation(Nation nation)
    {
        onConfirmAction?.Invoke(nation);
        Close();
    }

    private void SelectCurrentOwner()
    {
        onConfirmAction?.Invoke(currentOwner);
        Close();
    }

    public void Cancel()
    {
        Close();
    }

    private void PresetRevolt()
    {
        // Asks for a name through the input panel; only after a name is entered is a preset revolt
        // nation created and passed on, just as a clicked row would be.
        MySingleton<ModalInputPanel>.Instance.ShowLoc("nv_give_nation_name", "", "", 1, (name) =>
        {
            ClickNation(MySingleton<Events>.Instance.CreatePresetRevolt(name));
        });
    }

    private void Show()
    {

        _modalWindow.gameObject.SetActive(true);
        MySingleton<Inputs>.Instance?.movementBlockers.Add(this);
        _background.enabled = true;

        // Stopping the previous tween without completing it keeps a pending close animation's
        // OnComplete from hiding the window that is being reopened.
        _sequence.Kill(false);
        isActive = true;
        _sequence = DOTween.Sequence();

        // SetUpdate(true) runs the tween on unscaled time, so it still animates when the game's
        // time scale is zero.
        _sequence.SetUpdate(true)
        .Append(_modalWindow.DOScale(Vector3.one, UI_TRANSITION_TIME).From(Vector3.zero))
        .Join(_background.DOColor(Constants.UI_TRANSPARENT_BLACK_2, UI_TRANSITION_TIME).From(Color.clear));
    }

    private void Close()
    {
        isActive = false;
        MySingleton<Inputs>.Instance?.movementBlockers.Remove(this);
        _sequence.Kill(false);
        _sequence = DOTween.Sequence();
        _sequence.SetUpdate(true)
        .Append(_modalWindow.DOScale(Vector3.zero, UI_TRANSITION_TIME).From(Vector3.one))
        .Join(_background.DOColor(Color.clear, UI_TRANSITION_TIME).From(Constants.UI_TRANSPARENT_BLACK_2))
        .OnComplete(() =>
        {
            _modalWindow.gameObject.SetActive(false);
            _background.enabled = false;
        });
    }
    #endregion

    private void OnDisable()
    {
        // Kills any running tween without completing it, so its OnComplete does not fire.
        _sequence.Kill(false);
    }


}
