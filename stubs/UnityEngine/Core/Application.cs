// Stand-in for the engine's Application: the data paths (GAME_DATA_PATH when set), the version
// that the player sets, and Quit, which ends the player's loop.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English, German, French, Spanish, Italian, Portuguese, Russian, Ukrainian, Polish, Finnish,
        Turkish, Japanese, Chinese, ChineseSimplified
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Kept under the persistent path here; in Unity, dataPath is the game's own data folder.
        /// </summary>
        public static string dataPath => Path.Combine(persistentDataPath, "Data");
        /// <summary>Set once by the player.</summary>
        public static string version { get; set; } = "";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static int targetFrameRate = -1;
        /// <summary>
        /// Always English here, whereas Unity reports the machine's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static void Quit()
        {
            foreach (Object o in Engine.FindAll(typeof(MonoBehaviour), true)) Engine.Call((Component)o, "OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.quitRequested = true;
            Debug.Log("Application.Quit");
        }
    }
}
