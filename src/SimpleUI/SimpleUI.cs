using System;
using System.Collections.Generic;
using UnityEngine;

namespace SimpleUI
{
    /// <summary>
    /// The root of the game's views. A view is a MonoBehaviour on its own GameObject under this
    /// root: one placed under it already, an instance of the prefab "SimpleUI/&lt;ViewType&gt;" from
    /// Resources, or else a bare GameObject with the view added. GetOrCreate makes it hidden and
    /// leaves an existing view as it is; Show activates it, Hide deactivates it.
    /// </summary>
    public class SimpleUI : SingletonMonoBehaviour<SimpleUI>
    {
        public const string PrefabsFolder = "SimpleUI/";

        private readonly Dictionary<Type, MonoBehaviour> _views = new Dictionary<Type, MonoBehaviour>();

        public T Get<T>() where T : MonoBehaviour
        {
            MonoBehaviour view;
            if (_views.TryGetValue(typeof(T), out view) && view != null)
                return (T)view;
            var placed = GetComponentInChildren<T>(true);
            if (placed != null)
                _views[typeof(T)] = placed;
            return placed;
        }

        public T GetOrCreate<T>() where T : MonoBehaviour
        {
            var view = Get<T>();
            if (view != null)
                return view;

            GameObject viewObject;
            var prefab = Resources.Load<GameObject>(PrefabsFolder + typeof(T).Name);
            if (prefab != null)
            {
                viewObject = Instantiate(prefab, transform);
                viewObject.SetActive(false);
            }
            else
            {
                viewObject = new GameObject(typeof(T).Name);
                viewObject.SetActive(false);
                viewObject.transform.SetParent(transform, false);
            }

            view = viewObject.GetComponent<T>();
            if (view == null)
                view = viewObject.AddComponent<T>();
            _views[typeof(T)] = view;
            return view;
        }

        public T Show<T>() where T : MonoBehaviour
        {
            var view = GetOrCreate<T>();
            view.gameObject.SetActive(true);
            return view;
        }

        public void Hide<T>() where T : MonoBehaviour
        {
            var view = Get<T>();
            if (view != null)
                view.gameObject.SetActive(false);
        }
    }
}
