/*
 * Static, process-wide settings read and written from anywhere: name generator cultures, nation
 * display toggles, popup choices, and simulation and general options, with field initializers as
 * defaults. The name-visibility helpers combine displayNationNames, displayNameLook and the map's
 * alliance view to decide whether a nation's small or large label appears. Every helper returns
 * false while Map.Instance reports alliance view. Because of short-circuiting, Map.Instance is
 * only touched once the earlier conditions hold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO.Compression;

public static class Settings
{
    /// <summary>
    /// Under Large, a nation without a large name gets no label at all, since the small-name checks
    /// accept only Small or Mixed.
    /// </summary>
    public enum NationDisplay
    {
        Mixed,
        Large,
        Small
    }
    public static bool fullVersion = true;
    public static SimStartState initState = SimStartState.Undefined;
    public static int randomNationsToSpawn = 100;
    public static int randomCitiesToSpawn = 0;
    public static float dayZeroTime = 0;
    //Transition boolean for event loading - don't save 
    public static bool gameOpened = false;
    public static bool workshopRulesAccepted = false;
    public static List<Texture2D> customMaps = new List<Texture2D>();

    public static bool performanceBoost = false;
    public static bool mobile60fps = false;


    // Production flags. 

    public static bool usePixelFont = false;
    public static bool safeZone = false;
    public static bool flagOverlay = true;




    #region Name Generator Settings

    /// <summary>
    /// The default is five cultures; the list object is shared, so changes through any reference
    /// affect every reader.
    /// </summary>
    public static List<RandomNameCulture> randomNameCultures = new List<RandomNameCulture>() {
            RandomNameCulture.English,
            RandomNameCulture.Germanic,
            RandomNameCulture.Romance,
            RandomNameCulture.Slavic,
            RandomNameCulture.Scandinavian
        };

    public static bool randomCityNames = false;
    #endregion

    #region Nation Display Settings

    public static NationDisplay displayNameLook = NationDisplay.Mixed;

    public static bool displayNationNames = true;
    public static bool displayCityNames = true;
    public static bool displayCrossings = true;
    public static bool displayTerrain = true;
    public static bool displayIcons = true;
    public static bool displayGold = true;
    public static bool displaySpritePopups = true;

    public static bool displayPuppetColors = false;

    public static bool displayFaintBorders = true;

    /// <summary>
    /// Example: with Mixed and nationWouldHaveLargeName false, this returns true, giving a small
    /// label. With Mixed and true it returns false, leaving the label to ShowLargeNationName.
    /// </summary>
    public static bool ShowSmallNationName(bool nationWouldHaveLargeName)
    {
        return ((displayNationNames && (displayNameLook == NationDisplay.Small || (displayNameLook == NationDisplay.Mixed && !nationWouldHaveLargeName))) && (!Map.Instance.isAllianceView()));
    }
    public static bool ShowSmallNationName(Nation nation)
    {
        return ((displayNationNames && (displayNameLook == NationDisplay.Small || (displayNameLook == NationDisplay.Mixed && !nation.largeName))) && (!Map.Instance.isAllianceView()));
    }
    public static bool ShowLargeNationName(bool nationWouldHaveLargeName)
    {
        return (displayNationNames && displayNameLook != NationDisplay.Small && nationWouldHaveLargeName && (!Map.Instance.isAllianceView()));
    }
    /// <summary>
    /// Unlike the bool overload, this also hides the large name when the nation is in a union. The
    /// small-name overload has no union check, so under Mixed a union member with a large name
    /// shows neither label.
    /// </summary>
    public static bool ShowLargeNationName(Nation nation)
    {
        return (displayNationNames && displayNameLook != NationDisplay.Small && nation.largeName && (!nation.IsInUnion()) && (!Map.Instance.isAllianceView()));
    }
    /// <summary>
    /// This is ShowLargeNationName without the per-nation test, so it tells whether any nation
    /// could get a large label under the current settings.
    /// </summary>
    public static bool LargeNamesCanBeShown()
    {
        return (displayNationNames && displayNameLook != NationDisplay.Small && (!Map.Instance.isAllianceView()));
    }
    #endregion

    #region Autozoom Settings
    public static bool autoHideBottomRow = false;
    public static bool diploView = true;
    public static bool popupWars = false;
    public static bool popupPeaceDeals = false;
    public static bool popupDefeats = true;
    public static bool popupRevolts = true;
    public static bool popupAlliances = true;
    public static bool popupPuppets = true;
    public static bool popupCities = true;
    public static bool popupDonations = true;
    #endregion
    #region Simulation Settings
    #region Time Settings
    public static TimeScale timeScale = TimeScale.Months;
    #endregion
    #region Diplomacy Presets
    public static bool presetDiplomacyAlliances = true;
    public static bool presetDiplomacyPuppets = true;
    public static bool presetDiplomacyWars = true;
    #endregion Diplo Presets
    #endregion
    #region General Settings
    public static float scrollSensitivity = 1;
    public static float uiScale = 0;
    public static ColorScheme colorScheme = ColorScheme.Dark;
    public static bool saveHistory = false;
    public static bool richPresence = true;
    #endregion
}
