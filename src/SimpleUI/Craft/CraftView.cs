using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Craft
{
    /// <summary>
    /// The crafting window. Its close button hides it; without a prefab the window makes a blank
    /// "CloseButton" child.
    /// </summary>
    public class CraftView : MonoBehaviour
    {
        [SerializeField] private Button _closeButton;

        private void Awake()
        {
            if (_closeButton == null)
            {
                _closeButton = new GameObject("CloseButton", typeof(RectTransform)).AddComponent<Button>();
                _closeButton.transform.SetParent(transform, false);
            }

            _closeButton.onClick.AddListener(() => SimpleUI.Instance.Hide<CraftView>());
        }

        public RectTransform GetCloseButtonRect()
        {
            return (RectTransform)_closeButton.transform;
        }
    }
}
