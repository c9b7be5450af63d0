using Core.Building;
using CustomInput;
using SimpleUI.Craft;
using SimpleUI.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace UI.PlayerControls
{
    /// <summary>
    /// The in-game HUD. Notify shows a message with an optional icon for _noticeTime seconds. Its
    /// Inventory, Craft and Build buttons open the player's inventory, the craft view and the
    /// closed build menu.
    /// </summary>
    public class HUDView : MonoBehaviour
    {
        /// <summary>
        /// The tutorial's overlay with a hole around the joystick.
        /// </summary>
        public RectTransform TutorMoveHole;

        [SerializeField] private GameObject _notice;
        [SerializeField] private Text _noticeText;
        [SerializeField] private Image _noticeIcon;
        [SerializeField] private float _noticeTime = 3f;

        private float _noticeTimer;

        public static void Notify(string message, Sprite icon = null)
        {
            HUDView hud = global::SimpleUI.SimpleUI.Instance.GetOrCreate<HUDView>();
            hud._noticeText.text = message;
            hud._noticeIcon.sprite = icon;
            hud._noticeIcon.enabled = icon != null;
            hud._notice.SetActive(true);
            hud._noticeTimer = hud._noticeTime;
        }

        private void Update()
        {
            if (_noticeTimer <= 0f) return;
            _noticeTimer -= Time.deltaTime;
            if (_noticeTimer <= 0f) _notice.SetActive(false);
        }

        private void LateUpdate()
        {
            if (Clicked("Inventory")) global::SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().Show(InventoryViewContext.PlayerDoll);
            if (Clicked("Craft")) global::SimpleUI.SimpleUI.Instance.Show<CraftView>();
            BuildingShower shower = Clicked("Build") ? FindObjectOfType<BuildingShower>() : null;
            if (shower != null && shower.GetBuildingUIState() == BuildingUIState.Hide) shower.SetBuildingUIState(BuildingUIState.Build);
        }

        private static bool Clicked(string button)
        {
            CustomButton input;
            return CustomButton.AllButtons.TryGetValue(button, out input) && input.GetButtonUp();
        }
    }
}

// Imported by BuildRemoveInteraction; nothing lives there.
namespace UI.PlayerControls.SimpleUI.SimpleUI.Building
{
}
