/*
 * Connects the game's rich presence event to the Discord Game SDK. Start creates the SDK client
 * and subscribes SetPresence to ActionService.discordRichPresence. Update pumps SDK callbacks
 * every frame. SetPresence builds an activity and either publishes or clears it, depending on
 * Settings.richPresence. An exception thrown from the SDK calls in Start, Update, UpdateStatus or
 * ClearStatus destroys the object, and OnDisable then unsubscribes and disposes the client.
 */
using System;
using Discord;
using UnityEngine;

public class DiscordRichPresence : MySingletonPersistent<DiscordRichPresence>
{
    private long clientId = 0;
    private Discord.Discord discord;

    private void Start()
    {
        try
        {
            discord = new Discord.Discord(clientId, (UInt64)CreateFlags.NoRequireDiscord);
            // The subscription happens only after the client was created, so a failed setup never
            // routes presence events here.
            ActionService.discordRichPresence += SetPresence;
        }
        catch (ResultException e)
        {
            Logger.Warning($"Discord Setup Failed: {e.Result}", Logger.Category.SteamAPI);
            Destroy(gameObject);
            return;
        }

    }

    private void OnDisable()
    {
        ActionService.discordRichPresence -= SetPresence;
        // The null-conditional covers a Start that threw before discord was assigned.
        discord?.Dispose();
    }

    private void Update()
    {
        try
        {
            // The result callbacks of UpdateActivity and ClearActivity only fire from inside this
            // pump.
            discord.RunCallbacks();
        }
        catch
        {
            Destroy(gameObject);
        }
       
    } 

    private void SetPresence(string details, string state, long timestamp)
    {
        // A negative timestamp means "now", given as whole seconds since the Unix epoch.
        if (timestamp < 0)
        {
            var timeSpan = (DateTime.UtcNow - DateTime.UnixEpoch);
            timestamp = Convert.ToInt64(timeSpan.TotalSeconds);
        }

        var activity = new Discord.Activity
        {
            Details = details,
            State = state,
            Assets = 
            {
                LargeImage = "game_logo_1",
                LargeText = "Play now on PC or Mobile!",
            },
            Timestamps = 
            {
                Start = timestamp,
            }
        };

        // The activity is built in every case but sent only when the setting is on; otherwise any
        // shown activity is cleared.
        if (Settings.richPresence)
        {
            this.UpdateStatus(activity);
        }
        else
        {
            this.ClearStatus();
        }
    }

    private void UpdateStatus(Discord.Activity activity)
    {
        try
        {
            discord.GetActivityManager().UpdateActivity(activity, res =>
            {
                // A non-Ok result only logs, while a thrown exception destroys the object.
                if (res != Discord.Result.Ok)
                {
                    UnityEngine.Debug.LogWarning("Failed to connect to Discord");
                }
            });
        }
        catch
        {
            Destroy(gameObject);
        }
        
    }

    private void ClearStatus()
    {
        try
        {
            discord.GetActivityManager().ClearActivity(res =>
            {
                if (res != Discord.Result.Ok)
                {
                    UnityEngine.Debug.LogWarning("Failed to connect to Discord");
                }
            });
        }
        catch
        {
            Destroy(gameObject);
        }
        
    }
}
