// Stand-in for the Unity engine API (not Unity's code): scene loading.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        // A scene is a builder that creates its objects into the empty scene.
        public static void AddScene(string name, Action builder) => scenes[name] = builder;

        // Takes effect at the start of the next frame.
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' is not registered");
                return;
            }
            World.pendingScene = name;
        }
    }
}
