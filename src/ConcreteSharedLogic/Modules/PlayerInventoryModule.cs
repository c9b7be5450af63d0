/*
 * Two modules operate on slot lists that StoragesModule owns and keep only EmptyState themselves.
 * Each Slots access fetches the list again through SharedLogic. PlayerInventoryModule counts,
 * fills and drains the inventory storage, with each item definition's StackSize as the cap per
 * slot. Add and Remove return how many items actually moved, so a caller can compare that with
 * what it asked for. EquipmentModule moves whole stack objects between list positions and never
 * changes their counts.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;

namespace ConcreteSharedLogic.src.Modules
{
    /// <summary>The player's inventory: storage 0 of StoragesModule, slots filled up to each item's StackSize.</summary>
    public class PlayerInventoryModule : ModuleBase<EmptyState>
    {
        public PlayerInventoryModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        private List<GameItemsStack> Slots
        {
            // The list returned is the storage's own, so changes made to its slots here are
            // changes to the stored inventory.
            get { return SharedLogic.Get<StoragesModule>().GetById(StoragesModule.InventoryId).Slots; }
        }

        public int Count(string itemId)
        {
            var count = 0;
            foreach (var slot in Slots)
            {
                // Stacks of this item are summed wherever they sit, so two slots holding 4 and 6
                // give 10.
                if (!slot.IsEmpty() && slot.ItemId == itemId)
                    count += slot.Count;
            }
            return count;
        }

        public int FreeCountFor(string itemId)
        {
            // Counts room an item could still take: an empty slot offers a whole stack, and a
            // partial stack of the same item offers the rest of its stack. With StackSize 10, one
            // empty slot and one slot at 7 give 10 + 3 = 13.
            var stackSize = Definitions.Get<GameItem>(itemId).StackSize;
            var free = 0;
            foreach (var slot in Slots)
            {
                if (slot.IsEmpty())
                    free += stackSize;
                else if (slot.ItemId == itemId)
                    free += Math.Max(0, stackSize - slot.Count);
            }
            return free;
        }

        /// <summary>Tops up this item's stacks, then fills empty slots; returns how many were added.</summary>
        [SharedLogicCommand]
        public int Add(string itemId, int count)
        {
            var stackSize = Definitions.Get<GameItem>(itemId).StackSize;
            var left = count;
            // Topping up partial stacks first keeps new empty slots from being used while existing
            // stacks have room. With StackSize 10, one stack at 7, one empty slot and a request
            // for 15: this pass puts 3, the next puts 10, and 13 is returned.
            foreach (var slot in Slots)
            {
                if (!slot.IsEmpty() && slot.ItemId == itemId)
                    left -= Put(slot, itemId, left, stackSize);
            }
            foreach (var slot in Slots)
            {
                if (slot.IsEmpty())
                    left -= Put(slot, itemId, left, stackSize);
            }
            return count - left;
        }

        private static int Put(GameItemsStack slot, string itemId, int count, int stackSize)
        {
            var current = slot.IsEmpty() ? 0 : slot.Count;
            var put = Math.Min(count, stackSize - current);
            // Returning early when nothing fits, or nothing is left, or the count is negative
            // keeps empty slots from getting this item's id.
            if (put <= 0)
                return 0;
            slot.ItemId = itemId;
            slot.Count = current + put;
            return put;
        }

        /// <summary>Takes up to count from this item's stacks; returns how many were taken.</summary>
        [SharedLogicCommand]
        public int Remove(string itemId, int count)
        {
            var left = count;
            foreach (var slot in Slots)
            {
                // Slots are drained in list order. With stacks of 4 and 6 and a request for 5, the
                // first drops to 0, the second to 5, and 5 is returned.
                if (left == 0 || slot.IsEmpty() || slot.ItemId != itemId)
                    continue;
                var taken = Math.Min(left, slot.Count);
                slot.Count -= taken;
                left -= taken;
            }
            return count - left;
        }

        /// <summary>The first slot holding the item, or -1.</summary>
        public int GetIndexOf(string itemId)
        {
            return Slots.FindIndex(x => !x.IsEmpty() && x.ItemId == itemId);
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new EmptyState();
        }
    }

    /// <summary>The equipped weapon and the fast slot: slots 0 and 1 of the equipment storage.</summary>
    public class EquipmentModule : ModuleBase<EmptyState>
    {
        /// <summary>
        /// These indices require the equipment storage to have at least two slots.
        /// </summary>
        private const int WeaponSlot = 0;
        private const int FastSlot = 1;

        public EquipmentModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        private List<GameItemsStack> Slots
        {
            get { return SharedLogic.Get<StoragesModule>().GetById(StoragesModule.EquipmentId).Slots; }
        }

        public bool IsWeaponEquiped(string itemId)
        {
            return !Slots[WeaponSlot].IsEmpty() && Slots[WeaponSlot].ItemId == itemId;
        }

        public bool IsWeaponInFastSlot(string itemId)
        {
            return !Slots[FastSlot].IsEmpty() && Slots[FastSlot].ItemId == itemId;
        }

        /// <summary>Swaps the weapon and the fast slot; a second call undoes the first.</summary>
        [SharedLogicCommand]
        public void UseFastUsageSlot()
        {
            Swap(Slots, FastSlot, Slots, WeaponSlot);
        }

        /// <summary>Swaps a storage slot with the weapon; a second call on the same slot undoes the first.</summary>
        [SharedLogicCommand]
        public void EquipWeapon(int storageId, int slotIndex)
        {
            Swap(SharedLogic.Get<StoragesModule>().GetById(storageId).Slots, slotIndex, Slots, WeaponSlot);
        }

        /// <summary>
        /// Only list entries are exchanged, so each stack keeps its count and id. Swapping a slot
        /// with itself changes nothing.
        /// </summary>
        private static void Swap(List<GameItemsStack> from, int fromIndex, List<GameItemsStack> to, int toIndex)
        {
            var stack = from[fromIndex];
            from[fromIndex] = to[toIndex];
            to[toIndex] = stack;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new EmptyState();
        }
    }
}
