/*
 * Each module owns one state object that SharedLogicCore fills from a save or, when there is none,
 * from MakeDefaultStateProtected, so every collection the methods use exists before any call.
 * Reads return values from that state, and methods marked SharedLogicCommand change it in place.
 * Lookups that find nothing read as zero rather than failing, except a storage lookup by id. The
 * migration module's AfterSetState runs once its state is loaded and rejects a save from a newer
 * client.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.Core;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class TutorialModule : ModuleBase<TutorialState>
    {
        public TutorialModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public TutorialStep GetCurrentStep()
        {
            return State.CurrentStep;
        }

        [SharedLogicCommand]
        public void SetCurrentStep(TutorialStep step)
        {
            State.CurrentStep = step;
        }

        public int GetTutorialStepCounter(TutorialStep step)
        {
            short counter;
            // A step with no entry leaves counter at 0, so unseen steps read as zero.
            State.ExtentedStepData.TryGetValue(step, out counter);
            return counter;
        }

        [SharedLogicCommand]
        public void IncreaseTutorialStepCounter(TutorialStep step)
        {
            // Read then write: a missing step becomes 1, and a step at 4 becomes 5.
            State.ExtentedStepData[step] = (short)(GetTutorialStepCounter(step) + 1);
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new TutorialState { ExtentedStepData = new Dictionary<TutorialStep, short>() };
        }
    }

    /// <summary>Counters per action and item; quests measure their conditions against them.</summary>
    public class StatisticModule : ModuleBase<Statistic>
    {
        public StatisticModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        public void StoreStatitic(ActionType type, string itemId, int count)
        {
            StatisticElement element;
            // Creates the action's element on first use so its item table always exists below.
            if (!State.StatisticDictionary.TryGetValue(type, out element))
            {
                element = new StatisticElement { StaticticItem = new Dictionary<int, int>() };
                State.StatisticDictionary.Add(type, element);
            }
            // Counts are keyed by the item id's FNV hash, not the string, so ids with equal hashes
            // share one counter.
            var id = itemId.ComputeHash();
            // Adds to the existing total: with 3 stored and a count of 2 the entry becomes 5; a
            // negative count lowers it.
            element.StaticticItem[id] = GetStatisticCount(type, itemId) + count;
        }

        public int GetStatisticCount(ActionType type, string itemId)
        {
            StatisticElement element;
            // Stays 0 when either the action or the item has no entry.
            var count = 0;
            if (State.StatisticDictionary.TryGetValue(type, out element))
                element.StaticticItem.TryGetValue(itemId.ComputeHash(), out count);
            return count;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new Statistic
            {
                StatisticDictionary = new Dictionary<ActionType, StatisticElement>(),
                TemporaryStats = new Dictionary<TemporaryStats, int>()
            };
        }
    }

    /// <summary>Item storages by id: 0 is the player's inventory, 1 the equipment (weapon, fast slot).</summary>
    public class StoragesModule : ModuleBase<StoragesModuleState>
    {
        /// <summary>
        /// Keys of the Storages dictionary; the inventory gets InventorySize slots and the
        /// equipment two.
        /// </summary>
        public const int InventoryId = 0;
        public const int EquipmentId = 1;
        public const int InventorySize = 20;

        public StoragesModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public GameItemStorage GetById(int storageId)
        {
            // An id absent from Storages throws KeyNotFoundException, unlike the other modules'
            // lookups.
            return State.Storages[storageId];
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new StoragesModuleState
            {
                Storages = new Dictionary<int, GameItemStorage>
                {
                    { InventoryId, GameItemStorage.Create(InventorySize) },
                    { EquipmentId, GameItemStorage.Create(2) }
                }
            };
        }
    }

    public class MoneyModule : ModuleBase<MoneyModuleState>
    {
        public MoneyModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public long GetMoney()
        {
            return State.AmountOfMoney;
        }

        [SharedLogicCommand]
        public void AddMoney(uint amount)
        {
            // The uint widens to long, and assigning the sum creates a new SafeLong with a fresh
            // key.
            State.AmountOfMoney = State.AmountOfMoney + amount;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new MoneyModuleState();
        }
    }

    /// <summary>Stamps the save with this client's version and refuses a save from a newer client.</summary>
    public class SavesMigrationModule : ModuleBase<SavesMigrationModuleState>
    {
        public const ushort CurrentVersion = 1;

        public SavesMigrationModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        protected override void AfterSetState()
        {
            // Runs after the state is set: a save at version 2 throws here, while a save at
            // version 0 or 1 is restamped to 1.
            if (State.Version > CurrentVersion)
                throw new DeprecatedClientExcepton("Save version " + State.Version + " is newer than " + CurrentVersion);
            State.Version = CurrentVersion;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new SavesMigrationModuleState { Version = CurrentVersion };
        }
    }
}
