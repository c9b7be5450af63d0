using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Furniture placed on a building. Removing it gives its item back to the player inventory.
    /// </summary>
    public class FurnUnit : MonoBehaviour, IRemovable
    {
        public byte BuildPath;
        public int BuildID;
        [SerializeField] private string _id;

        public string GetID()
        {
            return _id;
        }

        public void Remove()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add(_id, 1);
            Destroy(gameObject);
        }

        public BuildContainer GetContainer()
        {
            return BuildManager.CreateContainer(transform, BuildPath, BuildID, 1f, 0);
        }
    }
}
