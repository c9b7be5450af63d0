/*
 * Every call reuses one dialog object obtained through SimpleUI. Show fetches or creates it, fills
 * its fields and button listeners once, then sets the texts and stores the actions before
 * activating it. A button press goes to Answer, which hides the dialog before running the stored
 * action. An action that opens another dialog therefore gets the same object back, visible again
 * with new contents.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.YesNoDialog
{
    /// <summary>
    /// A modal message with one button (okText) or two (yesText, noText). A press hides the
    /// dialog, then runs that button's action, which may show the next dialog. Without a prefab
    /// the dialog makes blank children: "Title", "Text", "Yes" and "No".
    /// </summary>
    public class YesNoDialog : MonoBehaviour
    {
        [SerializeField] private Text _title;
        [SerializeField] private Text _text;
        [SerializeField] private Button _yesButton;
        [SerializeField] private Text _yesText;
        [SerializeField] private Button _noButton;
        [SerializeField] private Text _noText;

        private bool _wired;
        private Action _onYes;
        private Action _onNo;

        public static void Show(string title, string text, string okText, Action onOk)
        {
            // Passing null as noText makes the two-button Show hide the No button.
            Show(title, text, okText, onOk, null, null);
        }

        public static void Show(string title, string text, string yesText, Action onYes, string noText, Action onNo)
        {
            var dialog = SimpleUI.Instance.GetOrCreate<YesNoDialog>();
            // Wire must run before the assignments below, because a dialog made without a prefab
            // has null Text fields until Wire adds them.
            dialog.Wire();
            dialog._title.text = title;
            dialog._text.text = text;
            dialog._yesText.text = yesText;
            dialog._onYes = onYes;
            dialog._noText.text = noText;
            dialog._onNo = onNo;
            dialog._noButton.gameObject.SetActive(noText != null);
            SimpleUI.Instance.Show<YesNoDialog>();
        }

        private void Wire()
        {
            if (_wired)
                return;
            _wired = true;
            // Only _title is checked: when it is set, the other five fields are used as
            // serialized, and no children are made.
            if (_title == null)
            {
                _title = AddChild("Title").AddComponent<Text>();
                _text = AddChild("Text").AddComponent<Text>();
                _yesButton = AddChild("Yes").AddComponent<Button>();
                _yesText = _yesButton.gameObject.AddComponent<Text>();
                _noButton = AddChild("No").AddComponent<Button>();
                _noText = _noButton.gameObject.AddComponent<Text>();
            }
            // The lambdas read _onYes and _onNo at press time, not at wiring time, so each Show's
            // actions take effect without rewiring.
            _yesButton.onClick.AddListener(() => Answer(_onYes));
            _noButton.onClick.AddListener(() => Answer(_onNo));
        }

        private GameObject AddChild(string childName)
        {
            var child = new GameObject(childName);
            child.transform.SetParent(transform, false);
            return child;
        }

        private void Answer(Action action)
        {
            SimpleUI.Instance.Hide<YesNoDialog>();
            if (action != null)
                action();
        }
    }
}
