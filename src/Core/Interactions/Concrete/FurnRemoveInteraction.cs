/*
 * Removes a piece of furniture when the destroy interaction runs, but only if the player inventory
 * has room for its item ID; it then saves a frame later. OnEnable caches the delete panel and the
 * FurnUnit on this object. SetSelected looks up that ID's GameItem to show its icon and localized
 * name, or shows placeholder text on deselect.
 */
using Core.Building;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions.Concrete {
	public class FurnRemoveInteraction : AbstractInteraction {
		private DeleteUnitUI _deleteUnitUI;
		private FurnUnit _furnUnit;

		protected override void OnEnable() {
			_interactionType = InteractionType.Destroy;
			base.OnEnable();
			_deleteUnitUI = FindObjectOfType<BuildingShower>().DeleteUI;
			_furnUnit = GetComponent<FurnUnit>();
		}

		public override void Run(GameObject interactor) {
			PlayerInventoryModule playerInventory = global::ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();

			// A free count of zero or less leaves the furniture in place and shows a 'full
			// inventory' notice.
			if (playerInventory.FreeCountFor(_furnUnit.GetID()) <= 0) {
				HUDView.Notify(GameLocalization.Localize("full_inventory_key"));
				return;
			}

			IRemovable furnUnit = GetComponent<IRemovable>();

			if (furnUnit == null) return;

			furnUnit.Remove();

			BuildManager.SaveAfterFrame();
		}

		public override void SetSelected(bool isSelected) {
			base.SetSelected(isSelected);

			GameItem data = Definitions.Get<GameItem>(_furnUnit.GetID());

			if (_deleteUnitUI != null && isSelected) {
				_deleteUnitUI.Init(data.LoadIcon(), GameLocalization.Localize(data.GetNameKey()));
			} else if (_deleteUnitUI != null && !isSelected) {
				_deleteUnitUI.Init(null, GameLocalization.Localize("delete_object_not_selected_key"));
			}
		}
	}
}
