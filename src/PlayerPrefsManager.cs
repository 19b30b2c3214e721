/*
 * Loads saved game settings from PlayerPrefs into the static Settings fields when the persistent
 * singleton wakes. It writes them back when OnQuit is called, when the app pauses, and on every
 * active-scene change after the first. Load and save use the same keys. Booleans are stored as
 * ints through GetValue and SetValue. Both directions also forward to WorldAISettings when an
 * instance exists.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerPrefsManager : MySingletonPersistent<PlayerPrefsManager>
{
    /// <summary>
    /// Set by the first activeSceneChanged event, which is skipped so settings just loaded are not
    /// saved again straight away.
    /// </summary>
    private bool firstSceneChangeDone;

    public override void Awake()
    {
        base.Awake();
        // Only the registered instance loads settings; a second copy returns here without reading
        // PlayerPrefs.
        if (PlayerPrefsManager.Instance != this)
        {
            return;
        }
        LoadSettings();
    }

    private void OnEnable()
    {
        SceneManager.activeSceneChanged += OnSceneChanged;
    }

    private void OnDisable()
    {
        SceneManager.activeSceneChanged -= OnSceneChanged;
    }

    private void LoadSettings()
    {
        Settings.scrollSensitivity = PlayerPrefs.GetFloat("scrollSensitivity", 1f);
        Settings.timeScale = (TimeScale)PlayerPrefs.GetInt("timescale", 1);
        // This key has no explicit default, so the UI scale is 0 until a value has been saved.
        Settings.uiScale = PlayerPrefs.GetFloat("uiSize");
        Settings.mobile60fps = GetValue("mobile60fps");
        Settings.usePixelFont = GetValue("usePixelFont");
        Settings.safeZone = GetValue("safeZone");
        Settings.flagOverlay = GetValue("flagOverlay", true);
        Settings.richPresence = GetValue("richPresence", true);
        Settings.presetDiplomacyAlliances = GetValue("presetDiplomacyAlliances", true);
        Settings.presetDiplomacyPuppets = GetValue("presetDiplomacyPuppets", true);
        Settings.presetDiplomacyWars = GetValue("presetDiplomacyWars", true);
        Settings.displayNationNames = GetValue("displayNationNames", true);
        Settings.displayCityNames = GetValue("displayCityNames", true);
        Settings.displayNameLook = (Settings.NationDisplay)PlayerPrefs.GetInt("displayNationLook");
        Settings.randomCityNames = GetValue("randomCityNames");
        // Stored as comma-separated ints, for example "1,2,3,4,5", which becomes five cultures.
        // Empty entries are dropped, and int.Parse throws on any non-numeric entry. When the key
        // is absent, the default list depends on the system language.
        Settings.randomNameCultures = (from entry in PlayerPrefs.GetString("randomNameCultures", GetDefaultCultures()).Split(",", StringSplitOptions.RemoveEmptyEntries) select (RandomNameCulture)int.Parse(entry)).ToList();
        Settings.colorScheme = (ColorScheme)PlayerPrefs.GetInt("colorScheme", 1);
        if (WorldAISettings.HasInstance())
        {
            WorldAISettings.Instance.LoadSettings();
        }
    }

    private string GetDefaultCultures()
    {
        switch (LocalizationSystem.GetDefaultLanguage())
        {
            case LocalizationSystem.Language.SimplifiedChinese:
                return "8";
            case LocalizationSystem.Language.Russian:
                return "6";
            case LocalizationSystem.Language.Ukrainian:
                return "7";
            default:
                return "1,2,3,4,5";
        }
    }

    private void SaveSettings()
    {
        PlayerPrefs.SetFloat("scrollSensitivity", Settings.scrollSensitivity);
        PlayerPrefs.SetInt("timescale", (int)Settings.timeScale);
        PlayerPrefs.SetFloat("uiSize", Settings.uiScale);
        SetValue("mobile60fps", Settings.mobile60fps);
        SetValue("usePixelFont", Settings.usePixelFont);
        SetValue("richPresence", Settings.richPresence);
        SetValue("safeZone", Settings.safeZone);
        SetValue("flagOverlay", Settings.flagOverlay);
        SetValue("presetDiplomacyAlliances", Settings.presetDiplomacyAlliances);
        SetValue("presetDiplomacyPuppets", Settings.presetDiplomacyPuppets);
        SetValue("presetDiplomacyWars", Settings.presetDiplomacyWars);
        SetValue("displayNationNames", Settings.displayNationNames);
        SetValue("displayCityNames", Settings.displayCityNames);
        PlayerPrefs.SetInt("displayNationLook", (int)Settings.displayNameLook);
        SetValue("randomCityNames", Settings.randomCityNames);
        // Written back in the same comma-separated form that LoadSettings parses.
        PlayerPrefs.SetString("randomNameCultures", string.Join(",", Settings.randomNameCultures.Select((RandomNameCulture value) => (int)value)));
        PlayerPrefs.SetInt("colorScheme", (int)Settings.colorScheme);
        if (WorldAISettings.HasInstance())
        {
            WorldAISettings.Instance.SaveSettings();
        }
        // Flushes all the Set calls above to persistent storage.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Any nonzero stored int reads as true. A missing key falls back to baseValue, so
    /// GetValue("flagOverlay", true) returns true on first launch.
    /// </summary>
    private bool GetValue(string key, bool baseValue = false)
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt(key, baseValue ? 1 : 0));
    }

    private void SetValue(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public void OnQuit()
    {
        SaveSettings();
    }

    private void OnApplicationPause(bool pause)
    {
        // Saves only when the app is being paused, not when it resumes.
        if (pause)
        {
            SaveSettings();
        }
    }

    private void OnSceneChanged(Scene arg0, Scene arg1)
    {
        // The first scene change arrives right after startup, so no save is made then.
        if (!firstSceneChangeDone)
        {
            firstSceneChangeDone = true;
            return;
        }
        SaveSettings();
    }
}
