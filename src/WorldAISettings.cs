using UnityEngine;

/// <summary>
/// Holds the world AI options that the god mode panel edits. They are kept in PlayerPrefs as one
/// JSON string, written by PlayerPrefsManager together with the other settings.
/// </summary>
public class WorldAISettings : MySingletonPersistent<WorldAISettings>
{
    private const string PREFS_KEY = "worldAISettings";

    public AISettings aiSettings = new AISettings();

    public override void Awake()
    {
        base.Awake();
        if (Instance != this)
        {
            return;
        }
        // PlayerPrefsManager may wake first and find no instance yet, so the settings load here too.
        LoadSettings();
    }

    public void LoadSettings()
    {
        // Options missing from an older string keep the defaults of a new AISettings.
        string json = PlayerPrefs.GetString(PREFS_KEY, "");
        aiSettings = string.IsNullOrEmpty(json) ? new AISettings() : JsonUtility.FromJson<AISettings>(json) ?? new AISettings();
    }

    public void SaveSettings()
    {
        PlayerPrefs.SetString(PREFS_KEY, JsonUtility.ToJson(aiSettings));
    }
}
