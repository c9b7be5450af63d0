using System;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    // The states below are written by the generated formatters in src/MessagePack; their members
    // follow the formatters' keys, and a new member goes at the end.

    public class EmptyState
    {
    }

    public class MoneyModuleState
    {
        public global::SharedLogic.SafeLong AmountOfMoney;
    }

    public class ProVersionState
    {
        public bool StartGiftSended;
    }

    public class SavesMigrationModuleState
    {
        public ushort Version;
    }

    public class ShopElement
    {
        public long StartRefresh;
        public int PurchaseTimes;
        public int Id;
    }

    public class AllShopElements
    {
        public List<ShopElement> AllElements;
    }

    public class SkillpointsState
    {
        public global::SharedLogic.SafeInt Value;
    }

    public class StatisticElement
    {
        /// <summary>Item id hash to count.</summary>
        public Dictionary<int, int> StaticticItem;
    }

    public class Statistic
    {
        public Dictionary<ActionType, StatisticElement> StatisticDictionary;
        public Dictionary<TemporaryStats, int> TemporaryStats;
    }

    public class StoragesModuleState
    {
        public Dictionary<int, global::ConcreteSharedLogic.src.Items.GameItemStorage> Storages;
    }

    public class TradeIslandModuleState
    {
        public int LastTradeIdHashName;
        public int LastTradeId;
        public Dictionary<int, int> Rewards;
    }

    public class TutorialState
    {
        public TutorialStep CurrentStep;

        /// <summary>Per-step counters, kept so a resumed step skips work already done.</summary>
        public Dictionary<TutorialStep, short> ExtentedStepData;
    }

    /// <summary>
    /// Statistic kinds and quest requirement kinds; quest configs name them as strings. Saves
    /// store the numbers, so new members go at the end.
    /// </summary>
    public enum ActionType
    {
        Build,
        PlayerEnergy,
        Buildings,
        PlayerLevel,
        OpenRegion,
        SessionCount,
        QuestComplete,
    }

    public enum TemporaryStats
    {
    }

    /// <summary>The tutorial's steps in the order of its chain; saves store the numbers.</summary>
    public enum TutorialStep
    {
        MoveControl,
        MoveControlToChest,
        OpenContainer,
        GetItemsFromContainer,
        OpenInvetory,
        ItemsEquiping,
        CloseInventory,
        ResourceCollection,
        OpenCraftForAxe,
        CraftAxe,
        CloseCraftAfterAxe,
        Chop,
        War,
        OpenPirateContainer,
        GetPirateLoot,
        Build,
        OpenCraftForBox,
        CraftBox,
        CloseCraftAfterBox,
        BuildChest,
    }

    /// <summary>Thrown when a save was written by a newer client than this one.</summary>
    public class DeprecatedClientExcepton : Exception
    {
        public DeprecatedClientExcepton(string message) : base(message)
        {
        }
    }

    public interface IStorage
    {
        global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack GetAt(int index);
    }
}
