/*
 * Small player modules, each holding one MessagePack-serialized state class whose Key numbers give
 * the positions of its fields in saved data. MakeDefaultStateProtected builds the starting state:
 * experience at zero, energy at MaxEnergy, and an empty mail list. The level is derived from the
 * experience total by integer division.
 */
using System.Collections.Generic;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject]
    public class ExperienceState
    {
        /// <summary>
        /// Key numbers are the serialized positions, so renumbering them changes how saved states
        /// are read.
        /// </summary>
        [Key(0)]
        public int Exp;
    }

    public class ExperienceModule : ModuleBase<ExperienceState>
    {
        public const int ExpPerLevel = 100;

        public ExperienceModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>Level 1 at the start, one more for every ExpPerLevel experience.</summary>
        public int GetLvl()
        {
            // Integer division floors positive totals: 99 gives 1, 250 gives 3. A negative total
            // truncates toward zero, so -50 gives 1 and -150 gives 0.
            return 1 + State.Exp / ExpPerLevel;
        }

        [SharedLogicCommand]
        public void AddExp(int exp)
        {
            // The amount is added unchecked, so a negative value lowers the experience and can
            // lower the level.
            State.Exp += exp;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new ExperienceState();
        }
    }

    [MessagePackObject]
    public class EnergyState
    {
        [Key(0)]
        public int Energy;
    }

    public class EnergyModule : ModuleBase<EnergyState>
    {
        public const int MaxEnergy = 100;

        public EnergyModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public int GetCurrentEnergy()
        {
            return State.Energy;
        }

        protected override void MakeDefaultStateProtected()
        {
            // A new save starts with full energy, 100.
            State = new EnergyState { Energy = MaxEnergy };
        }
    }

    public class RandomIslandsGeneratorModule : ModuleBase<EmptyState>
    {
        public RandomIslandsGeneratorModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new EmptyState();
        }
    }

    [MessagePackObject]
    public class MailItem
    {
        [Key(0)]
        public string ItemId;

        [Key(1)]
        public int Count;

        [Key(2)]
        public string SourceId;

        [Key(3)]
        public long ExpiredTime;
    }

    [MessagePackObject]
    public class MailStorageState
    {
        [Key(0)]
        public List<MailItem> Items;
    }

    /// <summary>Items kept for the player outside the inventory, such as rewards that did not fit.</summary>
    public class MailStorageModule : ModuleBase<MailStorageState>
    {
        public MailStorageModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public List<MailItem> GetItems()
        {
            // The live state list is returned, so a caller that changes it changes the saved mail.
            return State.Items;
        }

        [SharedLogicCommand]
        public void AddItem(string itemId, int count, string sourceId, long expiredTime)
        {
            // Each call appends a separate entry, even for the same item and source. Items must be
            // non-null, which the default state provides.
            State.Items.Add(new MailItem { ItemId = itemId, Count = count, SourceId = sourceId, ExpiredTime = expiredTime });
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new MailStorageState { Items = new List<MailItem>() };
        }
    }
}
