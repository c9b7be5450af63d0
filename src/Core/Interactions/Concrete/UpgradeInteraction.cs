/*
 * Checks, without spending anything, whether the player holds enough resources for this building
 * type's next level, and reports the result as a HUD notice. The next level is the BuildItem with
 * Level equal to the current level plus one and the same BuildType.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Building;
using ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions.Concrete {
	public class UpgradeInteraction : AbstractInteraction {
		[SerializeField] private BuildType _buildType;

		private BuildItem _buildItem;

		public override bool CanInteract(InteractionType interactionType)
		{
			Debug.Log(interactionType + "_" + InteractionType.Upgrade);
			Debug.Log(InteractionType.Upgrade.HasFlag(interactionType));
			// Bitmask test: true only when every flag in interactionType is also set in Upgrade;
			// any other flag makes it false.
			return ((int) InteractionType.Upgrade & (int)interactionType) == (int)interactionType;
		}

		public override void Run(GameObject interactor) {
			_buildItem = null;
			BuildUnit buildUnit = GetComponent<BuildUnit>();
			List<BuildItem> items = Definitions.GetAll<BuildItem>();
			for (int i = 0; i < items.Count; i++) {
				if (items[i].Level != buildUnit.GetLevel()+1) continue;
				if (items[i].BuildType != _buildType) continue;
				_buildItem = items[i];
				break;
			}

			if (_buildItem == null) {
				HUDView.Notify("Upgrade is full");
				return;
			}

			Dictionary<string, int> resources = _buildItem.Resources;

			// Stops at the first resource that falls short, so at most one 'not enough' notice is
			// shown.
			foreach (KeyValuePair<string, int> resourseData in resources) {
				if (global::ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(resourseData.Key) < resourseData.Value) {
					HUDView.Notify("Not enought resources :(");
					return;
				}
			}
			
			HUDView.Notify("Enought resources :)");
		}

		public void DestroyThis()
		{
			Destroy(gameObject);
		}
	}
}
