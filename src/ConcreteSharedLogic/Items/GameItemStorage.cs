/*
 * Holds a fixed number of item stacks in a list that MessagePack serializes as key 0. Create fills
 * every slot with an empty stack, and GetAt reads a slot by position.
 */
using System.Collections.Generic;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.src.Items
{
    /// <summary>A fixed row of slots; an empty slot is a stack with no count.</summary>
    [MessagePackObject]
    public class GameItemStorage : IStorage
    {
        [Key(0)]
        public List<GameItemsStack> Slots;

        /// <summary>
        /// Create(3) gives three empty stacks.
        /// </summary>
        public static GameItemStorage Create(int size)
        {
            var storage = new GameItemStorage { Slots = new List<GameItemsStack>() };
            for (int i = 0; i < size; i++)
            {
                storage.Slots.Add(new GameItemsStack());
            }
            return storage;
        }

        public GameItemsStack GetAt(int index)
        {
            // An index outside the slots throws ArgumentOutOfRangeException.
            return Slots[index];
        }
    }
}
