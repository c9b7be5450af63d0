/*
 * Removes a placed building when the destroy interaction runs, and keeps the delete panel showing
 * the icon and name of the matching building definition. SetSelected finds the BuildItem whose
 * Level equals the unit's current level and whose BuildType equals _buildType, and caches it. Run
 * refuses while any furniture sits under the building, reports the removal with the cached item
 * and the player's level if one was found, then calls Remove and schedules a save.
 */
using Anal;
using Core.Building;
using Core.Environments;
using Core.Interactions;
using ConcreteSharedLogic.src.Items;
using System.Collections.Generic;
using Core.Character.FirstPersonHands;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.Events;
using ConcreteSharedLogic.src.Items.Building;
using UI.PlayerControls;
using UI.PlayerControls.SimpleUI.SimpleUI.Building;

namespace Core.Interactions.Concrete {
	public class BuildRemoveInteraction : AbstractInteraction {
		[SerializeField] private BuildType _buildType;

		private BuildItem _buildItem;
		private DeleteUnitUI _deleteUnitUI;

		protected override void OnEnable() {
			// Assigned before base.OnEnable runs, so anything the base does while enabling already
			// sees the Destroy type.
			_interactionType = InteractionType.Destroy;
			base.OnEnable();
            _deleteUnitUI = FindObjectOfType<BuildingShower>().DeleteUI;
        }

		public override void Run(GameObject interactor) {
			// Passing true includes inactive children, so hidden furniture still blocks removal.
			FurnUnit furniture = GetComponentInChildren<FurnUnit>(true);
			if (furniture != null) {
				HUDView.Notify(GameLocalization.Localize(GameLocalization.Localize("buildingUI_CantRemoveBuild")));
				return;
			}

			IRemovable buildUnit = GetComponent<IRemovable>();

			if (buildUnit == null) return;

			// The cached item comes from the last SetSelected call, so the removal is reported
			// only if a definition was matched there.
			if (_buildItem != null)
			{
				int lvl = global::ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl();
				AnalManager.OnRemove(_buildItem.Id, lvl, SceneNames.CurrentScene);
			}

            buildUnit.Remove();

			BuildManager.SaveAfterFrame();
		}

		public override void SetSelected(bool isSelected) {
			base.SetSelected(isSelected);

			_buildItem = null;
			List<BuildItem> items = Definitions.GetAll<BuildItem>();
			BuildUnit buildUnit = GetComponent<BuildUnit>();
			for (int i = 0; i < items.Count; i++) {
				// Matches the current level; the upgrade interactions look one level higher.
				if (items[i].Level != buildUnit.GetLevel()) continue;
				if (items[i].BuildType != _buildType) continue;
				_buildItem = items[i];
				break;
			}
			if (_deleteUnitUI != null && isSelected) {
				_deleteUnitUI.Init(_buildItem.LoadIcon(), GameLocalization.Localize(_buildItem.GetNameKey()));
			} else if (_deleteUnitUI != null && !isSelected) {
				_deleteUnitUI.Init(null, GameLocalization.Localize("delete_object_not_selected_key"));
			}
		}
	}
}
