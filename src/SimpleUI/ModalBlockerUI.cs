using UnityEngine;

namespace SimpleUI
{
    /// <summary>
    /// A full-screen blocker over the other views that lets input through only a hole over one
    /// control. Steps set the hole every frame so that it follows the layout.
    /// </summary>
    public class ModalBlockerUI : MonoBehaviour
    {
        private RectTransform _hole;
        private float _holeScale;

        public void ActivateHole(RectTransform target, float scale)
        {
            _hole = target;
            _holeScale = scale;
        }
    }
}
