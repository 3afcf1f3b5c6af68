// Stand-in of Unity's scene manager (namespace UnityEngine.SceneManagement). The host hands it each
// scene as code that builds it, under the name the game loads.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public static class SceneManager
    {
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static void AddScene(string sceneName, Action build)
        {
            scenes[sceneName] = build;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        // At the end of the frame, the loaded scene's objects are destroyed and this one is built.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Host.sceneToLoad = sceneName;
        }
    }
}
