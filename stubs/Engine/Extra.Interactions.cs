// Stands in for the Unity engine: the drag event of UnityEngine.EventSystems, which the game's move joystick
// (CustomInput.CustomJoyStick) and look touchpad (CustomInput.CustomTouchpad) take. The host and tests deliver a drag
// through EngineHost.Drag.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
