/*
 * Acts as a static event hub: each pair declares an event and a method that raises it, so senders
 * and listeners only share this class. Raising an event with no subscribers does nothing because
 * of the null-conditional invoke.
 */
using System;

public class ActionService
{
    public static event Action<bool> dummy; public static void Dummy(bool state) { dummy?.Invoke(state); }
    
    public static event Action randomSetupPlay; public static void RandomSetupPlay() { randomSetupPlay?.Invoke(); }
    public static event Action scenarioSetupPlay; public static void ScenarioSetupPlay() { scenarioSetupPlay?.Invoke(); }
    public static event Action<AreaPainter.PaintType> paintTypeChanged; public static void PaintTypeChanged(AreaPainter.PaintType paintType) { paintTypeChanged?.Invoke(paintType); }
    /// <summary>
    /// Logs the change and stores it in Settings.fullVersion before notifying, so listeners that
    /// read the setting already see the new value.
    /// </summary>
    public static event Action<bool> fullVersionStateChange; public static void FullVersionStateChange(bool hasAccess) { Logger.Log($"Full Version Access changed to: {hasAccess}", Logger.Category.UnityPurchasing); Settings.fullVersion = hasAccess; fullVersionStateChange?.Invoke(hasAccess); }
    /// <summary>
    /// The -1 defaults for year and timeStamp are passed to listeners unchanged.
    /// </summary>
    public static event Action<string, int> steamRichPresence; public static void SteamRichPresence(string token, int year = -1) { steamRichPresence?.Invoke(token, year); }
    public static event Action<string, string, long> discordRichPresence; public static void DiscordRichPresence(string details, string state, long timeStamp = -1) { discordRichPresence?.Invoke(details, state, timeStamp); }
    public static event Action<float> uiScaleChanged; public static void UIScaleChanged(float scale) { uiScaleChanged?.Invoke(scale); }    
}
