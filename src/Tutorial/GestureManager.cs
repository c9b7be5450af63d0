using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// Shows one hint gesture at a time, placed in this object's local space (the HUD space the
    /// joystick sits in).
    /// </summary>
    public class GestureManager : MonoBehaviour
    {
        public enum GestureType
        {
            Move
        }

        private GameObject _gesture;

        public bool IsGestureOnScene()
        {
            return _gesture != null;
        }

        public void CreateGesture(GestureType type, Vector3 localPos)
        {
            DeleteGesture();
            _gesture = new GameObject("Gesture" + type);
            _gesture.transform.SetParent(transform);
            _gesture.transform.localPosition = localPos;
        }

        public void DeleteGesture()
        {
            Destroy(_gesture);
            _gesture = null;
        }
    }
}
