/*
 * Keeps the placed building pieces as one list in a MessagePack state. SetContainers, a
 * shared-logic command, replaces the whole list, and GetContainers hands back that same list.
 */
using System.Collections.Generic;
using MessagePack;
using SharedLogic.Core;

namespace ConcreteSharedLogic.Modules
{
    /// <summary>A placed building piece; its formatter is generated (src/MessagePack).</summary>
    public class BuildContainer
    {
        public float LocalPositionX;
        public float LocalPositionY;
        public float LocalPositionZ;
        public float Stability;
        public byte BuildPath;
        public int BuildID;
        public int BuildParentID;
        public float LocalRotationX;
        public float LocalRotationY;
        public float LocalRotationZ;
        public int Level;
    }

    [MessagePackObject]
    public class BuildModuleState
    {
        /// <summary>
        /// Key 0 is this field's position in the serialized state.
        /// </summary>
        [Key(0)]
        public List<BuildContainer> Containers;
    }

    /// <summary>The placed buildings, stored as a whole each time the world's buildings are saved.</summary>
    public class BuildModule : ModuleBase<BuildModuleState>
    {
        public BuildModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public List<BuildContainer> GetContainers()
        {
            // Returns the state's own list, not a copy, so changes made to it go into the state.
            return State.Containers;
        }

        [SharedLogicCommand]
        public void SetContainers(List<BuildContainer> containers)
        {
            // The whole list is replaced, not merged.
            State.Containers = containers;
        }

        protected override void MakeDefaultStateProtected()
        {
            // The default state has an empty list, so GetContainers does not return null.
            State = new BuildModuleState { Containers = new List<BuildContainer>() };
        }
    }
}
