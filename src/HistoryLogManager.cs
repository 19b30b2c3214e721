/*
 * Records game events as HistoryLogItems stamped with the in-game time and shows them in a modal
 * list. ShowView rebuilds the list from logItems, with a year header wherever the year changes
 * from the previous entry, then applies the filters. Filtering combines a debounced search box
 * with type toggles. Each row decides its own visibility, and a header stays visible if any row in
 * its year does. Open and close run as DOTween sequences on unscaled time. The log can be copied
 * into save data, rebuilt from it by LoadEvents, or exported as a plain text file.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class HistoryLogManager : MySingleton<HistoryLogManager>
{
    [SerializeField] Transform modalWindow;
    [SerializeField] Image background;

    [SerializeField] TMP_InputField search;
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] Transform content;
    [SerializeField] GameObject yearRowPrefab;
    [SerializeField] GameObject itemRowPrefab;
    [SerializeField] Button closeButton;

    /// <summary>
    /// Kept in the order AddEvent or LoadEvents produced them; ShowView relies on that order to
    /// group entries under year headers.
    /// </summary>
    List<HistoryLogItem> logItems = new List<HistoryLogItem>();
    List<HistoryLogRow> rowItems = new List<HistoryLogRow>();
    /// <summary>
    /// Year header objects keyed by year, so OnFilterChanged can switch a header on when one of its
    /// rows is visible.
    /// </summary>
    Dictionary<int, GameObject> yearRowItems = new Dictionary<int, GameObject>();

    /// <summary>
    /// True from Show until Close starts, not until the close animation ends.
    /// </summary>
    public bool isActive;
    Sequence sequence;
    const float UI_TRANSITION_TIME = 0.5f;


    [Header("Icons")]
    [SerializeField] Sprite warSprite;
    [SerializeField] Sprite deathSprite;
    [SerializeField] Sprite allySprite;
    [SerializeField] Sprite revoltSprite;
    [SerializeField] Sprite puppetSprite;

    [Header("Toggles")]
    [SerializeField] Toggle warToggle;
    [SerializeField] Toggle deathToggle;
    [SerializeField] Toggle allyToggle;
    [SerializeField] Toggle revoltToggle;
    [SerializeField] Toggle puppetToggle;

    [SerializeField] Button saveHistoryButton;

    public override void Awake()
    {
        base.Awake();
        modalWindow.gameObject.SetActive(false);
        background.enabled = false;

        closeButton.onClick.AddListener(Close);
        search.onValueChanged.AddListener(OnSearchInputChanged);
        warToggle.onValueChanged.AddListener(OnFilterChanged);
        deathToggle.onValueChanged.AddListener(OnFilterChanged);
        allyToggle.onValueChanged.AddListener(OnFilterChanged);
        revoltToggle.onValueChanged.AddListener(OnFilterChanged);
        puppetToggle.onValueChanged.AddListener(OnFilterChanged);
        saveHistoryButton.onClick.AddListener(SaveHistoryFile);

        // Removes any children already under content, so the list starts empty.
        ClearOldStuff();
    }

    /// <summary>
    /// The bool argument is ignored; it only lets this method be a Toggle listener. All headers are
    /// hidden first, and row.Filter then reveals the headers that still have visible rows.
    /// </summary>
    void OnFilterChanged(bool a = true)
    {
        foreach (var item in yearRowItems.Values)
        {
            item.SetActive(false);
        }
        // The list holds the types to hide: a toggle that is on removes its types from view,
        // because HistoryLogRow.Filter keeps only types not in it.
        List<HistoryLogItem.HistoryLogType> typeFilter = GetFilteredTypes();
        foreach (var row in rowItems)
        {
            if (row.Filter(search.text, typeFilter))
            {
                // row.GetYear uses GetMonthScaleYear, which returns the same value as
                // GetDayScaleYear, so it matches the key used in either time-scale mode.
                yearRowItems[row.GetYear()]?.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Debounce for the search box: each keystroke restarts it at 0.5 s, and Update filters once
    /// typing has paused that long.
    /// </summary>
    float inputTimer;
    void OnSearchInputChanged(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            // Clearing the box filters at once instead of waiting for the timer.
            OnFilterChanged(true);
        }
        else
        {
            inputTimer = 0.5f;
        }
    }

    void Update()
    {
        if (inputTimer > 0)
        {
            // Unscaled time lets the countdown run while ShowView has paused the game.
            inputTimer -= Time.unscaledDeltaTime;
            if (inputTimer <= 0)
            {
                OnFilterChanged();
            }
        }
    }

    /// <summary>
    /// AllianceDisband, LeftAlliance, NationUnited and the three union types have no toggle here,
    /// so they are never hidden by type.
    /// </summary>
    List<HistoryLogItem.HistoryLogType> GetFilteredTypes()
    {
        List<HistoryLogItem.HistoryLogType> typeFilter = new List<HistoryLogItem.HistoryLogType>();
        if (warToggle.isOn)
        {
            typeFilter.Add(HistoryLogItem.HistoryLogType.DeclaredWar);
        }
        if (deathToggle.isOn)
        {
            typeFilter.Add(HistoryLogItem.HistoryLogType.ConqueredBy);
        }
        if (allyToggle.isOn)
        {
            typeFilter.Add(HistoryLogItem.HistoryLogType.FormedAlliance);
            typeFilter.Add(HistoryLogItem.HistoryLogType.JoinedAlliance);
        }
        if (revoltToggle.isOn)
        {
            typeFilter.Add(HistoryLogItem.HistoryLogType.Revolted);
        }
        if (puppetToggle.isOn)
        {
            typeFilter.Add(HistoryLogItem.HistoryLogType.GainedPuppet);
            typeFilter.Add(HistoryLogItem.HistoryLogType.ReleasedPuppet);
        }
        return typeFilter;
    }

    /// <summary>
    /// parameters keeps the original objects, and int values are later read as indices into
    /// Events.allNations. strings keeps their ToString forms for saving. For example,
    /// AddEvent(DeclaredWar, 3, 7) stores {3, 7} and {"3", "7"}.
    /// </summary>
    public void AddEvent(HistoryLogItem.HistoryLogType logType, params object[] parameters)
    {
        HistoryLogItem item = new HistoryLogItem();
        item.type = logType;
        item.time = MySingleton<Events>.Instance.inGameTime;
        item.parameters = parameters;
        item.strings = parameters.Select(param => param.ToString()).ToArray();
        logItems.Add(item);
    }

    /// <summary>
    /// A null list leaves the current log as it is. Each item's parameters are rebuilt from
    /// strings: "3" comes back as the int 3 and is then treated as a nation index, while
    /// non-numeric strings stay text.
    /// </summary>
    public void LoadEvents(List<HistoryLogItem> items)
    {
        if (items != null)
        {
            foreach (HistoryLogItem item in items)
            {
                item.parameters = item.strings.Select(str =>
                {
                    if (int.TryParse(str, out int intValue))
                    {
                        return (object)intValue;
                    }
                    return str;
                }).ToArray();
            }
            // Copies the list, but the item objects themselves are shared with the caller.
            logItems = new List<HistoryLogItem>(items);
        }
    }


    public void ShowView()
    {
        MySingleton<PauseManager>.Instance.PauseGame();
        // A reopen during the close animation kills the close before it clears the rows.
        ClearOldStuff();

        for (int i = 0; i < logItems.Count; i++)
        {
            HistoryLogItem item = logItems[i];
            // Both branches compute the same year, since GetMonthScaleYear and GetDayScaleYear
            // make the same call.
            if (Settings.timeScale == TimeScale.Months)
            {
                // A header is added at the first entry and wherever the year differs from the
                // previous entry, so years 1450, 1450, 1451 produce two headers.
                if (i < 1 || item.GetMonthScaleYear() != logItems[i - 1].GetMonthScaleYear())
                {
                    var newYearRow = Instantiate(yearRowPrefab, content);
                    newYearRow.GetComponentInChildren<TextMeshProUGUI>().text = item.GetMonthScaleYear().ToString();
                    yearRowItems.Add(item.GetMonthScaleYear(), newYearRow);
                }
            }
            else
            {
                if (i < 1 || item.GetDayScaleYear() != logItems[i - 1].GetDayScaleYear())
                {
                    var newYearRow = Instantiate(yearRowPrefab, content);
                    newYearRow.GetComponentInChildren<TextMeshProUGUI>().text = item.GetDayScaleYear().ToString();
                    yearRowItems.Add(item.GetDayScaleYear(), newYearRow);
                }
            }

            var newRow = Instantiate(itemRowPrefab, content).GetComponent<HistoryLogRow>();
            newRow.Initialize(item, GetSprite(item.type));
            rowItems.Add(newRow);
        }

        // Applies the current search text and toggles to the fresh rows before the window opens.
        OnFilterChanged();
        Show();
    }

    /// <summary>
    /// Lists are emptied together with the children so filtering never touches rows from an earlier
    /// build. Destroy takes effect at the end of the frame, not immediately.
    /// </summary>
    void ClearOldStuff()
    {
        rowItems.Clear();
        yearRowItems.Clear();
        for (int i = content.childCount - 1; i >= 0; i--)
        {
            Destroy(content.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// GainedPuppet and ReleasedPuppet fall through to default, as would any type not listed.
    /// </summary>
    Sprite GetSprite(HistoryLogItem.HistoryLogType type)
    {
        switch (type)
        {
            case HistoryLogItem.HistoryLogType.AllianceDisband:
            case HistoryLogItem.HistoryLogType.FormedAlliance:
            case HistoryLogItem.HistoryLogType.JoinedAlliance:
            case HistoryLogItem.HistoryLogType.LeftAlliance:
            case HistoryLogItem.HistoryLogType.NationUnited:
            case HistoryLogItem.HistoryLogType.UnionFormed:
            case HistoryLogItem.HistoryLogType.UnionSplit:
            case HistoryLogItem.HistoryLogType.UnionUnified:
                return allySprite;
            case HistoryLogItem.HistoryLogType.ConqueredBy:
                return deathSprite;
            case HistoryLogItem.HistoryLogType.DeclaredWar:
                return warSprite;
            case HistoryLogItem.HistoryLogType.Revolted:
                return revoltSprite;

            default:
                return puppetSprite;
        }
    }

    void Show()
    {
        // Registers this object with Inputs while the window is open. Close removes it again.
        MySingleton<Inputs>.Instance?.movementBlockers.Add(this);
        modalWindow.gameObject.SetActive(true);
        background.enabled = true;
        isActive = true;

        // Killing the running sequence stops a pending close, so its OnComplete does not hide the
        // window or destroy the new rows.
        sequence.Kill();
        sequence = DOTween.Sequence();
        // SetUpdate(true) runs the tween independent of Time.timeScale, so the window animates
        // while the game is paused. It scales from zero to full size and fades the backdrop in.
        sequence.SetUpdate(true).Append(modalWindow.DOScale(Vector3.one, UI_TRANSITION_TIME).From(Vector3.zero))
            .Join(background.DOColor(Constants.UI_TRANSPARENT_BLACK_2, UI_TRANSITION_TIME).From(Color.clear));
    }

    public void Close()
    {
        isActive = false;
        MySingleton<Inputs>.Instance?.movementBlockers.Remove(this);
        // The window and its rows remain until the close animation completes, when the callback
        // hides and clears them.
        sequence.Kill();
        sequence = DOTween.Sequence();
        sequence.SetUpdate(true).Append(modalWindow.DOScale(Vector3.zero, UI_TRANSITION_TIME).From(Vector3.one))
            .Join(background.DOColor(Color.clear, UI_TRANSITION_TIME).From(Constants.UI_TRANSPARENT_BLACK_2)).OnComplete(() =>
        {
            modalWindow.gameObject.SetActive(false);
            background.enabled = false;
            ClearOldStuff();
        });
    }

    void OnDisable()
    {
        // Stops the animation when this object is disabled, so its completion callback does not
        // fire later.
        sequence.Kill();
    }

    #region Save/Load
    public void SaveData(GameData data, bool scenario)
    {
        // Scenario saves, or saves with Settings.saveHistory off, store no history.
        if (scenario || !Settings.saveHistory)
        {
            data.history = null;
        }
        else
        {
            // A new list, but the same HistoryLogItem instances.
            data.history = new List<HistoryLogItem>(logItems);
        }
    }

    void SaveHistoryFile()
    {
        // The export runs only from the confirmation callback of the modal. Any exception shows
        // the failure alert instead of the success one.
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("save_history", "save_history_description", () =>
        {
            try
            {
                string finalString = "History of the World\n\n";

                foreach (HistoryLogItem item in logItems)
                {
                    string text = item.GetText();
                    // A line starts "year month:", for example "1450 May:". Labels of at least 8
                    // characters get one tab and shorter ones two, to line up the text column.
                    string row = $"{item.GetMonthScaleYear()} {item.GetMonthText()}:";
                    if (row.Length >= 8)
                    {
                        row += "\t";
                    }
                    else
                    {
                        row += "\t\t";
                    }
                    for (int i = 0; i < text.Length; i++)
                    {
                        if (text[i] == '{')
                        {
                            // Only the single character after '{' is read as the index, so
                            // placeholders run from {0} to {9}.
                            int paramIndex = int.Parse(text[i + 1].ToString());
                            object param = item.parameters[paramIndex];
                            if (param is int)
                            {
                                // Int parameters are looked up in Events.allNations and written as
                                // plain nation names, without the colour markup the on-screen rows
                                // use.
                                Nation nation = Events.allNations[(int)param];
                                string hex = nation.GetHexColor();
                                row += $"{nation.name}";
                            }
                            else
                            {
                                row += $"{param}";
                            }
                            // Together with the loop's increment, this skips the digit and the
                            // closing brace.
                            i += 2;
                        }
                        else
                        {
                            row += text[i];
                        }
                    }
                    finalString += row + "\n";
                }

                string path = System.IO.Path.Combine(Application.persistentDataPath, "History Log.txt");
                // FileMode.Create overwrites any earlier export at the same path in
                // persistentDataPath.
                using (var fs = new System.IO.FileStream(path, System.IO.FileMode.Create))
                {
                    using (var sw = new System.IO.StreamWriter(fs))
                    {
                        sw.Write(finalString);
                    }
                }
                MySingleton<ModalAlertPanel>.Instance.ShowLoc("save_successful", "", false, 2);
            }
            catch (Exception ex)
            {
                MySingleton<ModalAlertPanel>.Instance.ShowLoc("save_failed", "", true, 2);
            }
        });
    }

    #endregion
}




/// <summary>
/// One logged event. type picks the localized template, parameters fill its {n} placeholders, and
/// strings is the text form that LoadEvents turns back into parameters.
/// </summary>
[Serializable]
public class HistoryLogItem
{
    public enum HistoryLogType
    {
        ConqueredBy,
        DeclaredWar,
        Revolted,
        FormedAlliance,
        JoinedAlliance,
        GainedPuppet,
        ReleasedPuppet,
        NationUnited,
        LeftAlliance,
        AllianceDisband,
        UnionFormed,
        UnionSplit,
        UnionUnified
    }

    public HistoryLogType type;
    public object[] parameters;
    public string[] strings;
    /// <summary>
    /// In-game seconds at the moment AddEvent ran, converted to a year or month on demand.
    /// </summary>
    public float time;

    public int GetMonthScaleYear()
    {
        return TimeFunctions.InGameSecondsToYear(time);
    }

    public int GetDayScaleYear()
    {
        return TimeFunctions.InGameSecondsToYear(time);
    }

    public string GetMonthText()
    {
        // The localization key is "month_" followed by the month number from TimeFunctions.
        return LocalizationSystem.Localize("month_" + TimeFunctions.InGameSecondsToMonth(time).ToString());
    }

    public string GetText()
    {
        // Returns the template with its {n} placeholders still in place; HistoryLogRow and
        // SaveHistoryFile substitute them.
        return LocalizationSystem.Localize(GetKey());
    }

    string GetKey()
    {
        switch (type)
        {
            case HistoryLogType.AllianceDisband:
                return "tpt_alliance_disbanded";
            case HistoryLogType.ConqueredBy:
                return "tpt_conquered";
            case HistoryLogType.DeclaredWar:
                return "tpt_war";
            case HistoryLogType.FormedAlliance:
                return "tpt_alliance_form";
            case HistoryLogType.GainedPuppet:
                return "tpt_became_puppet";
            case HistoryLogType.JoinedAlliance:
                return "tpt_alliance_join";
            case HistoryLogType.LeftAlliance:
                return "tpt_alliance_leave";
            case HistoryLogType.NationUnited:
                return "tpt_united";
            case HistoryLogType.ReleasedPuppet:
                return "tpt_released_puppet";
            case HistoryLogType.Revolted:
                return "tpt_revolt";
            case HistoryLogType.UnionFormed:
                return "tpt_union_formed";
            case HistoryLogType.UnionSplit:
                return "tpt_union_split";
            case HistoryLogType.UnionUnified:
                return "tpt_union_unified";
        }
        // An unlisted type yields an empty key.
        return "";
    }

    /// <summary>
    /// Copies the field values, but the parameters and strings arrays are shared with the original,
    /// not cloned.
    /// </summary>
    internal HistoryLogItem DeepCopy()
    {
        return new HistoryLogItem()
        {
            type = this.type,
            parameters = this.parameters,
            strings = this.strings,
            time = this.time
        };
    }
}
