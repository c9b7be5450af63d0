using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CustomInput
{
    /// <summary>
    /// An on-screen button read like an input button. It registers under its name in Awake and
    /// stays registered while hidden. A press or release counts from the frame its Update first
    /// sees it, so LateUpdate readers see it too; a disabled button takes no presses.
    /// </summary>
    public class CustomButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public static readonly Dictionary<string, CustomButton> AllButtons = new Dictionary<string, CustomButton>();

        [SerializeField] private string _buttonName;

        private bool _isHeld;
        private bool _downPending;
        private bool _upPending;
        private int _downFrame = -1;
        private int _upFrame = -1;

        private void Awake()
        {
            AllButtons[_buttonName] = this;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _isHeld = true;
            _downPending = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_isHeld) return;
            _isHeld = false;
            _upPending = true;
        }

        private void Update()
        {
            if (_downPending) _downFrame = Time.frameCount;
            if (_upPending) _upFrame = Time.frameCount;
            _downPending = _upPending = false;
        }

        public bool GetButtonDown()
        {
            return _downFrame == Time.frameCount;
        }

        public bool GetButtonUp()
        {
            return _upFrame == Time.frameCount;
        }

        public bool GetButton()
        {
            return _isHeld;
        }

        /// <summary>
        /// Lets go of the button without a release event, for when the finger's pointer-up will
        /// never reach it.
        /// </summary>
        public void Release()
        {
            _isHeld = false;
        }
    }
}
