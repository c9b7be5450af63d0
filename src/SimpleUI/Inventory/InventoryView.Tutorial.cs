using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    /// <summary>
    /// What the tutorial reads of the inventory window: the page it was opened on and its close
    /// button, which hides it. Without a prefab the window makes a blank "CloseButton" child.
    /// </summary>
    public partial class InventoryView
    {
        [SerializeField] private Button _closeButton;
        private bool _closeWired;

        public InventoryViewContext CurrentContext
        {
            get { return _context; }
        }

        private void Awake()
        {
            GetCloseBtnRect();
        }

        public RectTransform GetCloseBtnRect()
        {
            // The rect is read before the window is first shown, so the button is made on demand.
            if (!_closeWired)
            {
                _closeWired = true;
                if (_closeButton == null)
                {
                    _closeButton = new GameObject("CloseButton", typeof(RectTransform)).AddComponent<Button>();
                    _closeButton.transform.SetParent(transform, false);
                }

                _closeButton.onClick.AddListener(() => SimpleUI.Instance.Hide<InventoryView>());
            }

            return (RectTransform)_closeButton.transform;
        }
    }
}
