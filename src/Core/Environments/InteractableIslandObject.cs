using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Environments
{
    /// <summary>
    /// A resource lying on the island. Extracting it puts its items into the player inventory and
    /// then removes the object through its IDestoryable.
    /// </summary>
    public class InteractableIslandObject : MonoBehaviour
    {
        public string ItemId;
        public int Count = 1;

        private PlayerInventoryModule _playerInventoryModule => UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();

        public bool CanExtract()
        {
            return _playerInventoryModule.FreeCountFor(ItemId) >= Count;
        }

        public void Extract()
        {
            _playerInventoryModule.Add(ItemId, Count);
            GetComponent<IDestoryable>().DestroyThis();
        }
    }
}
