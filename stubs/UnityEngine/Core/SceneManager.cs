// Stand-in for the engine's scene management. The scenes' contents can't be had, so a program
// (the player) registers, for each scene index, a build that adds the scene's objects;
// LoadScene destroys the scene's objects (not those kept with DontDestroyOnLoad) and builds the
// new scene at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, (Action build, Action link)> scenes = new Dictionary<int, (Action, Action)>();
        static Scene active = new Scene { buildIndex = -1 };
        static int? pending;

        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Stand-in only: what scene <paramref name="index"/> holds: the build adds its
        /// objects; the link, run once the null fields are filled, sets the links between them.</summary>
        public static void Register(int index, string name, Action build, Action link = null) => scenes[index] = (build, link);

        public static Scene GetActiveScene() => active;

        public static void LoadScene(int index) => pending = index;

        /// <summary>Stand-in only: loads a requested scene now (the engine does it at the end of the frame).</summary>
        public static void LoadPending()
        {
            if (pending == null) return;
            int index = pending.Value;
            pending = null;
            foreach (GameObject g in Engine.allObjects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray())
            {
                Engine.DestroyNow(g);
            }
            Scene old = active;
            active = new Scene { buildIndex = index };
            Engine.BuildScene(scenes[index].build, scenes[index].link);
            activeSceneChanged?.Invoke(old, active);
        }
    }
}
