/*
 * Opens the shared inventory view in trade mode; the interactor is not used.
 */
using Core.Character;
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;

namespace Core.Interactions.Concrete {
	public class TraderInteraction : AbstractInteraction {

		public override void Run(GameObject interactor) {
			SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithTrade();
		}
	}
}
