using System.Collections.Generic;
using UnityEngine;

namespace Core.Interactions {
	/// <summary>
	/// Base of everything the player can use. While enabled it is listed in Interactions under its
	/// own transform, in the table of its InteractionType, where InteractionDetector finds it by the
	/// transform its ray hits.
	/// </summary>
	public abstract class AbstractInteraction : MonoBehaviour, IInteractiveObject {
		public static readonly Dictionary<Transform, AbstractInteraction>[] Interactions = {
			new Dictionary<Transform, AbstractInteraction>(),
			new Dictionary<Transform, AbstractInteraction>(),
			new Dictionary<Transform, AbstractInteraction>()
		};

		public static AbstractInteraction CurrentSelected { get; private set; }

		[SerializeField]
		protected InteractionType _interactionType;
		public IconInteractionType _currentIconInteraction;
		private InteractionType _registeredType;

		protected virtual void OnEnable() {
			_registeredType = _interactionType;
			Interactions[(int) _registeredType][transform] = this;
		}

		protected virtual void OnDisable() {
			AbstractInteraction registered;
			if (Interactions[(int) _registeredType].TryGetValue(transform, out registered) && registered == this) {
				Interactions[(int) _registeredType].Remove(transform);
			}
			if (CurrentSelected == this) CurrentSelected = null;
		}

		public abstract void Run(GameObject interactor);

		public virtual void SetSelected(bool isSelected) {
			if (isSelected) {
				CurrentSelected = this;
			} else if (CurrentSelected == this) {
				CurrentSelected = null;
			}

			InteractionSelector selector = GetComponent<InteractionSelector>();
			if (selector == null) return;
			if (isSelected) selector.Select(); else selector.UnSelect();
		}

		public virtual bool CanInteract(InteractionType interactionType) {
			return _interactionType == interactionType;
		}

		/// <summary>
		/// False when the resources this object gives on pick-up do not fit the inventory.
		/// </summary>
		public virtual bool CanBeDroppedInInventory() {
			Environments.InteractableIslandObject islandObject = GetComponent<Environments.InteractableIslandObject>();
			return islandObject == null || islandObject.CanExtract();
		}
	}
}
