using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System.Reflection;

/// <summary>
/// Play stats and achievements. Every update is dropped until the first stats request succeeds.
/// </summary>
public class SteamStatsManager : MySingletonPersistent<SteamStatsManager>
{
    public struct AchievementAPINames
    {
        public string PlayCustomMap;
        public string PlayCustomScenario;
        public string PlayWorkshopItem;
        public string Simulate500Years;
        public string Play24Hours;
        public string Take1000Actions;
        public string OneNationRemaining;
        public string SmallestToBiggest;
        public string TenRevolts;
        public string ThreeLives;
        public string JokuPelle;
    };
    public static AchievementAPINames achievementNames = new AchievementAPINames
    {
        PlayCustomMap = "ACH_PlayCustomMap",
        PlayCustomScenario = "ACH_PlayCustomScenario",
        PlayWorkshopItem = "ACH_PlayWorkshopItem",
        Simulate500Years = "ACH_Simulate500Years",
        Play24Hours = "ACH_Play24Hours",
        Take1000Actions = "ACH_Take1000Actions",
        OneNationRemaining = "ACH_OneNationRemaining",
        SmallestToBiggest = "ACH_SmallestToBiggest",
        TenRevolts = "ACH_TenRevolts",
        ThreeLives = "ACH_ThreeLives",
        JokuPelle = "ACH_JokuPelle"
    };
    public static AchievementAPINames achievementNames2 = new AchievementAPINames
    {
        PlayCustomMap = "ACH_Test1",
        PlayCustomScenario = "ACH_Test2",
        PlayWorkshopItem = "ACH_Test3",
        Simulate500Years = "ACH_Test4",
        Play24Hours = "ACH_Test5",
        Take1000Actions = "ACH_Test6",
        OneNationRemaining = "ACH_Test7",
        SmallestToBiggest = "ACH_Test8",
        TenRevolts = "ACH_Test9",
        ThreeLives = "ACH_Test10",
        JokuPelle = "ACH_Test11"
    };

    /// <summary>
    /// These references must be kept; a Steamworks.NET callback whose object is collected stops
    /// firing.
    /// </summary>
    private Callback<UserStatsReceived_t> userStatsRequestCallback;
    private Callback<UserStatsStored_t> userStatsStoredCallback;

    private bool statsRequestedSuccessfully;
    /// <summary>
    /// Created only when Steam is initialized. IsAchievementUnlocked reads it unguarded, so it must
    /// not be called before that.
    /// </summary>
    private Dictionary<string, bool> achievementStatuses;

    // State variables to affect stats
    private int actionsTaken;
    private float playtime;

    // Start is called before the first frame update
    void Start()
    {
        if (SteamManager.Initialized)
        {
            achievementStatuses = new Dictionary<string, bool>();

            // Register for receiving of steam stat request event
            userStatsRequestCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsRecieved);

            // Register for receiving confirmation of stat storage event (store stat is asynchronous)
            userStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);

