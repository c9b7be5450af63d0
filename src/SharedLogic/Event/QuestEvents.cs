/*
 * Defines read-only payloads for quest events, each set once by its constructor and read through
 * private-set properties, plus a static Debug that passes log and warning messages to Unity's
 * logger. The two quest-object events carry the quest itself; the parameter event carries only an
 * id, a parameter type and a flag.
 */
using ConcreteSharedLogic.Modules;

namespace SharedLogic.Event
{
    public struct QuestRewardTakenEvent
    {
        public QuestRewardTakenEvent(QuestModule.Quest quest)
        {
            Quest = quest;
        }

        /// <summary>
        /// A default-constructed event skips the constructor, leaving Quest at its type's default.
        /// </summary>
        public QuestModule.Quest Quest { get; private set; }
    }

    public struct QuestTakedEvent
    {
        public QuestTakedEvent(QuestModule.Quest quest)
        {
            Quest = quest;
        }

        public QuestModule.Quest Quest { get; private set; }
    }

    public struct ParameterQuestUpdatedEvent
    {
        /// <summary>
        /// Refers to the quest by its id string rather than by the quest object.
        /// </summary>
        public ParameterQuestUpdatedEvent(QuestModule.QuestParameterType type, string questId, bool value)
        {
            Type = type;
            QuestId = questId;
            Value = value;
        }

        public QuestModule.QuestParameterType Type { get; private set; }

        public string QuestId { get; private set; }

        public bool Value { get; private set; }
    }

    /// <summary>
    /// The Debug that QuestModule logs through without importing UnityEngine. It lives here because
    /// only QuestModule imports this namespace, so it clashes with UnityEngine.Debug nowhere.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }
}
