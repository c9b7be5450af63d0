using ConcreteSharedLogic.src;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Core
{
    /// <summary>
    /// The loader of the "SceneLoader" scene: keeps UnitySharedLogic across scenes and, once the
    /// logic is initialized, loads the game scene. FullReload drops the kept logic and loads
    /// "SceneLoader" again, so the whole cloud-save start runs anew.
    /// </summary>
    public class SceneLoader : MonoBehaviour
    {
        public const string LoaderScene = "SceneLoader";
        public const string GameScene = "Game";

        private void Start()
        {
            var sharedLogic = UnitySharedLogic.Instance;
            DontDestroyOnLoad(sharedLogic.gameObject);
            if (sharedLogic.IsInitialized)
                LoadGame();
            else
                sharedLogic.OnSlInitialized += LoadGame;
        }

        private static void LoadGame()
        {
            SceneManager.LoadScene(GameScene);
        }

        public static void FullReload()
        {
            Destroy(UnitySharedLogic.Instance.gameObject);
            SceneManager.LoadScene(LoaderScene);
        }
    }
}
