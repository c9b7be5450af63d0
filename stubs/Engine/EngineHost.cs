// Stands in for the Unity engine's player loop. EngineHost is not a Unity type: it is the small host API that the
// host program and the tests use to run frames, reset the engine, register prefabs and scenes, and act as the user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<string> s_sceneQueue = new List<string>();
        private static readonly List<(Object target, float time)> s_destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static readonly List<Task> s_web = new List<Task>();
        internal static string s_dataPath;
        internal static string s_sceneName = "";
        private static string s_tempDataPath;

        static EngineHost()
        {
            s_dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(s_dataPath))
            {
                s_dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "raft-game");
            }
            Directory.CreateDirectory(s_dataPath);
        }

        // Layer names, index = layer. LayerMask.GetMask/NameToLayer read them.
        public static readonly string[] LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Island", "Player",
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null
        };

        public static bool QuitRequested { get; private set; }
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static List<string> LogLines { get; } = new List<string>();

        // One frame: Start for new behaviours, Update, the coroutines, LateUpdate, then deferred destroys and scene loads.
        public static void Frame(float dt = 1f / 30f)
        {
            WaitForWeb(dt);
            Time.Advance(dt);
            foreach (var b in Behaviours())
            {
                if (b._onEnabled && !b._started && !b._destroyed)
                {
                    b._started = true;
                    if (b.Send("Start") is IEnumerator routine && b.isActiveAndEnabled)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            // A frame sends only Start, Update and LateUpdate. Unlike Unity's player loop, no
            // FixedUpdate runs and nothing is rendered.
            Send("Update");
            foreach (var c in s_coroutines.ToArray())
            {
                if (!c._finished && c._lastStep != Time.frameCount && c.Ready())
                {
                    c.Step();
                }
            }
            s_coroutines.RemoveAll(c => c._finished);
            Send("LateUpdate");
            foreach (var entry in s_destroyQueue.Where(e => e.time <= Time.time).ToArray())
            {
                s_destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
            foreach (var load in s_sceneQueue.ToArray())
            {
                s_sceneQueue.Remove(load);
                LoadScene(load);
            }
        }

        public static void Frames(int n, float dt = 1f / 30f)
        {
            for (int i = 0; i < n; i++)
            {
                Frame(dt);
            }
        }

        // Runs frames until the condition holds (checked before each frame); false if it still fails after maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 1000, float dt = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Frame(dt);
            }
            return condition();
        }

        // Destroys every object (DontDestroyOnLoad ones too) and forgets every registration, clock, PlayerPrefs cache,
        // quit flag and sign-in. A null path gives a fresh temporary persistentDataPath.
        public static void Reset(string persistentDataPath = null)
        {
            foreach (var go in s_objects.ToArray())
            {
                if (go._transform._parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            s_sceneQueue.Clear();
            s_assets.Clear();
            s_scenes.Clear();
            lock (s_web)
            {
                s_web.Clear();
            }
            s_sceneName = "";
            SceneManager.ClearHandlers();
            Time.Reset();
            QuitRequested = false;
            OpenedUrls.Clear();
            lock (LogLines)
            {
                LogLines.Clear();
            }
            Social.Active = new Social.StandInPlatform();
            SignOutSocial();
            EventSystem.current = null;
            PlayerPrefs.Forget();
            if (s_tempDataPath != null && s_tempDataPath != persistentDataPath)
            {
                try
                {
                    Directory.Delete(s_tempDataPath, true);
                }
                catch (IOException)
                {
                }
                s_tempDataPath = null;
            }
            if (persistentDataPath == null)
            {
                persistentDataPath = s_tempDataPath = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
            }
            s_dataPath = persistentDataPath;
            Directory.CreateDirectory(s_dataPath);
        }

        // The prefab becomes an inactive template outside the scene; Resources.Load<GameObject>(path) returns it and
        // its clones start active.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab._prefab = true;
            RefreshTree(prefab);
            foreach (var go in Tree(prefab))
            {
                s_objects.Remove(go);
            }
            RegisterAsset(path, prefab);
        }

        // Any other asset (a sprite, an audio clip, ...) that Resources.Load(path) should return.
        public static void RegisterAsset(string path, Object asset)
        {
            s_assets[path.Replace('\\', '/').Trim('/')] = asset;
        }

        // The builder creates the scene's objects when SceneManager.LoadScene(name) runs.
        public static void RegisterScene(string name, Action build)
        {
            s_scenes[name] = build;
        }

        public static bool PointerDown(GameObject target)
        {
            return Pointer<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));
        }

        public static bool PointerUp(GameObject target)
        {
            return Pointer<IPointerUpHandler>(target, (h, e) => h.OnPointerUp(e));
        }

        // A finger that is down on the object moves by delta (pixels).
        public static bool Drag(GameObject target, Vector2 delta)
        {
            return Pointer<IDragHandler>(target, (h, e) => { e.delta = delta; h.OnDrag(e); });
        }

        // Press, release and click, as a tap on the object does.
        public static bool Click(GameObject target)
        {
            PointerDown(target);
            PointerUp(target);
            return Pointer<IPointerClickHandler>(target, (h, e) => h.OnPointerClick(e));
        }

        public static void SignInSocial(string id)
        {
            Social.s_user._id = id;
        }

        public static void SignOutSocial()
        {
            Social.s_user._id = null;
        }

        // The app going to the background (true) or coming back (false): OnApplicationPause on live behaviours.
        public static void ApplicationPause(bool paused)
        {
            Send("OnApplicationPause", paused);
        }

        internal static void Quit()
        {
            if (!QuitRequested)
            {
                Send("OnApplicationQuit");
                QuitRequested = true;
                Debug.Log("Application.Quit requested");
            }
        }

        internal static void TrackWeb(Task task)
        {
            lock (s_web)
            {
                s_web.Add(task);
            }
        }

        // While requests are in flight a frame lasts up to dt of real time, so they can answer.
        private static void WaitForWeb(float dt)
        {
            Task[] pending;
            lock (s_web)
            {
                s_web.RemoveAll(t => t.IsCompleted);
                pending = s_web.ToArray();
            }
            if (pending.Length > 0)
            {
                Task.WaitAny(pending, TimeSpan.FromSeconds(dt));
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return s_objects.ToArray().Where(go => go.activeInHierarchy)
                .SelectMany(go => go._components.OfType<MonoBehaviour>()).ToList();
        }

        private static void Send(string message, params object[] args)
        {
            bool started = message == "Update" || message == "LateUpdate";
            foreach (var b in Behaviours())
            {
                if (!b._destroyed && b._awoken && (started ? b._started && b._onEnabled : b._gameObject.activeInHierarchy))
                {
                    b.Send(message, args);
                }
            }
        }

        private static bool Pointer<T>(GameObject target, Action<T, PointerEventData> call)
        {
            if (!target || !target.activeInHierarchy)
            {
                return false;
            }
            // Unlike Unity, no raycast picks the object; the target is given directly. The event
            // goes to the nearest object, starting at the target and moving up through its
            // parents, that has an enabled handler, and it stops there.
            for (var t = target._transform; t != null; t = t._parent)
            {
                var handlers = t._gameObject._components.OfType<T>()
                    .Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length > 0)
                {
                    // Only pointerPress is set here, plus delta for a drag, whereas Unity's input
                    // module also fills in position, button and the raycast result.
                    var data = new PointerEventData(EventSystem.current) { pointerPress = t._gameObject };
                    foreach (var h in handlers)
                    {
                        call(h, data);
                    }
                    return true;
                }
            }
            return false;
        }

        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
            {
                list.AddRange(list[i]._transform._children.Select(c => c._gameObject));
            }
            return list;
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (var go in Tree(root))
            {
                foreach (var b in go._components.OfType<MonoBehaviour>().ToArray())
                {
                    b.Refresh();
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            s_destroyQueue.Add((target, Time.time + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if (!target)
            {
                return;
            }
            if (target is GameObject root)
            {
                var tree = Tree(root);
                foreach (var b in tree.SelectMany(go => go._components.OfType<MonoBehaviour>()).ToArray())
                {
                    Disable(b);
                }
                foreach (var go in tree)
                {
                    foreach (var c in go._components.ToArray())
                    {
                        if (c is MonoBehaviour b && b._awoken && !b._destroyed)
                        {
                            b.Send("OnDestroy");
                        }
                        c._destroyed = true;
                    }
                    go._destroyed = true;
                    s_objects.Remove(go);
                }
                root._transform._parent?._children.Remove(root._transform);
            }
            else if (target is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour b)
                {
                    Disable(b);
                    if (b._awoken)
                    {
                        b.Send("OnDestroy");
                    }
                }
                component._destroyed = true;
                component._gameObject._components.Remove(component);
            }
            else
            {
                target._destroyed = true;
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (b._onEnabled)
            {
                b._onEnabled = false;
                b.Send("OnDisable");
            }
            b.StopAllCoroutines();
        }

        private static void LoadScene(string name)
        {
            foreach (var go in s_objects.ToArray())
            {
                if (go._transform._parent == null && !go._dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            s_sceneName = name;
            if (s_scenes.TryGetValue(name, out var build))
            {
                build();
            }
            else
            {
                // Unity refuses an unknown scene with an error and keeps the current one. Here the
                // current scene's objects are already destroyed, an empty scene loads, and the
                // loaded event is still raised.
                Debug.Log("Scene '" + name + "' has no builder registered; it loads empty");
            }
            SceneManager.RaiseLoaded(SceneManager.GetActiveScene());
        }
    }
}
