/*
 * Keeps per-player quest progress: quest definitions are read from config into Quest objects, and
 * each quest's saved flags and baseline counters are kept in State.AllQuests, keyed by a hash of
 * the quest id. After state loads, AfterSetState rebuilds the definitions and repairs baselines.
 * GetActiveQuests takes each quest whose requirements hold, which records a baseline per
 * condition. CheckQuestCompleted compares current statistics against those baselines.
 * SetQuestState changes one flag, can cascade into reward collection or tracking changes, and
 * pushes a ParameterQuestUpdatedEvent after every change.
 */
using System;
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using JM.LinqFaster;
using JetBrains.Annotations;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Event;
using SharedLogic.Extensions;

namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// The hashed id is the only link between a Quest definition and its saved QuestContainerObj,
    /// so every lookup below hashes the string id first.
    /// </summary>
    public class QuestModule : ModuleBase<QuestContainer>
    {
        public QuestModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
            _energyModul = sharedLogic.Get<EnergyModule>();
            _buildModul = sharedLogic.Get<BuildModule>();
            _expModul = sharedLogic.Get<ExperienceModule>();
            _travelModule = sharedLogic.Get<RaftTravelModule>();
            _randomIslandsGeneratorModule = sharedLogic.Get<RandomIslandsGeneratorModule>();
            _statsModule = sharedLogic.Get<StatisticModule>();
        }

        /// <summary>
        /// Filled by SetQuests and kept in config order; CollectReward reads rewards from these raw
        /// configs rather than from the built Quest objects.
        /// </summary>
        private List<QuestConfig> _allQuestConfigs;
        private List<QuestConditionsConfig> _allConditionsConfigs;
        private List<QuestRequiresConfig> _allQuestRequiresConfigs;
        /// <summary>
        /// Quest definitions built from the configs; rebuilt on every state load and never saved.
        /// </summary>
        private List<Quest> _allQuests;

        private EnergyModule _energyModul;
        private BuildModule _buildModul;
        private ExperienceModule _expModul;
        private RaftTravelModule _travelModule;
        private RandomIslandsGeneratorModule _randomIslandsGeneratorModule;
        private StatisticModule _statsModule;

        /// <summary>
        /// SetQuests must run first, because the baseline repair walks _allQuests and needs a saved
        /// container for each quest.
        /// </summary>
        protected override void AfterSetState()
        {
            SetQuests();
            FixNegativeConditionCountersDelta();
        }


        /// <summary>
        /// Creates the saved record for a quest with no flags set and no baselines; baselines are
        /// added only when the quest is taken.
        /// </summary>
        [SharedLogicCommand]
        private void AddQuest(Quest quest)
        {
            var id = quest.QuestId.ComputeHash();
            var struc = new QuestContainerObj
            {
                QuestId = id,
                IsRewardTaken = false,
                IsCompleted = false,
                IsTracked = false,
                StartCounters = new Dictionary<int, int>()
            };
            State.AllQuests.Add(struc);
        }

        /// <summary>
        /// Linear search by the unhashed string id; returns null when no definition matches.
        /// </summary>
        internal Quest GetQuestByID(string questId)
        {
            for (int i = 0; i != _allQuests.Count; i++)
            {
                if (_allQuests[i].QuestId == questId)
                    return _allQuests[i];
            }
            return null;
        }

        /// <summary>
        /// Cases that need a definition call GetQuestByID, so they expect the quest to exist in
        /// config as well as in state. StartCounter has no case here, so it reaches the default
        /// branch and throws.
        /// </summary>
        [SharedLogicCommand]
        public void SetQuestState(QuestParameterType type, [NotNull] string questId, bool state = false)
        {
            var questiIdHash = questId.ComputeHash();
            QuestContainerObj result = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);
            switch (type)
            {
                case QuestParameterType.IsCompleted:
                    var questInfo = GetQuestByID(questId);
                    // Analytics fire only on a false-to-true change, so calling this again on a
                    // completed quest does not report it twice.
                    if (state && !result.IsCompleted)
                        AnalManager.OnQuestDone(questId, SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);

                    result.IsCompleted = state;

                    // Auto-reward quests collect right away; CollectReward then sets IsRewardTaken
                    // and clears tracking, and those nested calls push their events before this
                    // one's.
                    if (state && questInfo.AutoReward)
                    {
                        CollectReward(questId);
                    }
                    else if (state && !questInfo.AutoReward)
                    {
                        // Manual-reward quests untrack every other quest but keep this quest's own
                        // tracking, so a player can still go back and claim it.
                        for (int i = 0; i < State.AllQuests.Count; i++)
                        {
                            QuestContainerObj quest = State.AllQuests[i];
                            if (quest.QuestId != questiIdHash)
                                quest.IsTracked = false;
                        }
                    }
                    break;
                case QuestParameterType.IsRewardTaken:
                    questInfo = GetQuestByID(questId);
                    // Like completion, the reward event is pushed only on the first change to
                    // true.
                    if (state && !result.IsRewardTaken)
                        SharedLogic.EventManager.PushEvent(new QuestRewardTakenEvent(questInfo));
                    result.IsRewardTaken = state;
                    if (result.IsTracked && state)
                        SetQuestState(QuestParameterType.IsTracked, questId);
                    break;
                case QuestParameterType.IsTracked:
                    // Clears every quest first, so at most one quest is tracked at a time.
                    for (int i = 0; i < State.AllQuests.Count; i++)
                    {
                        QuestContainerObj quest = State.AllQuests[i];
                        quest.IsTracked = false;
                    }
                    result.IsTracked = state;
                    break;
                case QuestParameterType.IsTaken:
                    questInfo = GetQuestByID(questId);
                    if (state && !result.IsTaken)
                        SharedLogic.EventManager.PushEvent(new QuestTakedEvent(questInfo));
                    if (!result.IsTaken && state)
                        AnalManager.OnQuestTaken(questId, SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
                    result.IsTaken = state;
                    break;
                case QuestParameterType.IsSeen:
                    result.IsSeen = state;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            // Runs after every case, including the recursive ones, so listeners get one event for
            // each flag change.
            OnQuestStateUpdated(type, questId, state);
        }

        private void OnQuestStateUpdated(QuestParameterType type, string questId, bool value)
        {
            if (type == QuestParameterType.IsTaken)
            {
                Debug.Log("OnQuestStateUpdated dfjhdaskghfdsghkljdashgdfjsg");
            }
            SharedLogic.EventManager.PushEvent(new ParameterQuestUpdatedEvent(type, questId, value));
        }

        /// <summary>
        /// Reads one saved flag; StartCounter is not a stored flag and throws here.
        /// </summary>
        public bool GetQuestState(QuestParameterType type, [NotNull] string questId)
        {
            var questiIdHash = questId.ComputeHash();
            QuestContainerObj result = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);
            switch (type)
            {
                case QuestParameterType.IsCompleted:
                    return result.IsCompleted;
                case QuestParameterType.IsRewardTaken:
                    return result.IsRewardTaken;
                case QuestParameterType.IsTracked:
                    return result.IsTracked;
                case QuestParameterType.IsTaken:
                    return result.IsTaken;
                case QuestParameterType.IsSeen:
                    return result.IsSeen;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Uses the dictionary indexer, so it throws KeyNotFoundException when the condition has no
        /// baseline, for example on a quest that has not been taken.
        /// </summary>
        public int GetQuestStartCounters(string questId, int conditionId)
        {
            var questiIdHash = questId.ComputeHash();
            QuestContainerObj cont = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);
            return cont.StartCounters[conditionId];
        }

        /// <summary>
        /// A condition passes when progress since the baseline reaches its Counter: baseline 5,
        /// current 12, Counter 7 gives 12 - 5 = 7 &gt;= 7, so it passes. Every condition must pass;
        /// a quest with no conditions counts as completed.
        /// </summary>
        public bool CheckQuestCompleted(Quest quest)
        {
            var i = 0;
            foreach (var condition in quest.QuestConditions)
            {
                var currentCounter = ComputeQuestStatisticConditionCounter(condition.Value);

                if (currentCounter - GetQuestStartCounters(quest.QuestId, condition.Key) >= condition.Value.Counter)
                    i++;
            }

            if (i != quest.QuestConditions.Count)
                return false;

            // Succeeding again sets the flag again, but the analytics and auto-reward cascade in
            // SetQuestState guard against repeats differently, so auto-reward collection runs on
            // each call.
            SetQuestState(QuestParameterType.IsCompleted, quest.QuestId, true);
            return true;
        }

        /// <summary>
        /// Has side effects as well as returning results: each quest returned is also taken, which
        /// sets its baselines on the first call.
        /// </summary>
        public List<Quest> GetActiveQuests()
        {
            var quests = new List<Quest>();
            foreach (var quest in _allQuests)
            {
                // Quests whose reward is taken are finished and never listed again.
                if (GetQuestState(QuestParameterType.IsRewardTaken, quest.QuestId))
                    continue;
                
                var i = 0;

                foreach (var used in quest.Requires)
                {
                    i = CheckRequiresByType(used.RequiresType, used.CompareType, used.Reqirement) ? i + 1 : i;
                }

                // All requirements must hold, and an empty Requires list always qualifies. A quest
                // already taken stays active even if its requirements stop holding later.
                if (i == quest.Requires.Count || GetQuestState(QuestParameterType.IsTaken, quest.QuestId))
                {
                    quests.Add(quest);
                    TakeQuest(quest);
                }
            }
            return quests;
        }

        /// <summary>
        /// Finds the first tracked saved record and then maps its hash back to a definition;
        /// returns null when nothing is tracked or the definition is gone.
        /// </summary>
        public Quest GetTrackedQuest()
        {
            if (State.AllQuests == null)
            {
                return null;
            }
            QuestContainerObj questContObj = null;
            for (int i = 0; i < State.AllQuests.Count; i++)
            {
                QuestContainerObj questCont = State.AllQuests[i];
                if (questCont.IsTracked)
                {
                    questContObj = questCont;
                    break;
                }
            }
            if (questContObj == null || _allQuests == null)
            {
                return null;
            }
            for (int i = 0; i < _allQuests.Count; i++)
            {
                Quest quest = _allQuests[i];
                var intId = quest.QuestId.ComputeHash();
                if (intId == questContObj.QuestId)
                    return quest;
            }
            return null;
        }

        /// <summary>
        /// Overwrites only an existing baseline and silently ignores a condition that has none.
        /// </summary>
        private void ModifyQuestStartCounters(string questId, int conditionId, int counter)
        {
            var questiIdHash = questId.ComputeHash();
            QuestContainerObj cont = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);
            var dict = cont.StartCounters;
            if (dict.ContainsKey(conditionId))
                dict[conditionId] = counter;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this is only safe for a condition that has
        /// no baseline yet; TakeQuest calls it only while the quest is not taken.
        /// </summary>
        private void SetQuestStartCounters(string questId, int conditionId, int counter)
        {
            var questiIdHash = questId.ComputeHash();
            QuestContainerObj cont = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);
            cont.StartCounters.Add(conditionId, counter);
        }

        /// <summary>
        /// Calls after the first do nothing, so baselines are set once per quest.
        /// </summary>
        public void TakeQuest(Quest quest)
        {
            if (!GetQuestState(QuestParameterType.IsTaken, quest.QuestId))
            {
                SetQuestState(QuestParameterType.IsTaken, quest.QuestId, true);

                // FromStart quests count only progress made after taking: with 3 matching items
                // already in statistics, the baseline is 3 and the player needs Counter more.
                // Other quests use baseline 0, so progress from before the quest also counts.
                if (quest.FromStart)
                {
                    foreach (var cond in quest.QuestConditions)
                    {
                        var sum = 0;
                        foreach (var item in cond.Value.ItemIds)
                        {
                            sum += _statsModule.GetStatisticCount(cond.Value.Type, item);
                        }

                        SetQuestStartCounters(quest.QuestId, cond.Key, sum);
                    }
                }
                else
                {
                    foreach (var cond in quest.QuestConditions)
                    {
                        SetQuestStartCounters(quest.QuestId, cond.Key, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Player energy and level requirements parse the requirement as an integer and compare it
        /// with CompareByType; Int32.Parse throws FormatException on text that is not a number.
        /// </summary>
        private bool CheckRequiresByType(ActionType conditionType, ConfigUtils.CompareType compareType, string requirement)
        {
            switch (conditionType)
            {
                case ActionType.PlayerEnergy:
                    var requiredEnergy = Int32.Parse(requirement);
                    return ConfigUtils.CompareByType(compareType, _energyModul.GetCurrentEnergy(), requiredEnergy);
                // Ignores compareType: passes if any building container has this id.
                case ActionType.Buildings:
                    var requiredBuildId = Int32.Parse(requirement);
                    return _buildModul.GetContainers().AnyF(x => x.BuildID == requiredBuildId);
                case ActionType.PlayerLevel:
                    var requiredLevel = Int32.Parse(requirement);
                    return ConfigUtils.CompareByType(compareType, _expModul.GetLvl(), requiredLevel);
                // OpenRegion and SessionCount never pass, so a quest requiring them only becomes
                // active once it is already taken.
                case ActionType.OpenRegion:
                    return false;
                case ActionType.SessionCount:
                    return false;
                // The requirement is another quest's id and passes only after that quest's reward
                // has been taken; an unknown id gives false.
                case ActionType.QuestComplete:
                    var questiIdHash = requirement.ComputeHash();
                    QuestContainerObj quest = State.AllQuests.FirstOrDefaultF(x => x.QuestId == questiIdHash);
                    return quest?.IsRewardTaken ?? false;
                default:
                    throw new Exception("Condition Type is not valid!");
            }
        }

        /// <summary>
        /// Enum.Parse throws on a type name that is not a member, so one bad config row stops the
        /// whole load.
        /// </summary>
        private void SetQuests()
        {
            _allQuestConfigs = Definitions.GetAll<QuestConfig>();
            _allConditionsConfigs = Definitions.GetAll<QuestConditionsConfig>();
            _allQuestRequiresConfigs = Definitions.GetAll<QuestRequiresConfig>();

            _allQuests = new List<Quest>();

            foreach (var questConf in _allQuestConfigs)
            {
                var quest = new Quest
                {
                    QuestId = questConf.Id,
                    QuestIconName = questConf.QuestIconName,
                    QuestKeyName = questConf.GetNameKey(),
                    QuestDescriptionKey = questConf.GetDescriptionKey(),
                    FromStart = questConf.FromStart,
                    AutoReward = questConf.AutoReward
                };

                var i = 0;
                // Conditions get keys 0, 1, 2… in the order they appear in the condition configs.
                // Those keys index StartCounters, so reordering the configs changes which saved
                // baseline belongs to which condition.
                quest.QuestConditions = new Dictionary<int, QuestConditionObj>();
                foreach (var condition in _allConditionsConfigs)
                {
                    if (condition.QuestId != questConf.Id) continue;

                    var struc = new QuestConditionObj
                    {
                        Type = (ActionType) Enum.Parse(typeof(ActionType), condition.ActionType),
                        ActionString = condition.ActionString,
                        ConditionHelpInfo = condition.ConditionHelpInfo,
                        ConditionInfo = condition.ConditionInfo,
                        ItemIds = condition.ItemIds,
                        Counter = condition.Counter,
                        IconName = condition.IconId
                    };
                    quest.QuestConditions.Add(i, struc);
                    i++;
                }

                quest.Requires = new List<RequireCond>();
                foreach (var req in _allQuestRequiresConfigs)
                {
                    if (req.QuestId != questConf.Id)
                        continue;

                    var struc = new RequireCond
                    {
                        RequiresType = (ActionType)Enum.Parse(typeof(ActionType), req.QuestRequiresType),
                        CompareType = (ConfigUtils.CompareType)Enum.Parse(typeof(ConfigUtils.CompareType), req.CompareType),
                        Reqirement = req.Requirement
                    };

                    quest.Requires.Add(struc);
                }

                quest.QuestRewardExp = questConf.QuestRewardExp;
                quest.QuestRewardMoney = questConf.QuestRewardMoney;
                quest.QuestRewardItem = questConf.QuestRewardItem;

                quest.QuestDialogueStart =questConf.QuestDialogueStart;
                quest.QuestDialogueEnd = questConf.QuestDialogueEnd;

                _allQuests.Add(quest);

                var questiIdHash = quest.QuestId.ComputeHash();
                // Existing records are kept so saved progress survives a reload; only quests new
                // in config get a fresh record. Records whose quest has left the config stay in
                // state untouched.
                if (!State.AllQuests.Exists(x => x.QuestId == questiIdHash))
                {
                    AddQuest(quest);
                }
            }
        }

        /// <summary>
        /// Only taken quests are repaired, since only they have baselines.
        /// </summary>
        private void FixNegativeConditionCountersDelta()
        {
            for (int i = 0; i != _allQuests.Count; i++)
            {
                Quest questElement = _allQuests[i];
                var questiIdHash = questElement.QuestId.ComputeHash();
                bool contains = State.AllQuests.AnyF(x => x.QuestId == questiIdHash);
                if (!contains)
                {
                    continue;
                }
                if (!GetQuestState(QuestParameterType.IsTaken, questElement.QuestId))
                {
                    continue;
                }
                foreach (var conditon in questElement.QuestConditions)
                {
                    var counter = ComputeQuestStatisticConditionCounter(conditon.Value);
                    // First fills in any missing baseline, for example for a condition added to
                    // the config after the quest was taken, so the read below does not throw.
                    CheckCondition(questElement, conditon);
                    var startCounter = GetQuestStartCounters(questElement.QuestId, conditon.Key);
                    // If statistics dropped below the baseline, the baseline is lowered to the
                    // current value so progress reads 0 rather than negative: baseline 10 and
                    // current 4 sets the baseline to 4.
                    if (counter - startCounter < 0)
                    {
                        ModifyQuestStartCounters(questElement.QuestId, conditon.Key, counter);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same baseline rule as TakeQuest, but through the indexer, so it cannot throw on
        /// a duplicate; it does nothing when a baseline exists.
        /// </summary>
        private void CheckCondition(Quest quest, KeyValuePair<int, QuestConditionObj> cond)
        {
            var questiIdHash = quest.QuestId.ComputeHash();
            QuestContainerObj cont = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);
            Dictionary<int, int> dict = cont.StartCounters;
            if (!dict.ContainsKey(cond.Key))
            {
                if (quest.FromStart)
                {
                    var sum = 0;
                    foreach (var item in cond.Value.ItemIds)
                    {
                        sum += _statsModule.GetStatisticCount(cond.Value.Type, item);
                    }

                    dict[cond.Key] = sum;
                }
                else
                {
                    dict[cond.Key] = 0;
                }
            }
        }

        /// <summary>
        /// Sums the statistic of the condition's type over all its item ids; empty ItemIds gives 0.
        /// </summary>
        private int ComputeQuestStatisticConditionCounter(QuestConditionObj condition)
        {
            var sum = 0;
            foreach (var item in condition.ItemIds)
            {
                sum += _statsModule.GetStatisticCount(condition.Type, item);
            }
            return sum;
        }

        /// <summary>
        /// StartCounter has no stored flag behind it; both switches above throw for it.
        /// </summary>
        public enum QuestParameterType
        {
            IsCompleted,
            IsRewardTaken,
            IsTracked,
            IsTaken,
            IsSeen,
            StartCounter,
        }
        
        /// <summary>
        /// Built in memory from config by SetQuests; nothing here is saved.
        /// </summary>
        public class Quest
        {
            public string QuestId;

            public string QuestIconName;

            public string QuestKeyName;

            public string QuestDescriptionKey;

            public bool FromStart;
            public Dictionary <string, int> QuestRewardItem;
            public int QuestRewardExp;
            public int QuestRewardMoney;

            public List<RequireCond> Requires;
            /// <summary>
            /// Keys are the positional condition indexes assigned in SetQuests and used in
            /// StartCounters.
            /// </summary>
            public Dictionary<int, QuestConditionObj> QuestConditions;

            public bool AutoReward;

            public string[] QuestDialogueStart;
            public string[] QuestDialogueEnd;
        }

        /// <summary>
        /// Counter is the amount of progress needed beyond the quest's baseline.
        /// </summary>
        public class QuestConditionObj
        {
            public ActionType Type;
            public string ActionString;
            public string ConditionInfo;
            public string ConditionHelpInfo;
            public string[] ItemIds;
            public string IconName;
            public int Counter;
        }

        /// <summary>
        /// Reqirement is text read by CheckRequiresByType: a number for energy, level and
        /// buildings, a quest id for QuestComplete.
        /// </summary>
        public class RequireCond
        {
            public ActionType RequiresType;
            public ConfigUtils.CompareType CompareType;
            public string Reqirement;
        }

        /// <summary>
        /// Starts with no records; SetQuests adds one per configured quest once state is set.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new QuestContainer
            {
                AllQuests = new List<QuestContainerObj>()
            };
        }

        public void CollectReward(string questId)
        {
            var quest = _allQuestConfigs.FirstF(c => c.Id == questId);
            // Returns without changing anything when the quest is not completed, so no reward is
            // paid early.
            if (!GetQuestState(QuestParameterType.IsCompleted, questId))
            {
                Debug.LogWarning("Try to get reawt from not completed quest");
                return;
            }

            // Items the inventory cannot fully hold go to mail instead: reward 10 with 7 added
            // sends 3 to mail, expiring after 30 days in seconds (2,592,000).
            foreach (var reward in quest.QuestRewardItem)
            {
                var quantity = reward.Value;
                var addResult = SharedLogic.Get<PlayerInventoryModule>().Add(reward.Key, reward.Value);
                if (addResult < quantity)
                {
                    SharedLogic.Get<MailStorageModule>().AddItem(reward.Key, quantity - addResult, quest.Id, expiredTime: (long)TimeSpan.FromDays(30).TotalSeconds);
                }
            }

            SharedLogic.Get<ExperienceModule>().AddExp(quest.QuestRewardExp);
            SharedLogic.Get<MoneyModule>().AddMoney((uint) quest.QuestRewardMoney);

            // The flags are set after the payout, so the reward event follows the inventory,
            // experience and money changes.
            SetQuestState(QuestParameterType.IsRewardTaken, questId, true);
            SetQuestState(QuestParameterType.IsTracked, questId, false);
        }
    }
}
