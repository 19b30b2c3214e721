/*
 * Applies a font asset and shared material from the current language's library to this object's
 * TextMeshProUGUI, based on its fontType and the pixel-font setting. It refreshes on enable and on
 * each language change while enabled, and FontManager.UpdateAllFonts and UpdateType also call
 * UpdateFont.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class FontSwitcher : MonoBehaviour
{
    public FontType fontType;

    TextMeshProUGUI text;

    void OnEnable()
    {
        UpdateFont();

        LocalizationSystem.languageChanged += UpdateFont;
    }

    void OnDisable()
    {
        LocalizationSystem.languageChanged -= UpdateFont;
    }

    public void UpdateFont()
    {
        // Fetched on first use, since no earlier method caches it.
        if (text == null)
        {
            text = GetComponent<TextMeshProUGUI>();
        }

        SO_LanguageFontLibrary fontLibrary = FontManager.Instance.GetFontFamily();
        bool pixelFont = Settings.usePixelFont;

        // In pixel mode every type uses pixelTextAsset and differs only by material, and Title
        // then borrows the black-outline material.
        switch (fontType)
        {
            case FontSwitcher.FontType.NormalText:
                text.font = pixelFont ? fontLibrary.pixelTextAsset : fontLibrary.basicTextAsset;
                text.fontSharedMaterial = pixelFont ? fontLibrary.pixelTextMaterial : fontLibrary.basicTextMaterial;
                break;

            case FontSwitcher.FontType.NormalTextUnderlay:
                text.font = pixelFont ? fontLibrary.pixelTextAsset : fontLibrary.basicTextAsset;
                text.fontSharedMaterial = pixelFont ? fontLibrary.pixelTextMaterialUnderlay : fontLibrary.basicTextMaterialUnderlay;
                break;

            case FontSwitcher.FontType.MapText:
                text.font = pixelFont ? fontLibrary.pixelTextAsset : fontLibrary.basicTextAsset;
                text.fontSharedMaterial = pixelFont ? fontLibrary.pixelTextMaterialOutlineBlack : fontLibrary.basicTextMaterialOutlineBlack;
                break;

            case FontSwitcher.FontType.LargeMapText:
                text.font = pixelFont ? fontLibrary.pixelTextAsset : fontLibrary.basicTextAsset;
                text.fontSharedMaterial = pixelFont ? fontLibrary.pixelTextMaterialOutlineWhite : fontLibrary.basicTextMaterialOutlineWhite;
                break;

            case FontSwitcher.FontType.Title:
                text.font = pixelFont ? fontLibrary.pixelTextAsset : fontLibrary.titleTextAsset;
                text.fontSharedMaterial = pixelFont ? fontLibrary.pixelTextMaterialOutlineBlack : fontLibrary.titleTextMaterial;
                break;

            case FontSwitcher.FontType.BoldText:
                text.font = pixelFont ? fontLibrary.pixelTextAsset : fontLibrary.boldTextAsset;
                text.fontSharedMaterial = pixelFont ? fontLibrary.pixelTextMaterial : fontLibrary.boldTextMaterial;
                break;
        }
    }

    public void UpdateType(FontSwitcher.FontType _fontType)
    {
        // Setting fontType directly doesn't refresh; this setter does, and only on a real change.
        if (fontType != _fontType)
        {
            fontType = _fontType;

            UpdateFont();
        }
    }

    public void PreEnableUpdate()
    {
        // Fetches the component again and applies the font without waiting for OnEnable, e.g. to
        // set up text before its object is activated.
        text = GetComponent<TextMeshProUGUI>();

        UpdateFont();
    }

    /// <summary>
    /// Unity stores serialized enum fields by number, so reordering or inserting members changes
    /// what existing fontType settings select.
    /// </summary>
    public enum FontType
    {
        NormalText,
        Title,
        BoldText,
        MapText,
        LargeMapText,
        NormalTextUnderlay,
    }
}
