using Core.Building;
using UnityEngine;

namespace Core.Interactions.Concrete {
	public class RemoveInteraction : AbstractInteraction {
		void Start() {
			_interactionType = InteractionType.Destroy;
		}

		/// <summary>
		/// Removes and saves on the next frame. Does nothing when there is no IRemovable.
		/// </summary>
		public override void Run(GameObject interactor) {
			IRemovable buildUnit = GetComponent<IRemovable>();
			if (buildUnit == null) return;
			buildUnit.Remove();
			BuildManager.SaveAfterFrame();
		}
	}
}
