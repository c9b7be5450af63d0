// Stands in for the Unity engine's scene manager: scenes are not files here; loading one destroys every object
// not kept with DontDestroyOnLoad and runs the builder the host registered under that name (EngineHost.RegisterScene).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0
    }

    public partial struct Scene
    {
        internal string _name;

        public string name => _name;
    }

    public static partial class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene { _name = EngineHost.s_sceneName };
        }

        // Takes effect at the end of the current frame, as in Unity.
        public static void LoadScene(string sceneName)
        {
            EngineHost.s_sceneQueue.Add(sceneName);
        }

        internal static void RaiseLoaded(Scene scene)
        {
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
        }
    }
}
