using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// A message box with a title, a text and an icon, and three buttons: confirm, close and
    /// back. It lives outside the SimpleUI root, so hiding that root leaves the dialog on screen.
    /// A button hides the dialog first, then runs its callback, which may show the next dialog.
    /// </summary>
    public class Dialog : MonoBehaviour
    {
        private static Dialog _instance;

        public string Title;
        public string Message;
        public Sprite Icon;
        public string ConfirmText;
        private Action _onConfirm;
        private Action _onClose;
        private Action _onBack;

        private void Awake()
        {
            AddButton("ConfirmButton", () => Dismiss(_onConfirm));
            AddButton("CloseButton", () => Dismiss(_onClose));
            AddButton("BackButton", () => Dismiss(_onBack));
        }

        private void AddButton(string buttonName, UnityAction onClick)
        {
            var button = new GameObject(buttonName).AddComponent<Button>();
            button.transform.SetParent(transform);
            button.onClick.AddListener(onClick);
        }

        public static void Show(string title, string text, Sprite icon, string confirmText, Action onConfirm,
            Action onClose, Action onBack)
        {
            if (_instance == null)
            {
                _instance = new GameObject("Dialog").AddComponent<Dialog>();
            }

            _instance.Title = title;
            _instance.Message = text;
            _instance.Icon = icon;
            _instance.ConfirmText = confirmText;
            _instance._onConfirm = onConfirm;
            _instance._onClose = onClose;
            _instance._onBack = onBack;
            _instance.gameObject.SetActive(true);
        }

        private void Dismiss(Action callback)
        {
            gameObject.SetActive(false);
            if (callback != null)
            {
                callback();
            }
        }
    }
}
