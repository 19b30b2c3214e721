using UnityEngine;
using System;
using System.Linq;
/// <summary>
/// Refreshes the Steam and Discord status line every 10 seconds, with a session start stamp.
/// </summary>
public class RichPresenceTimer : MonoBehaviour
{
    private float timer;
    private long startTime;
    private bool startTimeSet;

    // Start is called before the first frame update
    void Start()
    {
        // The timer restarts whenever setup or the active simulation begins.
        Session.Instance.setupStateStarted += StartNewTimer;
        Session.Instance.activeStateStarted += StartNewTimer;
    }

    private void OnDisable()
    {
        Session.Instance.setupStateStarted -= StartNewTimer;
        Session.Instance.activeStateStarted -= StartNewTimer;
    }

    void StartNewTimer()
    {
        // Unix seconds, the form the Discord call receives as the start time.
        startTime = Convert.ToInt64((DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds);
        startTimeSet = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing is sent until one of the session states has begun.
        if (!startTimeSet)
        {
            return;
        }
        // Unscaled time keeps the interval steady when game speed changes or pauses.
        timer -= Time.unscaledDeltaTime;
        //Let's update every 10 seconds
        if(timer < 0)
        {
            timer = 10;
            if(Session.Instance.activeStateOn)
            {
                ActionService.SteamRichPresence("#Status_SimulatingWorldInTheYearX", TimeFunctions.GetCurrentYear());
                // With no nation active the leader's name is empty; the leader is the nation with
                // the largest area.
                ActionService.DiscordRichPresence($"Simulating a World in {TimeFunctions.GetCurrentYear()}", $"{Events.activeNations.OrderByDescending(o => o.area).FirstOrDefault()?.name} is in the lead!", startTime);
            }
            else
            {
                // -1 is passed as the value when there is no year to show.
                ActionService.SteamRichPresence("#Status_EditingScenario", -1);
                ActionService.DiscordRichPresence("Editing a Scenario", $"Nation count: {Events.activeNations.Count}", startTime);
            }
        }
    }
}
