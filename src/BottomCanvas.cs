/*
 * Runs the bottom toolbar. At Start it loads the saved popup and display preferences into the
 * static Settings fields and their toggles, then wires each control so a change writes its
 * Settings field back. Some of those changes also redraw the whole map, and the menu buttons
 * forward to other singletons. Every frame it refreshes the date and active-nation labels. When
 * auto-hide is on, the bar fades in on pointer enter and out on pointer exit through a single
 * replaceable DOTween sequence. The popup flags and two display flags are saved to PlayerPrefs
 * when the object is destroyed.
 */
using System;
using DG.Tweening;
using EditorAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BottomCanvas : MySingleton<BottomCanvas>, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    Toggle settingsToggle;

    [HeaderAttribute("Display Options Box")]
    [SerializeField]
    GameObject displayOptionsBox;
    [SerializeField]
    Toggle do_crossings, do_terrain, do_icons, do_gold, do_spritePopups, do_puppet_colors, do_faint_borders, do_hideBottomRow;

    [HeaderAttribute("Text Popups")]
    [SerializeField]
    GameObject popupOptionsBox;
    [SerializeField]
    Button pu_toggleAll;
    [SerializeField]
    Toggle pu_wars, pu_peaceDeals, pu_defeats, pu_alliances, pu_puppets, pu_revolts, pu_cities, pu_donations;
    [SerializeField]
    RectTransform popupContainer;

    [HeaderAttribute("Left Buttons")]
    [SerializeField]
    Button pause;

    [HeaderAttribute("Right Buttons")]
    [SerializeField]
    Toggle statistics, godMode;
    [SerializeField]
    TextMeshProUGUI yearCount;
    [SerializeField]
    Button history;
    [SerializeField]
    TextMeshProUGUI nationCount;
    [SerializeField]
    Button menu;

    [HeaderAttribute("Others")]
    public Canvas bottomCanvas;
    [SerializeField]
    CanvasGroup popupsCanvas;
    CanvasGroup canvasGroup;
    /// <summary>
    /// The one fade currently running; each pointer enter or exit kills it and builds a new one, so
    /// two fades never compete over the group's alpha.
    /// </summary>
    Sequence fadeSequence;

    private void Start()
    {
        fadeSequence = DOTween.Sequence();
        canvasGroup = GetComponent<CanvasGroup>();

        LoadSettings();

        //SETTINGS BOX
        displayOptionsBox.SetActive(false);
        do_crossings.isOn = Settings.displayCrossings;
        do_terrain.isOn = Settings.displayTerrain;
        do_icons.isOn = Settings.displayIcons;
        do_gold.isOn = Settings.displayGold;
        do_spritePopups.isOn = Settings.displaySpritePopups;
        do_puppet_colors.isOn = Settings.displayPuppetColors;
        do_faint_borders.isOn = Settings.displayFaintBorders;
        do_hideBottomRow.isOn = Settings.autoHideBottomRow;

        //POPUP BOX
        popupOptionsBox.SetActive(false);

        // With auto-hide on, the bar starts fully transparent until the pointer first enters.
        canvasGroup.alpha = Settings.autoHideBottomRow ? 0 : 1;

        // Opening or closing the settings toggle shows or hides both option boxes together.
        settingsToggle.onValueChanged.AddListener(ToggleSettings);

        //SETTINGS
        do_crossings.onValueChanged.AddListener(ToggleCrossings);
        do_terrain.onValueChanged.AddListener(ToggleTerrain);
        do_icons.onValueChanged.AddListener((bool isOn) => Settings.displayIcons = isOn);
        do_gold.onValueChanged.AddListener((bool isOn) => Settings.displayGold = isOn);
        do_spritePopups.onValueChanged.AddListener((bool isOn) => Settings.displaySpritePopups = isOn);
        // Faint borders, puppet colours, crossings and terrain redraw the whole map after storing
        // the flag; the other display toggles only store it.
        do_faint_borders.onValueChanged.AddListener((bool isOn) =>
        {
            Settings.displayFaintBorders = isOn;
            Map.Instance.UpdateWholeMap();
        });
        do_puppet_colors.onValueChanged.AddListener((bool isOn) =>
        {
            Settings.displayPuppetColors = isOn;
            Map.Instance.UpdateWholeMap();
        });
        // Changing auto-hide does not touch the current alpha; it takes effect at the next pointer
        // exit.
        do_hideBottomRow.onValueChanged.AddListener((bool isOn) => Settings.autoHideBottomRow = isOn);

        //POPUPS
        pu_toggleAll.onClick.AddListener(ToggleAllPopups);
        pu_wars.onValueChanged.AddListener((bool isOn) => Settings.popupWars = isOn);
        pu_peaceDeals.onValueChanged.AddListener((bool isOn) => Settings.popupPeaceDeals = isOn);
        pu_defeats.onValueChanged.AddListener((bool isOn) => Settings.popupDefeats = isOn);
        pu_alliances.onValueChanged.AddListener((bool isOn) => Settings.popupAlliances = isOn);
        pu_puppets.onValueChanged.AddListener((bool isOn) => Settings.popupPuppets = isOn);
        pu_revolts.onValueChanged.AddListener((bool isOn) => Settings.popupRevolts = isOn);
        pu_cities.onValueChanged.AddListener((bool isOn) => Settings.popupCities = isOn);
        pu_donations.onValueChanged.AddListener((bool isOn) => Settings.popupDonations = isOn);

        //MENU
        pause.onClick.AddListener(() => MySingleton<PauseManager>.Instance.TogglePause());
        statistics.onValueChanged.AddListener(ToggleStatistics);
        godMode.onValueChanged.AddListener((bool isOn) => MySingleton<GodModePanel>.Instance.SetActive(isOn));
        history.onClick.AddListener(() => MySingleton<HistoryLogManager>.Instance.ShowView());
        menu.onClick.AddListener(() => MySingleton<PauseManager>.Instance.ShowMenu());
    }

    private void ToggleSettings(bool arg0)
    {
        popupOptionsBox.SetActive(arg0);
        displayOptionsBox.SetActive(arg0);
    }

    void Update()
    {
        yearCount.text = TimeFunctions.GetFullCurrentDateString();
        nationCount.text = Events.activeNations.Count.ToString();
    }

    void ToggleAllPopups()
    {
        // If all eight popup toggles are on, everything is switched off; otherwise everything is
        // switched on. For example, seven on and one off gives all on. Each assignment fires that
        // toggle's listener, which updates its Settings field.
        bool isOn = true;
        if (pu_wars.isOn && pu_peaceDeals.isOn && pu_defeats.isOn && pu_alliances.isOn && pu_revolts.isOn && pu_cities.isOn && pu_donations.isOn && pu_puppets.isOn)
        {
            isOn = false;
        }

        pu_wars.isOn = pu_peaceDeals.isOn = pu_defeats.isOn = pu_alliances.isOn = pu_revolts.isOn = pu_cities.isOn = pu_donations.isOn = pu_puppets.isOn = isOn;
    }

    /// <summary>
    /// Writes each flag as 0 or 1. Only the eight popup flags plus puppet colours and faint borders
    /// are persisted here; the other display toggles are not written.
    /// </summary>
    public void SaveSettings()
    {
        PlayerPrefs.SetInt("pu_wars", Convert.ToInt32(Settings.popupWars));
        PlayerPrefs.SetInt("pu_peace_deals", Convert.ToInt32(Settings.popupPeaceDeals));
        PlayerPrefs.SetInt("pu_defeats", Convert.ToInt32(Settings.popupDefeats));
        PlayerPrefs.SetInt("pu_alliances", Convert.ToInt32(Settings.popupAlliances));
        PlayerPrefs.SetInt("pu_puppets", Convert.ToInt32(Settings.popupPuppets));
        PlayerPrefs.SetInt("pu_revolts", Convert.ToInt32(Settings.popupRevolts));
        PlayerPrefs.SetInt("pu_cities", Convert.ToInt32(Settings.popupCities));
        PlayerPrefs.SetInt("pu_donations", Convert.ToInt32(Settings.popupDonations));

        PlayerPrefs.SetInt("do_puppet_colors", Convert.ToInt32(Settings.displayPuppetColors));
        PlayerPrefs.SetInt("do_faint_borders", Convert.ToInt32(Settings.displayFaintBorders));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Defaults when no key is stored: wars, peace deals and puppet colours start off; the other
    /// popups and faint borders start on. Any nonzero stored int reads as true.
    /// </summary>
    void LoadSettings()
    {
        pu_wars.isOn = Settings.popupWars = Convert.ToBoolean(PlayerPrefs.GetInt("pu_wars", 0));
        pu_peaceDeals.isOn = Settings.popupPeaceDeals = Convert.ToBoolean(PlayerPrefs.GetInt("pu_peace_deals", 0));
        pu_defeats.isOn = Settings.popupDefeats = Convert.ToBoolean(PlayerPrefs.GetInt("pu_defeats", 1));
        pu_alliances.isOn = Settings.popupAlliances = Convert.ToBoolean(PlayerPrefs.GetInt("pu_alliances", 1));
        pu_puppets.isOn = Settings.popupPuppets = Convert.ToBoolean(PlayerPrefs.GetInt("pu_puppets", 1));
        pu_revolts.isOn = Settings.popupRevolts = Convert.ToBoolean(PlayerPrefs.GetInt("pu_revolts", 1));
        pu_cities.isOn = Settings.popupCities = Convert.ToBoolean(PlayerPrefs.GetInt("pu_cities", 1));
        pu_donations.isOn = Settings.popupDonations = Convert.ToBoolean(PlayerPrefs.GetInt("pu_donations", 1));

        do_puppet_colors.isOn = Settings.displayPuppetColors = Convert.ToBoolean(PlayerPrefs.GetInt("do_puppet_colors", 0));
        do_faint_borders.isOn = Settings.displayFaintBorders = Convert.ToBoolean(PlayerPrefs.GetInt("do_faint_borders", 1));
    }

    private void ToggleCrossings(bool state)
    {
        Settings.displayCrossings = state;
        Map.Instance.UpdateWholeMap();
    }

    private void ToggleTerrain(bool isOn)
    {
        Settings.displayTerrain = isOn;
        Map.Instance.UpdateWholeMap();
    }

    private void ToggleStatistics(bool state)
    {
        // Shows or hides the statistics object, and rebuilds its graph only when it is being
        // shown.
        StatsManager.Instance.gameObject.SetActive(state);
        if (state)
        {
            StatsManager.Instance.RemapGraph();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Lifts the popup container 16 units while the bar is visible; the fade-out's completion
        // puts it back at zero.
        popupContainer.anchoredPosition = new Vector2(0, 16);
        fadeSequence.Kill();
        fadeSequence = DOTween.Sequence();
        // SetUpdate(true) runs the tween on unscaled time, so the fade still plays when
        // Time.timeScale is zero.
        fadeSequence.SetUpdate(true).Append(canvasGroup.DOFade(1f, 0.25f));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Stays visible while DoubleToggleManager reports NameDropdownOpen, so leaving the bar to
        // use that dropdown does not hide it.
        if (Settings.autoHideBottomRow && !DoubleToggleManager.Instance.NameDropdownOpen())
        {
            fadeSequence.Kill();
            fadeSequence = DOTween.Sequence();
            // OnComplete fires only after a full fade-out; re-entering first kills the sequence,
            // so the settings boxes stay open.
            fadeSequence.SetUpdate(true).Append(canvasGroup.DOFade(0f, 0.5f)).OnComplete(() =>
            {
                // Switching the toggle off fires ToggleSettings(false), which hides both option
                // boxes.
                settingsToggle.isOn = false;
                popupContainer.anchoredPosition = Vector2.zero;
            });
        }
    }

    void OnDestroy()
    {
        // Persists preferences whenever the bar is torn down, including on scene unload.
        SaveSettings();
    }
}
