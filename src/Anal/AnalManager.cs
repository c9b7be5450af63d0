/*
 * Sends the game's quest and building events to DevToDev. The four public methods differ only in
 * the event name and all pass through Send, which attaches the id, level and scene as parameters.
 * SceneNames supplies the active scene's name for the scene argument.
 */
using DevToDev.Analytics;
using UnityEngine.SceneManagement;

namespace Anal
{
    /// <summary>The game's analytics events, sent to DevToDev with the item or quest id, the player's level and the scene.</summary>
    public static class AnalManager
    {
        public static void OnQuestDone(string questId, int playerLevel, string scene)
        {
            Send("quest_done", questId, playerLevel, scene);
        }

        public static void OnQuestTaken(string questId, int playerLevel, string scene)
        {
            Send("quest_taken", questId, playerLevel, scene);
        }

        public static void OnRemove(string buildItemId, int playerLevel, string scene)
        {
            Send("build_remove", buildItemId, playerLevel, scene);
        }

        public static void OnUpgrade(string buildItemId, int playerLevel, string scene)
        {
            Send("build_upgrade", buildItemId, playerLevel, scene);
        }

        private static void Send(string eventName, string id, int playerLevel, string scene)
        {
            // The parameter keys are always "id", "level" and "scene", whatever the event.
            DTDAnalytics.CustomEvent(eventName, new DTDCustomEventParameters().Add("id", id).Add("level", playerLevel).Add("scene", scene));
        }
    }

    public static class SceneNames
    {
        public static string CurrentScene
        {
            // The name is read on each call, so it follows scene changes.
            get { return SceneManager.GetActiveScene().name; }
        }
    }
}
