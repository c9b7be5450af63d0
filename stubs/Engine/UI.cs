// Stands in for the Unity engine's events (UnityEngine.Events), pointer events (UnityEngine.EventSystems, driven by
// EngineHost.PointerDown/PointerUp/Click/Drag), the few UI components the scripts use (UnityEngine.UI) and the Unity Ads
// namespace (UnityEngine.Advertisements, of which nothing is used). Kept small: every extra UI name risks a clash.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners wired before an object is cloned stay on the clone, as the inspector's persistent calls do.
    internal interface IPersistentCalls
    {
        void CopyCallsTo(object clone);
    }

    [Serializable]
    public partial class UnityEvent : IPersistentCalls
    {
        [NonSerialized] private List<UnityAction> _calls = new List<UnityAction>();

        void IPersistentCalls.CopyCallsTo(object clone) => ((UnityEvent)clone)._calls.AddRange(_calls);

        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();

        public void Invoke()
        {
            foreach (var call in _calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public partial class UnityEvent<T0> : IPersistentCalls
    {
        [NonSerialized] private List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

        void IPersistentCalls.CopyCallsTo(object clone) => ((UnityEvent<T0>)clone)._calls.AddRange(_calls);

        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.RemoveAll(c => c == call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in _calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public partial class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerPress { get; set; }
    }
}

namespace UnityEngine.UI
{
    public partial class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public partial class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public partial class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public partial class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                isOn = !isOn;
            }
        }
    }

    public partial class Graphic : MonoBehaviour
    {
    }

    public partial class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public partial class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.Advertisements
{
    // Nothing of Unity Ads is used; this type lets the scripts' `using UnityEngine.Advertisements;` compile.
    public static partial class Advertisement
    {
    }
}
