/*
 * Edit-mode-capable singleton holding the font libraries per language. GetFontFamily returns the
 * Chinese or Japanese library for those languages and the base one otherwise.
 * GetOutlineMaterialName names that library's black-outline material in pixel or basic style, per
 * Settings.usePixelFont.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FontManager : MySingleton<FontManager>
{
    [SerializeField] public SO_LanguageFontLibrary baseFontFamily;
    [SerializeField] public SO_LanguageFontLibrary chineseFontFamily;
    [SerializeField] public SO_LanguageFontLibrary japaneseFontFamily;

    public override void Awake()
    {
        base.Awake();
    }

    public void UpdateAllFonts()
    {
        // Inactive switchers are skipped; they refresh themselves in OnEnable.
        FontSwitcher[] fontSwitchers = FindObjectsByType<FontSwitcher>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);

        foreach (FontSwitcher fontSwitcher in fontSwitchers)
        {
            fontSwitcher.UpdateFont();
        }
    }

    public string GetOutlineMaterialName()
    {
        if (!Settings.usePixelFont)
        {
            return GetFontFamily().basicTextMaterialOutlineBlack.name;
        }
        else
        {
            return GetFontFamily().pixelTextMaterialOutlineBlack.name;
        }
    }

    public SO_LanguageFontLibrary GetFontFamily()
    {
        switch(LocalizationSystem.GetCurrentLanguage())
        {
            case LocalizationSystem.Language.SimplifiedChinese:
                return chineseFontFamily;
            case LocalizationSystem.Language.Japanese:
                return japaneseFontFamily;
        }

        return baseFontFamily;
    }
}
