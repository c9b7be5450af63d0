/*
 * Each LateUpdate casts a ray from the first camera along its forward, up to _castDistance on
 * _castLayers and ignoring triggers. It looks up the AbstractInteraction registered for the hit
 * transform under the current interaction type. When the hit changes, it raises OnInterectionLost
 * for the old transform and OnInterectionCatch for the new one and updates selection. It then runs
 * the current interaction when the button for that type is used.
 */
using System;
using ConcreteSharedLogic.src;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Interactions {
	public class InteractionDetector : MonoBehaviour {
		[SerializeField]
		private InteractionType _interactionType;
		[SerializeField]
		private LayerMask _castLayers;
		[SerializeField]
		private float _castRadius = 1f;
		[SerializeField]
		private float _castDistance = 4f;
		private Transform _playerCameraTrans;
		private Transform _selfTrans;
		private Transform _oldInterTrans;
		public InterectiveObjectEvent OnInterectionCatch;
		public InterectiveObjectEvent OnInterectionLost;

		public void SetInteractionType(InteractionType interactionType) {
			// Setting the same type again does nothing and keeps the current selection.
			if (_interactionType == interactionType) return;
			if (AbstractInteraction.CurrentSelected != null) {
				AbstractInteraction.CurrentSelected.SetSelected(false);
			}

			_interactionType = interactionType;

			// Forgetting the old transform makes the next LateUpdate treat the hit as new, so it
			// is selected again under the new type's table.
			_oldInterTrans = null;
		}

		void Start() {
			// Uses the first entry of Camera.allCameras.
			_playerCameraTrans = Camera.allCameras[0].transform;
			_selfTrans = transform;
		}
		void LateUpdate () {
			Ray ray = new Ray(_playerCameraTrans.position, _playerCameraTrans.forward);
			RaycastHit hit = new RaycastHit();
			Transform currentInterectionTrans = null;
			if (Physics.Raycast(ray, out hit, _castDistance, _castLayers, QueryTriggerInteraction.Ignore)) {
				currentInterectionTrans = hit.transform;
			}

			if (_oldInterTrans != currentInterectionTrans) {
				if (_oldInterTrans != null) {
					// A hit with no interaction registered for this type still raises the events,
					// with null.
					AbstractInteraction closeInteraction = AbstractInteraction.Interactions[(int) _interactionType].ContainsKey(_oldInterTrans) ? AbstractInteraction.Interactions[(int)_interactionType][_oldInterTrans] : null;
					OnInterectionLost.Invoke(closeInteraction);
					if (closeInteraction != null) {
						closeInteraction.SetSelected(false);
					}
				}

				if (currentInterectionTrans != null) {
					AbstractInteraction closeInteraction = AbstractInteraction.Interactions[(int) _interactionType].ContainsKey(currentInterectionTrans) ? AbstractInteraction.Interactions[(int)_interactionType][currentInterectionTrans] : null;
					OnInterectionCatch.Invoke(closeInteraction);
					if (closeInteraction != null) {
						closeInteraction.SetSelected(true);
					}
				}
			}

			_oldInterTrans = currentInterectionTrans;

			if (currentInterectionTrans == null) return;

			AbstractInteraction currentInteraction = AbstractInteraction.Interactions[(int) _interactionType].ContainsKey(currentInterectionTrans)? AbstractInteraction.Interactions[(int) _interactionType][currentInterectionTrans] : null;

			if (currentInteraction == null) return;

			switch (_interactionType) {
				case InteractionType.Default: {
					if (CustomInput.CustomButton.AllButtons["Interact"].GetButtonDown()) {
						// In Default mode, Interact runs on press, but only if the interaction
						// reports it can be dropped into the inventory.
						if (!currentInteraction.CanBeDroppedInInventory()) {
							HUDView.Notify(GameLocalization.Localize("full_inventory_key"));
							return;
						}
						currentInteraction.Run(gameObject);
					}
				} break;
				case InteractionType.Upgrade: {
					// Upgrade and Destroy run when their button is released, not when it is
					// pressed.
					if (CustomInput.CustomButton.AllButtons["Build"].GetButtonUp()) {
						currentInteraction.Run(gameObject);
					}
				} break;
				case InteractionType.Destroy: {
					if (CustomInput.CustomButton.AllButtons["Delete"].GetButtonUp()) {
						currentInteraction.Run(gameObject);
					}
				} break;
				default:
					// Any type value other than Default, Upgrade or Destroy throws.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
