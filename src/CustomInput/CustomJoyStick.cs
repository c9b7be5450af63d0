using UnityEngine;
using UnityEngine.EventSystems;

namespace CustomInput
{
    /// <summary>
    /// The move joystick. It sets the "Horizontal" and "Vertical" axes from how far the finger is
    /// dragged from the joystick's centre, up to _radius. Normal: the joystick jumps to where the
    /// finger comes down. DesignOnly: it stays where it was designed, so a hint can point at it.
    /// </summary>
    public class CustomJoyStick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public enum CustomJoyStickType
        {
            Normal,
            DesignOnly
        }

        [SerializeField] private Transform _knob;
        [SerializeField] private float _radius = 75f;

        private CustomJoyStickType _type;
        private Vector3 _designPosition;
        private readonly CustomAxis _horizontal = new CustomAxis("Horizontal");
        private readonly CustomAxis _vertical = new CustomAxis("Vertical");

        private void Awake()
        {
            _designPosition = transform.position;
        }

        public void SetNewType(CustomJoyStickType type)
        {
            _type = type;
            if (_type == CustomJoyStickType.DesignOnly) transform.position = _designPosition;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_type == CustomJoyStickType.Normal) transform.position = eventData.position;
            OnDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector3 offset = (Vector3) eventData.position - transform.position;
            if (offset.magnitude > _radius) offset = offset.normalized * _radius;
            if (_knob != null) _knob.position = transform.position + offset;
            _horizontal.SetAxisValue(offset.x / _radius);
            _vertical.SetAxisValue(offset.y / _radius);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_knob != null) _knob.position = transform.position;
            _horizontal.SetAxisValue(0f);
            _vertical.SetAxisValue(0f);
            transform.position = _designPosition;
        }
    }
}
