using System.Collections.Generic;
using MessagePack;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject]
    public class QuestContainer
    {
        [Key(0)]
        public List<QuestContainerObj> AllQuests;
    }

    /// <summary>A quest's saved flags; QuestId is the quest id's hash, StartCounters maps condition index to the statistic at taking.</summary>
    [MessagePackObject]
    public class QuestContainerObj
    {
        [Key(0)]
        public int QuestId;

        [Key(1)]
        public bool IsRewardTaken;

        [Key(2)]
        public bool IsCompleted;

        [Key(3)]
        public bool IsTracked;

        [Key(4)]
        public Dictionary<int, int> StartCounters;

        [Key(5)]
        public bool IsTaken;

        [Key(6)]
        public bool IsSeen;
    }
}
