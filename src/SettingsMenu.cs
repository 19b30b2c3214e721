/*
 * Connects the settings screen's controls to the static Settings values, the Screen API and
 * AudioLevelManager. Start runs once. It sets each control from the current value and only then
 * adds its listener, so filling the controls does not call the handlers. After that, every change
 * goes straight from a handler into Settings, the screen or the audio levels. The active scene's
 * build index changes the layout: scene 0 offers performance boost, hides the close button and
 * shortens the list. The resolutions list built in Start is what SetResolution later reads by
 * dropdown index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Steamworks;

// UI & Logic for the in game settings menu that is accessible via the settings button
public class SettingsMenu : MonoBehaviour
{

    [SerializeField] private RectTransform scrollView;
    [SerializeField] private RectTransform scrollBar;
    [SerializeField] private Button closeButton;


    [Header("Gameplay Settings")]
    [SerializeField] private Slider zoomSensitivity;
    [SerializeField] private TMP_Dropdown timescaleDropdown;
    [SerializeField] private Toggle richPresence;
    [SerializeField] private Toggle randomCityNames;
    [SerializeField] private Toggle rnCustom;
    [SerializeField] private Button rnCustomEdit;
    //Presets are hardcoded.
    [SerializeField] private Toggle rn0;
    [SerializeField] private Toggle rn1;
    [SerializeField] private Toggle rn2;
    [SerializeField] private Toggle rn3;
    [SerializeField] private Toggle rn4;
    [SerializeField] private Toggle rn5;
    [SerializeField] private Toggle rn6;
    [SerializeField] private Toggle rn7;
    [SerializeField] private Toggle rn8;

    [Header("Display Settings")]
    [SerializeField] private TMP_Dropdown resolutionDropdown;
    [SerializeField] private Toggle fullscreen;
    [SerializeField] private Slider uiScale;
    [SerializeField] private Toggle screenSafeZone;
    [SerializeField] private Toggle fps60;
    [SerializeField] private Toggle performanceBoost;
    [SerializeField] private TMP_Dropdown colorSchemeDropdown;
    [SerializeField] private Toggle pixelFont;
    [SerializeField] private Toggle flagOverlay;

    [Header("Audio Settings")]
    [SerializeField] private Slider gameVolume;
    [SerializeField] private Slider uiVolume;
    [SerializeField] private Slider musicVolume;

    /// <summary>
    /// Holds the distinct width/height pairs in the same order as the resolution dropdown's
    /// options, so a dropdown index selects an entry directly.
    /// </summary>
    private List<Resolution> resolutions;

    // Start is called before the first frame update
    void Start()
    {
        // Setup Gameplay section
        zoomSensitivity.value = Settings.scrollSensitivity;
        zoomSensitivity.onValueChanged.AddListener(SetScrollSensitivity);
        timescaleDropdown.ClearOptions();

        // Dropdown positions are cast to and from TimeScale. The order of these options therefore
        // has to follow the enum's numeric order.
        timescaleDropdown.AddOptions(new List<string>()
        {
            LocalizationSystem.Localize("timescale_days"),
            LocalizationSystem.Localize("timescale_months")
        });

        timescaleDropdown.value = (int)Settings.timeScale;
        timescaleDropdown.RefreshShownValue();
        timescaleDropdown.onValueChanged.AddListener(SetTimeScale);

        richPresence.isOn = Settings.richPresence;
        richPresence.onValueChanged.AddListener((bool isOn) => Settings.richPresence = isOn);

        randomCityNames.isOn = Settings.randomCityNames;
        randomCityNames.onValueChanged.AddListener((bool isOn) => Settings.randomCityNames = isOn);

        rnCustomEdit.onClick.AddListener(() => MySingleton<ModalRandomNames>.Instance.ShowPage());

        rnCustom.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.Custom);
        rnCustom.onValueChanged.AddListener((bool isOn) => UpdateRandomNameCultureSetting(isOn, -1));

        rn0.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.Classic);
        rn1.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.English);
        rn2.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.Germanic);
        rn3.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.Romance);
        rn4.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.Slavic);
        rn5.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.Scandinavian);
        rn6.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.RussianRU);
        rn7.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.UkrainianUA);
        rn8.isOn = Settings.randomNameCultures.Contains(RandomNameCulture.ChineseCN);

        // Each number is cast straight to RandomNameCulture in UpdateRandomNameCultureSetting. It
        // must equal the numeric value of the culture that toggle was initialised from above, or
        // toggling would change a different culture.
        rn0.onValueChanged.AddListener(((bool isOn) => UpdateRandomNameCultureSetting(isOn,0)));
        rn1.onValueChanged.AddListener(((bool isOn) => UpdateRandomNameCultureSetting(isOn, 1)));
        rn2.onValueChanged.AddListener(((bool isOn) => UpdateRandomNameCultureSetting(isOn, 2)));
        rn3.onValueChanged.AddListener(((bool isOn) => UpdateRandomNameCultureSetting(isOn, 3)));
        rn4.onValueChanged.AddListener(((bool isOn) => UpdateRandomNameCultureSetting(isOn, 4)));
        rn5.onValueChanged.AddListener(((bool isOn) => UpdateRandomNameCultureSetting(isOn, 5)));
        rn6.onValueChanged.AddListener(((bool isOn) => UpdateRandomNameCultureSetting(isOn, 6)));
        rn7.onValueChanged.AddListener(((bool isOn) => UpdateRandomNameCultureSetting(isOn, 7)));
        rn8.onValueChanged.AddListener(((bool isOn) => UpdateRandomNameCultureSetting(isOn, 8)));

        // The Steam Deck check runs only when Steam has initialised. Without Steam, the resolution
        // and fullscreen controls stay visible.
        if (SteamManager.Initialized)
        {
            if (SteamUtils.IsSteamRunningOnSteamDeck())
            {
                // disable resolution dropdown and fullscreen toggle on the Steam Deck
                resolutionDropdown.transform.parent.gameObject.SetActive(false);
                fullscreen.gameObject.SetActive(false);
            }
        }

        // Setup Display section
        resolutions = new List<Resolution>();
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            // Keeps an entry only when its size differs from the entry just before it. This
            // collapses repeats such as one size at several refresh rates: 1920x1080@60 followed
            // by 1920x1080@144 gives a single 1920x1080 entry, the first one. Only neighbouring
            // repeats are dropped.
            if (i <= 0 || Screen.resolutions[i].width != Screen.resolutions[i - 1].width || Screen.resolutions[i].height != Screen.resolutions[i - 1].height)
            {
                resolutions.Add(Screen.resolutions[i]);
            }
        }

        resolutionDropdown.ClearOptions();
        // Stays 0, the first option, if no listed size matches the current one.
        int currentResolutionIndex = 0;
        List<string> options = new List<string>();

        for (int i = 0; i < resolutions.Count; i++)
        {
            string option = resolutions[i].width + " x " + resolutions[i].height;
            options.Add(option);

            // In fullscreen the match is against the display's current mode. In a window it is
            // against the window size, which can differ.
            if (Screen.fullScreen == true)
            {
                if (resolutions[i].width == Screen.currentResolution.width && resolutions[i].height == Screen.currentResolution.height)
                {
                    currentResolutionIndex = i;
                }
            }
            else
            {
                if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
                {
                    currentResolutionIndex = i;
                }
            }
        }

        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();
        resolutionDropdown.onValueChanged.AddListener(SetResolution);

        // Performance boost is offered only in scene build index 0. In other scenes the toggle is
        // hidden and gets no listener, so the setting cannot change there.
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            performanceBoost.gameObject.SetActive(false);
        }
        else
        {
            performanceBoost.isOn = Settings.performanceBoost;
            performanceBoost.onValueChanged.AddListener((bool isOn) => Settings.performanceBoost = isOn);
        }

        fullscreen.isOn = Screen.fullScreen;
        fullscreen.onValueChanged.AddListener(SetFullScreen);

        screenSafeZone.gameObject.SetActive(false);
        fps60.gameObject.SetActive(false);

        uiScale.value = Settings.uiScale;
        uiScale.onValueChanged.AddListener(SetUIScale);

        pixelFont.isOn = Settings.usePixelFont;
        // Stores the choice first and then refreshes every font, so the change shows at once.
        pixelFont.onValueChanged.AddListener((isOn)=>
        {
            Settings.usePixelFont = isOn;
            MySingleton<FontManager>.Instance.UpdateAllFonts();
        });

        flagOverlay.isOn = Settings.flagOverlay;
        flagOverlay.onValueChanged.AddListener((isOn) =>
        {
            Settings.flagOverlay = isOn;
        });

        colorSchemeDropdown.ClearOptions();

        colorSchemeDropdown.AddOptions(new List<string>()
        {
            LocalizationSystem.Localize("colorscheme_light"),
            LocalizationSystem.Localize("colorscheme_dark")
        });
        // Uses the same ordering rule as the timescale dropdown: each option's position is cast to
        // ColorScheme.
        colorSchemeDropdown.value = (int)Settings.colorScheme;
        colorSchemeDropdown.RefreshShownValue();
        colorSchemeDropdown.onValueChanged.AddListener(SetColorScheme);

        // Volumes are read from and written to AudioLevelManager under separate game, UI and music
        // keys rather than kept in Settings.
        gameVolume.value = MySingleton<AudioLevelManager>.Instance.GetValue(AudioLevelManager.gameAudioKey);
        gameVolume.onValueChanged.AddListener(SetGameVolume);

        uiVolume.value = MySingleton<AudioLevelManager>.Instance.GetValue(AudioLevelManager.uiAudioKey);
        uiVolume.onValueChanged.AddListener(SetUIVolume);

        musicVolume.value = MySingleton<AudioLevelManager>.Instance.GetValue(AudioLevelManager.musicAudioKey);
        musicVolume.onValueChanged.AddListener(SetMusicVolume);

        // In scene 0 the close button gets no listener, so the menu cannot be closed from its own
        // button there. In other scenes, closing deactivates this GameObject.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            // Hide close button
            closeButton.gameObject.SetActive(false);

            // Resize list
            scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, 180);
            scrollBar.sizeDelta = new Vector2(scrollBar.sizeDelta.x, 180);
        }
        else
        {
            closeButton.onClick.AddListener(OnCancel);
        }
    }

    /// <summary>
    /// Adds the culture only if it is absent, so turning a toggle on repeatedly adds it once.
    /// Turning it off removes it. Example: rn3 on adds (RandomNameCulture)3, and rn3 off removes
    /// it.
    /// </summary>
    private void UpdateRandomNameCultureSetting(bool isOn, int index)
    {
        if (isOn && !Settings.randomNameCultures.Contains((RandomNameCulture)index))
        {
            Settings.randomNameCultures.Add((RandomNameCulture)index);
        }
        if (!isOn)
        {
            Settings.randomNameCultures.Remove((RandomNameCulture)index);
        }
    }

    // Changes the game's color scheme to the index corresponding to the selected label.
    private void SetColorScheme(int value)
    {
        Settings.colorScheme = (ColorScheme)value;
    }

    private void SetTimeScale(int value)
    {
        Settings.timeScale = (TimeScale)value;
    }

    private void Set60fps(bool isOn)
    {
        // 60 caps the frame rate, while -1 returns to the platform's default rate.
        Application.targetFrameRate = isOn ? 60 : -1;
        Settings.mobile60fps = isOn;
    }

    // Sets UI scale
    private void SetUIScale(float value)
    {
        Settings.uiScale = value;
        // Stores the value before announcing it, so listeners of ActionService.UIScaleChanged see
        // Settings already updated.
        ActionService.UIScaleChanged(Settings.uiScale);
    }

    //Sets scroll sensitivity for zoom scroll
    private void SetScrollSensitivity(float value)
    {
        Settings.scrollSensitivity = value;
    }

    private void SetMusicVolume(float value)
    {
        MySingleton<AudioLevelManager>.Instance.SetValue(AudioLevelManager.musicAudioKey, value);
    }
    private void SetUIVolume(float value)
    {
        MySingleton<AudioLevelManager>.Instance.SetValue(AudioLevelManager.uiAudioKey, value);
    }
    private void SetGameVolume(float value)
    {
        MySingleton<AudioLevelManager>.Instance.SetValue(AudioLevelManager.gameAudioKey, value);
    }

    //Hides the settings menu.
    void OnCancel()
    {
        // Start runs only once per component, so reopening the menu later keeps the listeners
        // added when it was first shown.
        this.gameObject.SetActive(false);
    }

    // Sets screen fullScreen to the value of if the toggle is on or not.
    private void SetFullScreen(bool isOn)
    {
        // Changes only the fullscreen state and keeps the current resolution.
        Screen.fullScreen = isOn;
    }

    // Adjusts screen resolution upon player change in resolution dropdown.
    private void SetResolution(int resolutionIndex)
    {
        // The dropdown index maps directly into resolutions because both were filled in the same
        // loop order. The current fullscreen state is kept.
        Resolution resolution = resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }
}
