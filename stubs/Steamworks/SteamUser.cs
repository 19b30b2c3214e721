// Stand-in for the Steam client's user side: the local user (SteamUser, SteamFriends), stats and
// achievements kept in GAME_DATA_PATH/steam/stats.json (SteamUserStats), and the overlay, rich
// presence and Steam Deck calls, which are logged (SteamFriends, SteamUtils); whether the game runs
// on a Steam Deck and in Big Picture mode are the settings STEAM_DECK=1 and STEAM_BIG_PICTURE=1
// (off when unset). The app's stat schema is not here, so every stat and achievement name counts as
// defined, starting at 0 / locked.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUser
    {
        /// <summary>A fixed local account: individual, public universe, account number 1.</summary>
        const ulong LocalSteamID = 76561197960265729ul;

        public static CSteamID GetSteamID() => new CSteamID(LocalSteamID);
    }

    public static class SteamFriends
    {
        /// <summary>The local user's name is always known, so no request is ever pending.</summary>
        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly) => false;

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return steamIDFriend.m_SteamID == SteamUser.GetSteamID().m_SteamID ? Environment.UserName : "[unknown]";
        }

        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            Debug.Log($"[Steam] rich presence {pchKey}={pchValue}");
            return true;
        }

        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
        {
            Debug.Log($"[Steam] overlay web page {pchURL}");
        }
    }

    public static class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck() => Environment.GetEnvironmentVariable("STEAM_DECK") == "1";

        public static bool IsSteamInBigPictureMode() => Environment.GetEnvironmentVariable("STEAM_BIG_PICTURE") == "1";

        public static bool ShowFloatingGamepadTextInput(EFloatingGamepadTextInputMode eKeyboardMode, int nTextFieldXPosition, int nTextFieldYPosition, int nTextFieldWidth, int nTextFieldHeight)
        {
            Debug.Log($"[Steam] gamepad text input {eKeyboardMode} at {nTextFieldXPosition},{nTextFieldYPosition} size {nTextFieldWidth}x{nTextFieldHeight}");
            return true;
        }
    }

    public static class SteamUserStats
    {
        class Stats
        {
            /// <summary>Int stats are kept as whole numbers, float stats as floats.</summary>
            public Dictionary<string, object> stats = new Dictionary<string, object>();
            public Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        }

        /// <summary>Null until RequestCurrentStats; changes stay here until StoreStats.</summary>
        static Stats current;

        static string FilePath => Path.Combine(Application.persistentDataPath, "steam", "stats.json");

        public static bool RequestCurrentStats()
        {
            lock (SteamAPI.gate)
            {
                current = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Stats>(File.ReadAllText(FilePath)) : new Stats();
            }
            SteamAPI.PostCallback(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
            return true;
        }

        static bool Get(string name, out double value)
        {
            lock (SteamAPI.gate)
            {
                value = 0;
                if (current == null) return false;
                if (current.stats.TryGetValue(name, out object stored)) value = Convert.ToDouble(stored);
                return true;
            }
        }

        /// <summary>Sets a stat or an achievement, once the stats are loaded.</summary>
        static bool Set<T>(Func<Stats, Dictionary<string, T>> table, string name, T value)
        {
            lock (SteamAPI.gate)
            {
                if (current == null) return false;
                table(current)[name] = value;
                return true;
            }
        }

        public static bool GetStat(string pchName, out int pData)
        {
            bool known = Get(pchName, out double value);
            pData = (int)Math.Round(value);
            return known;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            bool known = Get(pchName, out double value);
            pData = (float)value;
            return known;
        }

        public static bool SetStat(string pchName, int nData) => Set(s => s.stats, pchName, (object)nData);

        public static bool SetStat(string pchName, float fData) => Set(s => s.stats, pchName, (object)fData);

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            lock (SteamAPI.gate)
            {
                pbAchieved = false;
                if (current == null) return false;
                current.achievements.TryGetValue(pchName, out pbAchieved);
                return true;
            }
        }

        public static bool SetAchievement(string pchName) => Set(s => s.achievements, pchName, true);

        public static bool ClearAchievement(string pchName) => Set(s => s.achievements, pchName, false);

        /// <summary>Writes the file, then posts UserStatsStored_t.</summary>
        public static bool StoreStats()
        {
            lock (SteamAPI.gate)
            {
                if (current == null) return false;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(current, Formatting.Indented));
            }
            SteamAPI.PostCallback(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
            return true;
        }
    }
}
