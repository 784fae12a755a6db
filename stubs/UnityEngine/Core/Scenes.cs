// Stand-in for the Unity engine's SceneManagement: the start registers a builder per scene name
// (Engine.RegisterScene); LoadScene builds it at the end of the frame, as Unity loads it on the next.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }

        internal static Scene SetActive(string name)
        {
            active = new Scene { name = name };
            return active;
        }

        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded != null)
                sceneLoaded(scene, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = new Scene();
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
