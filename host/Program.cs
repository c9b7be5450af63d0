// The start: a console program that does the engine's part and no more. It points the game at the
// stand-in servers, builds the objects that the game's scenes hold (the scenes themselves are not
// written), registers the prefabs that Resources.Load hands out, and runs frames until the game
// quits or the number of frames given on the command line has run. As the player's hand, it
// presses the privacy dialog's Accept, closes the promo banner after a while and walks to the
// tutorial's chest.
using System;
using System.IO;
using ConcreteSharedLogic.src;
using Core.PrivacyPolicy;
using CustomInput;
using GALMEZA.CrossPromo;
using GALMEZA.CrossPromo.UI;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        private const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            var frames = args.Length > 0 ? int.Parse(args[0]) : 900;
            var host = Environment.GetEnvironmentVariable("SERVERS_HOST") ?? "127.0.0.1";
            SetDefault("VERIFY_CONFIG_URL", $"http://{host}:8080/RaftConfig");
            SetDefault("PROMO_SERVER_URL", $"http://{host}:8080");
            SetDefault("PROMO_STATISTICS_IP", host);
            SetDefault("PROMO_STATISTICS_PORT", "8091");
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "serverConfigProd.json"),
                $"{{\"ip\": \"{host}\", \"port\": \"{Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "9050"}\"}}");
            Debug.Log("[host] persistentDataPath: " + Application.persistentDataPath);

            EngineHost.RegisterScene(Core.SceneLoader.LoaderScene, BuildSceneLoader);
            EngineHost.RegisterScene(Core.SceneLoader.GameScene, GameScene.Build);
            GameScene.RegisterPrefabs();
            BuildStartup();

            // Frames run in real time, as a device runs them: the servers answer in real time too.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (var frame = 0; frame < frames && !EngineHost.QuitRequested; frame++)
            {
                EngineHost.Frame(FrameTime);
                PlayerHand();
                var ahead = (frame + 1) * FrameTime - clock.Elapsed.TotalSeconds;
                if (ahead > 0)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
            if (!EngineHost.QuitRequested)
            {
                // The player leaves the app: the game saves on pause, and a second's frames let the upload go out.
                Debug.Log($"[host] {frames} frames run; the app goes to the background");
                EngineHost.ApplicationPause(true);
                for (var frame = 0; frame < 30; frame++)
                {
                    EngineHost.Frame(FrameTime);
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
                }
            }
            Debug.Log(EngineHost.QuitRequested ? "[host] the game quit" : "[host] done");
            return 0;
        }

        private static void SetDefault(string name, string value)
        {
            if (Environment.GetEnvironmentVariable(name) == null)
            {
                Environment.SetEnvironmentVariable(name, value);
            }
        }

        // The start-up scene: the privacy dialog, the promo banner and its controller.
        private static void BuildStartup()
        {
            var privacy = new GameObject("PrivacyPolicy").AddComponent<PrivacyPolicyController>();
            privacy.AcceptButton = Child<Button>(privacy, "Accept");
            privacy.DeclineButton = Child<Button>(privacy, "Decline");
            var banner = new GameObject("Banner").AddComponent<BannerView>();
            banner.BannerImage = Child<Image>(banner, "Image");
            banner.BannerButton = Child<Button>(banner, "Open");
            banner.CloseButton = Child<Button>(banner, "Close");
            new GameObject("CrossPromo").AddComponent<BannerController>();
        }

        // "SceneLoader": the cloud-save start, its status line and the loader of the game scene.
        private static void BuildSceneLoader()
        {
            new GameObject("UnitySharedLogic").AddComponent<UnitySharedLogic>();
            new GameObject("StatusesShower").AddComponent<SimpleUI.StatusesShower>();
            new GameObject("SceneLoader").AddComponent<Core.SceneLoader>();
        }

        private static T Child<T>(Component parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child.AddComponent<T>();
        }

        private static float _bannerShownAt = -1;

        // The player pushes the joystick forward while the tutorial asks them to walk to the chest.
        private static void WalkWhenAsked()
        {
            if (UnityEngine.Object.FindObjectOfType<Tutorial.TutorialManager>() == null || !UnitySharedLogic.Instance.IsInitialized)
            {
                return;
            }
            var step = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetCurrentStep();
            CustomAxis.AllAxis["Vertical"].SetAxisValue(step <= TutorialStep.MoveControlToChest ? 1 : 0);
        }

        // The player: accepts the privacy policy when asked, closes the banner after three seconds.
        private static void PlayerHand()
        {
            WalkWhenAsked();
            var privacy = UnityEngine.Object.FindObjectOfType<PrivacyPolicyController>();
            if (privacy != null && Time.time > 1f)
            {
                Debug.Log("[host] the player accepts the privacy policy");
                EngineHost.Click(privacy.AcceptButton.gameObject);
            }
            var banner = UnityEngine.Object.FindObjectOfType<BannerView>();
            if (banner == null || banner.BannerImage.sprite == null)
            {
                _bannerShownAt = -1;
                return;
            }
            if (_bannerShownAt < 0)
            {
                _bannerShownAt = Time.time;
            }
            else if (Time.time - _bannerShownAt > 3f)
            {
                Debug.Log("[host] the player closes the promo banner");
                EngineHost.Click(banner.CloseButton.gameObject);
            }
        }
    }
}
