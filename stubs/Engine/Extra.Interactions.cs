// Stands in for the Unity engine: the drag event of UnityEngine.EventSystems, which the game's move joystick
// (CustomInput.CustomJoyStick) takes. The host and tests deliver a drag by calling OnDrag with a PointerEventData.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