            // Asynchronous. The result arrives in OnUserStatsRecieved, and
            // statsRequestedSuccessfully stays false until then.
            SteamUserStats.RequestCurrentStats();
        }
        else
        {
            Logger.Warning("Steamworks not initialized", Logger.Category.SteamAPI);
        }
    }

    // Dispose callbacks when service is removed from scene graph
    private void OnDisable()
    {
        userStatsRequestCallback?.Dispose();
        userStatsStoredCallback?.Dispose();
    }

    // Unlock achievement, optional params for not storing the stats to instantly and to achievements that require the player to flag Iron Man at statsmenu
    public void UnlockAchievement(string apiName, bool storeStats = true, bool ironManRequired = false)
    {
        // Abort if achievement service is not initialized or if the stats are not loaded yet
        if (!SteamManager.Initialized || !statsRequestedSuccessfully)
            return;

        // Iron Man requirement check
        if(ironManRequired && !MySingleton<Events>.Instance.achievementData.ironMan)
        {
            return;
        }

        // Unlock achievement if it's not already unlocked
        if (!IsAchievementUnlocked(apiName))
        {
            Logger.Log($"Achievement {apiName} was unlocked", Logger.Category.SteamAPI);
            SteamUserStats.SetAchievement(apiName);
            // Caching the unlock means repeated calls skip Steam. With storeStats false, the
            // unlock is sent only by a later StoreStats.
            achievementStatuses[apiName] = true;
            if (storeStats)
            {
                SteamUserStats.StoreStats();
            }
        }
    }

    /// <summary>
    /// Check if an achievement is unlocked
    /// </summary>
    /// <param name="apiName">The API name of the achievement</param>
    /// <returns>True if the achievement is unlocked</returns>
    public bool IsAchievementUnlocked(string apiName)
    {
        // Get the cached status value, if set earlier
        if (achievementStatuses.ContainsKey(apiName))
        {
            return achievementStatuses[apiName];
        }

        // If the value wasn't cached, fetch it from Steam, cache it and return it to the caller
        bool unlocked;
        // A failed lookup is not cached, so unknown names are queried from Steam on every call.
        if (SteamUserStats.GetAchievement(apiName, out unlocked))
        {
            achievementStatuses[apiName] = unlocked;
            return unlocked;
        }

        // If the achievement doesn't exist, the operation will fail.
        // Better to just say yes, to prevent the achievement from being unlocked.
        return true;
    }

    public void StoreSteamStats()
    {
        if (!SteamManager.Initialized) return;
        SteamUserStats.StoreStats();
    }

    public void IncrementActionsDuringPlayTime()
    {
        // Abort if achievement service is not initialized or if the stats are not loaded yet
        if (!SteamManager.Initialized || !statsRequestedSuccessfully)
            return;

        actionsTaken++;

        // Below 1000 the count is kept only locally. Once it is reached, the stat is written and
        // stored on every action until the achievement reads as unlocked.
        if (actionsTaken >= 1000 && !IsAchievementUnlocked(achievementNames.Take1000Actions))
        {
            AddToAndApplyActionsTakenStat();
            StoreSteamStats();
        }
    }

    public void AddToAndApplyActionsTakenStat()
    {
        // Abort if achievement service is not initialized or if the stats are not loaded yet
        if (!SteamManager.Initialized || !statsRequestedSuccessfully)
            return;

        Logger.Log($"Update stat 'actions_taken': {actionsTaken}", Logger.Category.SteamAPI);
        // actions_taken is written as an int and playtime as a float. Each must match the stat's
        // type defined on Steam or SetStat fails.
        SteamUserStats.SetStat("actions_taken", actionsTaken);
    }

    public void AddToAndApplyPlayTimeStat(float time)
    {
        // Abort if achievement service is not initialized or if the stats are not loaded yet
        if (!SteamManager.Initialized || !statsRequestedSuccessfully)
            return;

        // Adds to the total loaded from Steam, so the stored value keeps growing across sessions.
        playtime += time;
        Logger.Log($"Update stat 'playtime': +{time} = {playtime}", Logger.Category.SteamAPI);
        SteamUserStats.SetStat("playtime", playtime);
    }

    // Track how certain items are played
    public void SaveStatsOnSimulationStart()
    {
        // Abort if achievement service is not initialized or if the stats are not loaded yet
        if (!SteamManager.Initialized || !statsRequestedSuccessfully)
        {
            Logger.Warning("SteamManager not Initialized. Stats will not be saved", Logger.Category.SteamAPI);
            return;
        }
        // Get DataSource
        DataSource source = MySingletonPersistent<PersistentDataManager>.Instance.GetDataCollection().dataSource;
        // Stays empty for start states not listed below. Then nothing is stored here, including
        // achievements unlocked above with storeStats false.
        string statname = "";

        // Standard map
        if (Settings.initState == SimStartState.PlayEmptyMap)
        {
            if (source == DataSource.Premade)
            {
                statname = "map_default_plays";
            }
            else if (source == DataSource.Custom)
            {
                statname = "map_custom_plays";
                // Achievement:
                UnlockAchievement(achievementNames.PlayCustomMap, false); // Play custom map

            }
            else if (source == DataSource.Workshop)
            {
                statname = "map_workshop_plays";
                // Achievement:
                UnlockAchievement(achievementNames.PlayWorkshopItem, false); // Play workshop item
            }
        }
        else if (Settings.initState == SimStartState.EditScenario ||
                 Settings.initState == SimStartState.PlayScenario)
        {
            if (source == DataSource.Premade)
            {
                statname = "sce_default_plays";
            }
            else if (source == DataSource.Custom)
            {
                statname = "sce_custom_plays";
                // Achievement:
                UnlockAchievement(achievementNames.PlayCustomScenario, false); // Play custom scenario
            }
            else if (source == DataSource.Workshop)
            {
                statname = "sce_workshop_plays";
                // Achievement:
                UnlockAchievement(achievementNames.PlayWorkshopItem, false); // Play workshop item
            }
        }
        // Loaded save
        else if (Settings.initState == SimStartState.PlaySave)
        {
            statname = "save_plays";
        }
        // Get stat value
        int statvalue;
        // Reading first means the increment continues Steam's value. A stat name unknown to Steam
        // skips the whole update.
        if (!string.IsNullOrEmpty(statname) && SteamUserStats.GetStat(statname, out statvalue))
        {
            // Increment stat
            statvalue++;
            // Set stat and store
            SteamUserStats.SetStat(statname, statvalue);
            // 0 for language index 0, 1 for any other.
            SteamUserStats.SetStat("language", LocalizationSystem.GetCurrentLanguage()==0 ? 0 : 1);
            Logger.Log($"Stat {statname} saved with value of {statvalue}", Logger.Category.SteamAPI);
            SteamUserStats.StoreStats();
        }
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            Logger.Log("User Stats Stored Successfully", Logger.Category.SteamAPI);
        }
        else
        {
            Logger.Error("User stats storing failed", Logger.Category.SteamAPI);
        }
    }

    // Initialize the stats
    private void OnUserStatsRecieved(UserStatsReceived_t pCallback)
    {
        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            Logger.Log("User Stats Requested Successfully", Logger.Category.SteamAPI);
            // Set before loading, so updates are accepted even if one of the reads below fails.
            statsRequestedSuccessfully = true;

            // Load the stat values
            int loadedActionsTaken;
            if (SteamUserStats.GetStat("actions_taken", out loadedActionsTaken))
            {
                // Seeds the local counters so later increments continue the stored totals.
                actionsTaken = loadedActionsTaken;
                Logger.Log($"User stat 'actions_taken' loaded: {loadedActionsTaken}", Logger.Category.SteamAPI);
            }
            float loadedPlaytime;
            if (SteamUserStats.GetStat("playtime", out loadedPlaytime))
            {
                playtime = loadedPlaytime;
                Logger.Log($"User stat 'playtime' loaded: {loadedPlaytime}", Logger.Category.SteamAPI);
            }
        }
        else
        {
            Logger.Error("STEAM: User stats request failed", Logger.Category.SteamAPI);
        }
    }

    private void ClearAllAchievements()
    {
        // Clears every field of the struct using the names in achievementNames. The cast requires
        // every field to stay a string.
        FieldInfo[] fields = typeof(AchievementAPINames).GetFields();

        foreach (FieldInfo field in fields)
        {
            SteamUserStats.ClearAchievement((string)field.GetValue(achievementNames));
        }

        StoreSteamStats();
    }
}
