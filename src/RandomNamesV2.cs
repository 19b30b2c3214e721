using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Generates nation, city, alliance and union names from the cultures chosen in
/// Settings.randomNameCultures. Built-in name parts come from Resources/RandomNames; the Custom
/// culture uses the player's lists kept in RandomNameSettings.json.
/// </summary>
public class RandomNamesV2 : MySingletonPersistent<RandomNamesV2>
{
    private const string SETTINGS_FILENAME = "RandomNameSettings.json";
    /// <summary>
    /// Attempts at finding a name that nothing uses yet before a repeat is accepted.
    /// </summary>
    private const int UNIQUE_NAME_TRIES = 10;

    [Serializable]
    private class CultureNames : RandomNameSettings
    {
        public RandomNameCulture culture;
        /// <summary>
        /// Like allianceNames, each entry is a template where {0} is the leader's name.
        /// </summary>
        public string[] unionNames = new string[0];
    }

    [Serializable]
    private class NameData
    {
        public List<CultureNames> cultures = new List<CultureNames>();
    }

    public RandomNameSettings userSettings = new RandomNameSettings();

    // The first culture in the data is the fallback for any culture that has no lists.
    private List<CultureNames> cultures;

    private string SettingsPath => Path.Combine(Application.persistentDataPath, SETTINGS_FILENAME);

    public override void Awake()
    {
        base.Awake();
        if (Instance != this)
        {
            return;
        }
        cultures = JsonUtility.FromJson<NameData>(Resources.Load<TextAsset>("RandomNames").text).cultures;
        LoadUserSettings();
    }

    private void LoadUserSettings()
    {
        if (!File.Exists(SettingsPath))
        {
            return;
        }
        RandomNameSettings loaded = JsonUtility.FromJson<RandomNameSettings>(File.ReadAllText(SettingsPath));
        if (loaded == null)
        {
            return;
        }
        // A hand-edited file may leave lists out or null; those read as empty.
        loaded.firstNames ??= new string[0];
        loaded.lastNames ??= new string[0];
        loaded.fullNames ??= new string[0];
        loaded.allianceNames ??= new string[0];
        userSettings = loaded;
    }

    /// <summary>
    /// Takes the comma-separated lists of the random names window. Names are only saved when they
    /// can be used: full names, or first names together with last names, or no names at all.
    /// </summary>
    public bool SaveNewSettings(string firstNames, string lastNames, string fullNames, string allianceNames)
    {
        RandomNameSettings newSettings = new RandomNameSettings()
        {
            firstNames = SplitList(firstNames),
            lastNames = SplitList(lastNames),
            fullNames = SplitList(fullNames),
            allianceNames = SplitList(allianceNames)
        };

        bool anyNames = newSettings.firstNames.Length + newSettings.lastNames.Length + newSettings.fullNames.Length > 0;
        // First names alone can't make a name: a two-part name with no first name drawn needs a last name.
        if ((anyNames && !newSettings.CanUseCustomNames()) || (newSettings.firstNames.Length > 0 && newSettings.lastNames.Length == 0))
        {
            ModalAlertPanel.Instance.Show("Names not saved.", "Give at least one full name, or both first names and last names.", true);
            return false;
        }

        userSettings = newSettings;
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SettingsPath, JsonUtility.ToJson(userSettings, true));
        return true;
    }

    private static string[] SplitList(string text)
    {
        return (text ?? "").Split(',').Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
    }

    public string GenerateAnyNationName(out RandomNameCulture culture, bool allowRepeats)
    {
        culture = GetRandomCulture();
        return GenerateName(culture, allowRepeats);
    }

    public string GenerateAnyCityName()
    {
        return GenerateName(GetRandomCulture(), false);
    }

    /// <summary>
    /// Unless repeats are allowed, a name held by a living nation or a city is drawn again a few
    /// times before it is used anyway.
    /// </summary>
    public string GenerateName(RandomNameCulture culture, bool allowRepeats)
    {
        string name = NameFromCulture(culture);
        for (int i = 0; i < UNIQUE_NAME_TRIES && !allowRepeats && IsNameTaken(name); i++)
        {
            name = NameFromCulture(culture);
        }
        return name;
    }

    public string GetAllianceName(Nation n)
    {
        // The player's alliance names get the same share as any other chosen culture.
        bool useCustom = Settings.randomNameCultures.Contains(RandomNameCulture.Custom) && userSettings.allianceNames.Length > 0
            && UnityEngine.Random.Range(0, Settings.randomNameCultures.Count) == 0;
        return NameFromTemplates(useCustom ? userSettings.allianceNames : GetCultureOf(n).allianceNames, n);
    }

    public string GetUnionName(Nation n)
    {
        return NameFromTemplates(GetCultureOf(n).unionNames, n);
    }

    private string NameFromTemplates(string[] templates, Nation n)
    {
        if (templates.Length == 0)
        {
            templates = cultures[0].allianceNames;
        }
        string name = string.Format(templates.GetRandom(), n.name);
        for (int i = 0; i < UNIQUE_NAME_TRIES && Events.alliances != null && Events.alliances.Any(a => a.name == name); i++)
        {
            name = string.Format(templates.GetRandom(), n.name);
        }
        return name;
    }

    private string NameFromCulture(RandomNameCulture culture)
    {
        if (culture == RandomNameCulture.Custom && userSettings.CanUseCustomNames())
        {
            return userSettings.GetAnyCombination();
        }
        return GetCulture(culture).GetFistLastCombination();
    }

    private RandomNameCulture GetRandomCulture()
    {
        List<RandomNameCulture> usable = Settings.randomNameCultures.Where(c => c != RandomNameCulture.Custom || userSettings.CanUseCustomNames()).ToList();
        return usable.Count > 0 ? usable.GetRandom() : cultures[0].culture;
    }

    private CultureNames GetCulture(RandomNameCulture culture)
    {
        return cultures.Find(c => c.culture == culture) ?? cultures[0];
    }

    /// <summary>
    /// Nations don't keep their culture, so it is recognised from the name parts; a name from
    /// custom lists gets a random chosen culture.
    /// </summary>
    private CultureNames GetCultureOf(Nation n)
    {
        string name = n.name ?? "";
        return cultures.Find(c => c.fullNames.Contains(name) || c.firstNames.Any(part => name.StartsWith(part)))
            ?? GetCulture(GetRandomCulture());
    }

    private static bool IsNameTaken(string name)
    {
        return (Events.allNations != null && Events.allNations.Any(n => !n.destroyed && n.name == name))
            || (Events.allCities != null && Events.allCities.Any(c => c.name == name));
    }
}
