using UnityEngine;
using UnityEngine.EventSystems;

namespace CustomInput
{
    /// <summary>
    /// The look touchpad. Dragging a finger across it turns the view by the drag's movement,
    /// _degreesPerPixel degrees a pixel; FirstPersonControl takes the turn each frame. While the
    /// finger is down, IsDragging keeps the aim assist from turning the view.
    /// </summary>
    public class CustomTouchpad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        [SerializeField] private float _degreesPerPixel = 0.2f;

        private static Vector2 s_turn;

        public static bool IsDragging { get; private set; }

        /// <summary>
        /// The turn dragged since the last call, in degrees: x to the right, y upward.
        /// </summary>
        public static Vector2 TakeTurn()
        {
            Vector2 turn = s_turn;
            s_turn = Vector2.zero;
            return turn;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            IsDragging = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            s_turn += eventData.delta * _degreesPerPixel;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            IsDragging = false;
        }

        // A disabled touchpad gets no lift, so the finger counts as lifted.
        private void OnDisable()
        {
            IsDragging = false;
        }
    }
}
