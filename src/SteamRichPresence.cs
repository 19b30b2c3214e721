/*
 * Forwards ActionService rich presence events to Steam, subscribing only when Steam is initialized
 * and unsubscribing in OnDisable.
 */
using UnityEngine;
using Steamworks;

public class SteamRichPresence : MySingletonPersistent<SteamRichPresence>
{
    void Start()
    {
        if (SteamManager.Initialized)
        {
            ActionService.steamRichPresence += SendMessage;
        }
    }

    private void SendMessage(string token, int year)
    {
        // Enable / Disable

        if (!Settings.richPresence)
        {
            // Clears the display token when the setting is off.
            SteamFriends.SetRichPresence("steam_display", null);
            return;
        }

        // Set Year

        if (year >= 0)
        {
            SteamFriends.SetRichPresence("currentYear", year.ToString());
        }

        // Set Token
        SteamFriends.SetRichPresence("steam_display", token);

    }

    private void OnDisable()
    {
        ActionService.steamRichPresence -= SendMessage;
    }

}
