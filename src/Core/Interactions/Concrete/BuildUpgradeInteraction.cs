/*
 * Upgrades a finished building by one level when the player confirms, paying the definition's
 * resources from the player inventory. Run looks up the BuildItem with Level equal to the current
 * level plus one and the same BuildType. It checks every resource, removes them all, records the
 * statistic and reports the upgrade, then calls Build, refreshes the panel and saves two frames
 * later. SetSelected repeats the same lookup so the upgrade panel previews the next level, or gets
 * null on deselect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core.Building;
using ConcreteSharedLogic.src.Items;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions.Concrete {
	public class BuildUpgradeInteraction : AbstractInteraction {
		[SerializeField] private BuildType _buildType;

		private BuildItem _buildItem;
		private UpgradeUnitUI _upgradeUnitUI;

		protected override void OnEnable() {
			_interactionType = InteractionType.Upgrade;
			base.OnEnable();
            _upgradeUnitUI = FindObjectOfType<BuildingShower>().UpgradeUI;
		}

		public override void Run(GameObject interactor) {
			_buildItem = null;
			BuildUnit buildUnit = GetComponent<BuildUnit>();
			// A building still under construction can't be upgraded, and no message is shown.
			if (!buildUnit.IsCompleteBuilding) return;
			List<BuildItem> items = Definitions.GetAll<BuildItem>();
			for (int i = 0; i < items.Count; i++) {
				// Example: a level 2 unit looks for the level 3 definition of the same type; if
				// none exists, a 'fully upgraded' notice is shown.
				if (items[i].Level != buildUnit.GetLevel()+1) continue;
				if (items[i].BuildType != _buildType) continue;
				_buildItem = items[i];
				break;
			}

			if (_buildItem == null) {
				HUDView.Notify(GameLocalization.Localize("buildingUI_upgradeFull"));
				return;
			}

			Dictionary<string, int> resources = _buildItem.Resources;

			// Every resource is checked before any is taken, so a shortfall in one leaves the
			// inventory untouched.
			foreach (KeyValuePair<string, int> resData in resources) {
				if (global::ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(resData.Key) < resData.Value) {
					HUDView.Notify(GameLocalization.Localize("buildingUI_NotEnought"));
					return;
				}
			}

			foreach (KeyValuePair<string, int> resData in resources) {
				global::ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Remove(resData.Key,resData.Value);
			}

			global::ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Build, _buildItem.Id, 1);

			int lvl = global::ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl();
			AnalManager.OnUpgrade(_buildItem.Id, lvl, SceneNames.CurrentScene);
			buildUnit.Build();

			// Selection is refreshed after Build, so the panel now previews the level above the
			// new one, or null if that is the top.
			SetSelected(true);
			StartCoroutine(SaveBuildAfterFrame());
		}

		/// <summary>
		/// The save runs only after two frames have passed, not during the frame in which Build was
		/// called.
		/// </summary>
		private IEnumerator SaveBuildAfterFrame() {
			yield return null;
			yield return null;
			BuildManager.SaveBuilds();
		}

		public override void SetSelected(bool isSelected) {
			base.SetSelected(isSelected);
			BuildItem newBuildItem = null;
			List<BuildItem> items = Definitions.GetAll<BuildItem>();
			BuildUnit buildUnit = GetComponent<BuildUnit>();
			for (int i = 0; i < items.Count; i++) {
				if (items[i].Level != buildUnit.GetLevel()+1) continue;
				if (items[i].BuildType != _buildType) continue;
				newBuildItem = items[i];
				break;
			}
			if (_upgradeUnitUI != null && isSelected) {
				_upgradeUnitUI.Init(newBuildItem);
			} else if (_upgradeUnitUI != null && !isSelected) {
				_upgradeUnitUI.Init(null);
			}
		}
	}
}
