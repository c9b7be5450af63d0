using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Tutorial
{
    /// <summary>
    /// The HUD controls the tutorial locks, shows and points at, found by their object names
    /// (Sneak, Auto, Inventory, Craft, Joystick, Action, ...). Disabling a control turns off the
    /// pointer inputs under it (its CustomButton, joystick, ...) but leaves it on screen.
    /// </summary>
    public class ButtonsManager : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _buttons = new List<GameObject>();
        private readonly Dictionary<Behaviour, bool> _startingStates = new Dictionary<Behaviour, bool>();
        private GameObject _highlight;

        private void Awake()
        {
            _highlight = new GameObject("ButtonHighlight");
            _highlight.SetActive(false);
        }

        public GameObject GetButtonObj(string name)
        {
            return _buttons.Find(b => b.name == name);
        }

        public void DisableButton(string name)
        {
            SetButtonEnabled(name, false);
        }

        public void EnableButton(string name)
        {
            SetButtonEnabled(name, true);
        }

        private void SetButtonEnabled(string name, bool enabled)
        {
            foreach (var input in GetButtonObj(name).GetComponentsInChildren<IEventSystemHandler>(true))
            {
                var button = (Behaviour)input;
                // The first change of a button records the state it started in.
                if (!_startingStates.ContainsKey(button))
                {
                    _startingStates.Add(button, button.enabled);
                }

                button.enabled = enabled;
            }
        }

        /// <summary>
        /// Undoes DisableButton and EnableButton; what is shown or hidden stays as it is.
        /// </summary>
        public void SetToStartingStateAllButtons()
        {
            foreach (var state in _startingStates)
            {
                state.Key.enabled = state.Value;
            }
        }

        public void SetActiveOfButton(string name, bool active)
        {
            GetButtonObj(name).SetActive(active);
        }

        /// <summary>
        /// Puts the one highlight over a control, sized by scale.
        /// </summary>
        public void ActiveButtonOn(string name, float scale)
        {
            _highlight.transform.SetParent(GetButtonObj(name).transform);
            _highlight.transform.localPosition = Vector3.zero;
            _highlight.transform.localScale = Vector3.one * scale;
            _highlight.SetActive(true);
        }

        public void ActiveButtonOff()
        {
            _highlight.SetActive(false);
        }
    }
}
