using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// The game's definitions, read once from Resources/Definitions.json: an object whose keys are
    /// the class names in this namespace, each with the list of that class's entries.
    /// </summary>
    public static class Definitions
    {
        private static List<object> _all;

        private static List<object> All
        {
            get
            {
                if (_all == null)
                    _all = Load("Definitions".GetData<Dictionary<string, JArray>>());
                return _all;
            }
        }

        /// <summary>Every definition assignable to T; the same list on each call.</summary>
        public static List<T> GetAll<T>()
        {
            return Cache<T>.All;
        }

        /// <summary>The item with that id, as its own class (a tool comes back as ToolsGameItem).</summary>
        public static T Get<T>(string id) where T : GameItem
        {
            return GetAll<T>().Find(x => x.Id == id);
        }

        private static List<object> Load(Dictionary<string, JArray> definitions)
        {
            var result = new List<object>();
            foreach (var pair in definitions)
            {
                var type = typeof(Definitions).Assembly.GetType(typeof(Definitions).Namespace + "." + pair.Key, true);
                result.AddRange(pair.Value.Select(x => x.ToObject(type)));
            }
            return result;
        }

        private static class Cache<T>
        {
            public static readonly List<T> All = Definitions.All.OfType<T>().ToList();
        }
    }

    public class GameItem
    {
        public string Id;

        /// <summary>How many fit in one storage slot.</summary>
        public int StackSize;

        public string GetNameKey()
        {
            return Id + "_name";
        }

        public UnityEngine.Sprite LoadIcon()
        {
            return UnityEngine.Resources.Load<UnityEngine.Sprite>("Icons/" + Id);
        }
    }

    public class ToolsGameItem : GameItem
    {
        public ToolTypes ToolType;
        public int Tier;
    }

    /// <summary>One level of a building piece; Resources is its cost, item id to count.</summary>
    public class BuildItem : GameItem
    {
        public int Level;
        public BuildType BuildType;
        public Dictionary<string, int> Resources;
    }

    // Scenes store these as numbers: new members go at the end.
    public enum ToolTypes
    {
        Axe,
        Pickaxe,
    }

    public enum BuildType
    {
        Foundation,
        Wall,
    }

    public class QuestConfig
    {
        public string Id;
        public string QuestIconName;
        public bool FromStart;
        public bool AutoReward;
        public int QuestRewardExp;
        public int QuestRewardMoney;
        public Dictionary<string, int> QuestRewardItem;
        public string[] QuestDialogueStart;
        public string[] QuestDialogueEnd;

        public string GetNameKey()
        {
            return Id + "_name";
        }

        public string GetDescriptionKey()
        {
            return Id + "_description";
        }
    }

    /// <summary>A quest's goal: Counter more of the ActionType statistic, summed over ItemIds.</summary>
    public class QuestConditionsConfig
    {
        public string QuestId;
        public string ActionType;
        public string ActionString;
        public string ConditionHelpInfo;
        public string ConditionInfo;
        public string[] ItemIds;
        public int Counter;
        public string IconId;
    }

    /// <summary>What must hold before a quest is taken: QuestRequiresType compared with Requirement.</summary>
    public class QuestRequiresConfig
    {
        public string QuestId;
        public string QuestRequiresType;
        public string CompareType;
        public string Requirement;
    }

    public static class ConfigUtils
    {
        public enum CompareType
        {
            Equal,
            NotEqual,
            Greater,
            GreaterOrEqual,
            Less,
            LessOrEqual,
        }

        public static bool CompareByType(CompareType type, int actual, int required)
        {
            switch (type)
            {
                case CompareType.Equal:
                    return actual == required;
                case CompareType.NotEqual:
                    return actual != required;
                case CompareType.Greater:
                    return actual > required;
                case CompareType.GreaterOrEqual:
                    return actual >= required;
                case CompareType.Less:
                    return actual < required;
                case CompareType.LessOrEqual:
                    return actual <= required;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}

// Namespaces that tutorial and interaction files import; nothing is used from them.
namespace ConcreteSharedLogic.src.Items.Building
{
}

namespace ConcreteSharedLogic.src.Database
{
}

namespace ConcreteSharedLogic.src.Modules.Quest
{
}
