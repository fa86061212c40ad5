// Stand-in for Unity's engine (UnityEngine.SceneManagement): scenes are the builders registered with
// EngineLoop.RegisterScene; loads swap at the end of the frame. Written from the game's callers.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        /// <summary>
        /// Unity also has Additive; only Single exists here.
        /// </summary>
        Single
    }

    public struct Scene
    {
        /// <summary>
        /// Holds only a name; Unity's Scene is a handle that also reports buildIndex, path and
        /// isLoaded.
        /// </summary>
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name { get { return m_Name; } }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return EngineLoop.activeScene;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            EngineLoop.RequestLoad(sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            EngineLoop.RequestLoad(IndexOf(sceneName));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return EngineLoop.RequestLoad(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return EngineLoop.RequestLoad(IndexOf(sceneName));
        }

        private static int IndexOf(string sceneName)
        {
            int index = EngineLoop.SceneIndex(sceneName);
            if (index < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
            return index;
        }

        internal static void RaiseSceneLoaded(Scene scene)
        {
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> h in handler.GetInvocationList())
            {
                try { h(scene, LoadSceneMode.Single); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }
    }
}
