/*
 * Checks the localization lookup, and that choosing a map from the main menu starts its setup.
 */
using System.Linq;
using Xunit;

public class FoundationTests
{
    [Fact]
    public void LocalizationReadsTheLanguageColumnAndFallsBackToTheKey()
    {
        using var run = new GameRun();
        Assert.Equal("Spiel speichern", Translate("pm_save", LocalizationSystem.Language.German));
        Assert.Equal("Save game", Translate("pm_save", LocalizationSystem.Language.English));
        // A key with no row comes back unchanged.
        Assert.Equal("no_such_key", LocalizationSystem.Localize("no_such_key"));
    }

    /// <summary>
    /// The language is changed globally, so the order of calls decides what later lookups in the
    /// same run return.
    /// </summary>
    static string Translate(string key, LocalizationSystem.Language language)
    {
        LocalizationSystem.ChangeLanguage(language);
        return LocalizationSystem.Localize(key);
    }

    [Fact]
    public void PlayingAMapFromTheMenuOpensTheSetupDialog()
    {
        using var run = new GameRun();
        run.Do("click MainMenu.newGameTgl", "wait 1", "list ListingPage_NewGame.mapRowPrefab");
        Assert.Contains("Continents", run.Output);
        run.Do("click ListingPage_NewGame.mapRowPrefab(Clone).selfToggle", "click ListingPage_NewGame.showcase.playButton", "wait 2");
        // Playing a listed map sets the start state to an empty map and opens the setup dialog,
        // found by its header text.
        Assert.Equal(SimStartState.PlayEmptyMap, Settings.initState);
        Assert.Equal(LocalizationSystem.Localize("setup_method"), UnityEngine.Object.FindFirstObjectByType<ModalWindowPanel>().GetComponentsInChildren<TMPro.TMP_Text>()
            .First(t => t.name == "ModalWindowPanel.headerText").text);
        // Faded in, the overlay that blocked clicks while the scene changed takes none.
        run.Do("wait 1");
        Assert.False(Player.Find("FadeCanvas.screen").GetComponent<UnityEngine.UI.Image>().raycastTarget);
        Assert.Equal(0, UnityEngine.Engine.errors);
    }
}
