/*
 * Translates string keys into the player's chosen language. Init builds one key-to-text dictionary
 * per language from the loader's tables and picks the starting language; Localize initializes
 * lazily on first use, looks the key up in the dictionary for the current language and falls back
 * to the key itself. ChangeLanguage switches the language, persists it to PlayerPrefs for the next
 * start and raises languageChanged so listeners such as TextLocalizer can refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationSystem
{
    public enum Language
    {
        English,
        German,
        French,
        Italian,
        BrazilianPortuguese,
        Spanish,
        LatinSpanish,
        Finnish,
        Turkish,
        Polish,
        Russian,
        SimplifiedChinese,
        Ukrainian,
        Japanese
    }

    /// <summary>
    /// Set by Init from GetDefaultLanguage or by ChangeLanguage; Localize runs Init first when
    /// needed, so lookups never use it before it is chosen.
    /// </summary>
    private static LocalizationSystem.Language current_language;

    /// <summary>
    /// Guards the one-time load in Localize; set last in Init, after every dictionary is filled.
    /// </summary>
    private static bool isInit;

    private static Dictionary<string, string> localizedEN;
    private static Dictionary<string, string> localizedDE;
    private static Dictionary<string, string> localizedPL;
    private static Dictionary<string, string> localizedFR;
    private static Dictionary<string, string> localizedIT;
    private static Dictionary<string, string> localizedPTBR;
    private static Dictionary<string, string> localizedES;
    private static Dictionary<string, string> localizedESLA;
    private static Dictionary<string, string> localizedTR;
    private static Dictionary<string, string> localizedUA;
    private static Dictionary<string, string> localizedRU;
    private static Dictionary<string, string> localizedSC;
    private static Dictionary<string, string> localizedJP;
    private static Dictionary<string, string> localizedFI;

    /// <summary>
    /// Raised only by ChangeLanguage, not by Init, so the first language choice gives no
    /// notification.
    /// </summary>
    public static event Action languageChanged;

    public static LocalizationSystem.Language GetCurrentLanguage() => current_language;

    public static void ChangeLanguage(LocalizationSystem.Language lang)
    {
        current_language = lang;
        // Stored as the enum name, e.g. "LatinSpanish", which GetDefaultLanguage turns back into
        // the value with Enum.Parse; renaming an enum member changes what stored preferences
        // match.
        PlayerPrefs.SetString("language", lang.ToString());
        languageChanged?.Invoke();
    }

    /// <summary>
    /// Loads both text tables, then reads each language column into its own dictionary. Each id
    /// picks the first header column whose name contains it, and cells left empty in that column
    /// fall back to the English column. Calling it again reloads everything and resets the language
    /// to the stored or system default.
    /// </summary>
    public static void Init()
    {
        var loader = new LocLoader();
        loader.LoadCSV();

        current_language = LocalizationSystem.GetDefaultLanguage();
        LocalizationSystem.localizedEN = loader.GetDictionaryValues("en");
        LocalizationSystem.localizedDE = loader.GetDictionaryValues("de");
        LocalizationSystem.localizedPL = loader.GetDictionaryValues("pl");
        LocalizationSystem.localizedFR = loader.GetDictionaryValues("fr");
        LocalizationSystem.localizedIT = loader.GetDictionaryValues("it");
        LocalizationSystem.localizedPTBR = loader.GetDictionaryValues("pt-br");
        LocalizationSystem.localizedES = loader.GetDictionaryValues("es");
        LocalizationSystem.localizedESLA = loader.GetDictionaryValues("es-la");
        LocalizationSystem.localizedTR = loader.GetDictionaryValues("tr");
        LocalizationSystem.localizedUA = loader.GetDictionaryValues("ua");
        LocalizationSystem.localizedRU = loader.GetDictionaryValues("ru");
        LocalizationSystem.localizedSC = loader.GetDictionaryValues("sc");
        LocalizationSystem.localizedFI = loader.GetDictionaryValues("fi");
        LocalizationSystem.localizedJP = loader.GetDictionaryValues("jp");
        LocalizationSystem.isInit = true;
    }

    public static LocalizationSystem.Language GetDefaultLanguage()
    {
        // PlayerPrefs returns an empty string for an absent key, so empty means nothing was stored
        // and the choice falls to the system language.
        string storedLanguage = PlayerPrefs.GetString("language");
        if (!string.IsNullOrEmpty(storedLanguage))
        {
            return (LocalizationSystem.Language)Enum.Parse(typeof(Language), storedLanguage);
        }
        else
        {
            SystemLanguage systemLanguage = Application.systemLanguage;
            // Some system languages map to a regional variant: Portuguese gives
            // BrazilianPortuguese, Spanish gives LatinSpanish, and both Chinese values give
            // SimplifiedChinese. Unlisted system languages end up as English.
            if (systemLanguage == SystemLanguage.German) { return Language.German; }
            if (systemLanguage == SystemLanguage.Chinese || systemLanguage == SystemLanguage.ChineseSimplified) { return Language.SimplifiedChinese; }
            if (systemLanguage == SystemLanguage.French) { return Language.French; }
            if (systemLanguage == SystemLanguage.Italian) { return Language.Italian; }
            if (systemLanguage == SystemLanguage.Portuguese) { return Language.BrazilianPortuguese; }
            if (systemLanguage == SystemLanguage.Spanish) { return Language.LatinSpanish; }
            if (systemLanguage == SystemLanguage.Polish) { return Language.Polish; }
            if (systemLanguage == SystemLanguage.Turkish) { return Language.Turkish; }
            if (systemLanguage == SystemLanguage.Ukrainian) { return Language.Ukrainian; }
            if (systemLanguage == SystemLanguage.Russian) { return Language.Russian; }
            if (systemLanguage == SystemLanguage.Finnish) { return Language.Finnish; }
            if (systemLanguage == SystemLanguage.Japanese) { return Language.Japanese; }
        }
        return Language.English;
    }

    public static string Localize(string key)
    {
        // Null or empty keys return empty text without touching the dictionaries.
        if (string.IsNullOrEmpty(key)) return "";
        if (!LocalizationSystem.isInit) LocalizationSystem.Init();
        string value = "";

        // Each language reads only its own dictionary; a key not found leaves value null through
        // TryGetValue.
        switch (LocalizationSystem.current_language)
        {
            case LocalizationSystem.Language.English:
                LocalizationSystem.localizedEN.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.SimplifiedChinese:
                LocalizationSystem.localizedSC.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.German:
                LocalizationSystem.localizedDE.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.Polish:
                LocalizationSystem.localizedPL.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.Russian:
                LocalizationSystem.localizedRU.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.Ukrainian:
                LocalizationSystem.localizedUA.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.Japanese:
                LocalizationSystem.localizedJP.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.French:
                LocalizationSystem.localizedFR.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.Italian:
                LocalizationSystem.localizedIT.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.Turkish:
                LocalizationSystem.localizedTR.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.Spanish:
                LocalizationSystem.localizedES.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.LatinSpanish:
                LocalizationSystem.localizedESLA.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.BrazilianPortuguese:
                LocalizationSystem.localizedPTBR.TryGetValue(key, out value);
                break;
            case LocalizationSystem.Language.Finnish:
                LocalizationSystem.localizedFI.TryGetValue(key, out value);
                break;
        }
        // Missing or empty translations return the key itself, e.g. Localize("nv_unity") with no
        // entry yields "nv_unity", so a gap shows on screen instead of blank text.
        return string.IsNullOrEmpty(value) ? key : value;
    }

    public static string Localize(string key, params object[] parameters)
    {
        // Formats the localized text with string.Format, e.g. a text "{0} left" with 3 gives "3
        // left"; for an untranslated key the key itself is the format string.
        return string.Format(Localize(key), parameters);
    }
}
