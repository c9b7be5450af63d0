/*
 * Lets the player pick up an island object. Run asks the player's attacker to play its pickup, and
 * when the attacker raises OnPickUp, Pickup extracts this object and calls the tutorial pickup
 * callback. While enabled, the object is listed in AutoHarvestObject.Interactions.
 */
using System;
using System.Collections.Generic;
using Core.Character.FirstPersonHands;
using Core.Character.InputSpace;
using Core.Environments;
using UnityEngine;

namespace Core.Interactions.Concrete {
	public class PickupInteraction : AbstractInteraction, IDestoryable {
		private FPCharacterAttacker _fpAttacker;
		[SerializeField]
		private GameObject[] _objectsToDestroy;
		[SerializeField]
		private Collider[] _collidersToDeactivate = new Collider[0];

		public static Action OnTutorPickup = delegate { };
		
		public override void Run(GameObject interactor) {
			_fpAttacker = interactor.GetComponent<FPCharacterAttacker>();
			// Clearing all listeners first drops any Pickup callback left from another object, so
			// only this object is extracted.
			_fpAttacker.OnPickUp.RemoveAllListeners();
			_fpAttacker.PickUpInteraction();
			_fpAttacker.OnPickUp.AddListener(Pickup);
		}

		void Pickup() {
			GetComponent<InteractableIslandObject>().Extract();
			OnTutorPickup();
		}

        /// <summary>
        /// Disables each listed collider, then destroys the listed objects and this component; if
        /// no objects are listed, the whole GameObject is destroyed instead.
        /// </summary>
        public void DestroyThis()
        {
            foreach (var collider in _collidersToDeactivate)
            {
                collider.enabled = false;
            }
            foreach (var obj in _objectsToDestroy) {
                Destroy(obj);
                Destroy(this);
            }

            if (_objectsToDestroy.Length == 0)
            {
                Destroy(gameObject);
            }
        }
		
		protected override void OnEnable()
		{
			base.OnEnable();
			AutoHarvestObject.Interactions.Add(this);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			AutoHarvestObject.Interactions.Remove(this);
		}
	}


}
