// Stands in for the Unity engine: UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour.
// The lifecycle they go through is driven by EngineHost (EngineHost.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_nextId;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal int _id = ++s_nextId;
        [NonSerialized] internal string _name = "";

        public string name
        {
            get { return this is Component c && c._gameObject != null ? c._gameObject._name : _name; }
            set
            {
                if (this is Component c && c._gameObject != null)
                {
                    c._gameObject._name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o._destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && _destroyed;
        }

        public override int GetHashCode()
        {
            return _id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++s_nextId;
            copy._name = _name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                EngineHost.ScheduleDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                go.transform.root.gameObject._dontDestroyOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineHost.Clone(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)EngineHost.Clone(original, parent, false);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineHost.s_objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                found.AddRange(go._components.Where(c => c && type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }
    }

    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool _prefab;
        [NonSerialized] internal bool _dontDestroyOnLoad;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            _name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            EngineHost.s_objects.Add(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => _transform;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, whose tag setter throws a
        /// UnityException when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                return _activeSelf && !_prefab && !_destroyed
                    && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            EngineHost.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType != typeof(Transform) && !componentType.IsInstanceOfType(_transform))
                {
                    ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
                }
                return _transform;
            }
            // RequireComponent and DisallowMultipleComponent are not consulted here, unlike Unity,
            // whose AddComponent first adds the components a type requires and refuses a second
            // instance of a type that disallows multiples.
            var component = AddRaw(componentType);
            EngineHost.InitSerializedFields(component, 0);
            (component as MonoBehaviour)?.Refresh();
            return component;
        }

        internal Component AddRaw(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            return component;
        }

        internal void ReplaceTransform(Transform replacement)
        {
            var old = _transform;
            replacement._gameObject = this;
            replacement._localPosition = old._localPosition;
            replacement._localRotation = old._localRotation;
            replacement._localScale = old._localScale;
            replacement._parent = old._parent;
            replacement._children = old._children;
            foreach (var child in replacement._children)
            {
                child._parent = replacement;
            }
            if (old._parent != null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = replacement;
            }
            _components[_components.IndexOf(old)] = replacement;
            _transform = replacement;
            old._destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(_components.OfType<T>());
            foreach (var child in _transform._children.ToArray())
            {
                child._gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy)
                {
                    continue;
                }
                var c = t._gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag just yields no matches in this stub, unlike Unity, where
            // FindGameObjectsWithTag and FindGameObjectWithTag throw a UnityException for a tag
            // that is not defined.
            return EngineHost.s_objects.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }

    public partial class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?._transform;

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentInParent<T>(includeInactive);
        }
    }

    public partial class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                (this as MonoBehaviour)?.Refresh();
            }
        }

        public bool isActiveAndEnabled => _enabled && !_destroyed && _gameObject != null && _gameObject.activeInHierarchy;
    }

    // Declares none of the messages (Awake, Start, Update, ...): they are found on the subclasses by reflection.
    public partial class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _onEnabled;
        [NonSerialized] internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (_destroyed || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            EngineHost.s_coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineHost.s_coroutines)
            {
                if (c._owner == this && c._routine == routine)
                {
                    c._finished = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.s_coroutines)
            {
                if (c._owner == this)
                {
                    c._finished = true;
                }
            }
        }

        // Runs Awake, OnEnable or OnDisable as the object's active state and `enabled` now require.
        internal void Refresh()
        {
            if (_destroyed)
            {
                return;
            }
            if (_gameObject.activeInHierarchy && !_awoken)
            {
                _awoken = true;
                Send("Awake");
                if (_destroyed)
                {
                    return;
                }
            }
            bool active = _gameObject.activeInHierarchy;
            if (active && enabled && !_onEnabled)
            {
                _onEnabled = true;
                Send("OnEnable");
            }
            else if (!(active && enabled) && _onEnabled)
            {
                _onEnabled = false;
                Send("OnDisable");
            }
            if (!active)
            {
                StopAllCoroutines();
            }
        }

        internal object Send(string message, params object[] args)
        {
            var types = args.Select(a => a.GetType()).ToArray();
            var key = (GetType(), message);
            MethodInfo method;
            lock (s_messages)
            {
                if (!s_messages.TryGetValue(key, out method))
                {
                    for (var t = GetType(); method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                    }
                    s_messages[key] = method;
                }
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
