/*
 * Drives the quest module of a new shared logic through its public calls and checks the results:
 * which quests are active, the counters stored when a quest is taken, completion by build
 * statistics, rewards, tracking, the events raised, and how saved counters are lowered on load.
 * xUnit builds a new instance of the class for each test, so every test starts from its own
 * new-game state. The helpers record builds through the statistic module and read quests back
 * through the active list, which is also where these tests expect quests to be taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Event;
using Xunit;
using P = ConcreteSharedLogic.Modules.QuestModule.QuestParameterType;

// Definitions load through the engine stand-in's Resources, and analytics log through it.
[Collection("Engine")]
public class QuestTests
{
    /// <summary>
    /// Built from a null save, so no quest, statistic or money carries over into a test.
    /// </summary>
    private readonly SharedLogicCore _logic = ConcreteSLCreater.CreateNewSharedLogic(null);

    private QuestModule Quests => _logic.Get<QuestModule>();

    /// <summary>
    /// Only ids are kept, in the order the module returns them, so a test can compare the whole
    /// list, as the first test does with quest_build before quest_energy.
    /// </summary>
    private List<string> Active() => Quests.GetActiveQuests().Select(x => x.QuestId).ToList();

    /// <summary>
    /// Single throws unless exactly one active quest has the id, so a quest not yet taken, or
    /// already rewarded and dropped from the list, fails the test here.
    /// </summary>
    private QuestModule.Quest Quest(string id) => Quests.GetActiveQuests().Single(x => x.QuestId == id);

    /// <summary>
    /// Each call adds count to the Build statistic for that item id, and quest progress is read
    /// from this statistic.
    /// </summary>
    private void Built(string buildItemId, int count) =>
        _logic.Get<StatisticModule>().StoreStatitic(ActionType.Build, buildItemId, count);

    /// <summary>
    /// Two foundation builds finish quest_build from a new game: StatisticCompletesQuest shows that
    /// one build leaves it open and the second completes it.
    /// </summary>
    private void CompleteBuildQuest()
    {
        Built("build_foundation_1", 2);
        Assert.True(Quests.CheckQuestCompleted(Quest("quest_build")));
    }

    [Fact]
    public void FreshLogicTakesQuestsWhoseRequirementsHoldAndRecordsStartCounters()
    {
        // Three builds come before the quests are read, so the start counters below show what each
        // quest stored at the moment it was taken.
        Built("build_foundation_1", 3);

        Assert.Equal(new[] { "quest_build", "quest_energy" }, Active());
        Assert.True(Quests.GetQuestState(P.IsTaken, "quest_build"));
        Assert.False(Quests.GetQuestState(P.IsTaken, "quest_level"));
        // Not FromStart: counts what was built before taking; FromStart: only what comes after.
        Assert.Equal(0, Quests.GetQuestStartCounters("quest_build", 0));
        // quest_energy stored 3, the Build count when it was taken, so only later builds count
        // toward it; quest_build stored 0 and counts all three.
        Assert.Equal(3, Quests.GetQuestStartCounters("quest_energy", 0));
    }

    [Fact]
    public void StatisticCompletesQuest()
    {
        Built("build_foundation_1", 1);
        // After one build the quest checks as not done and IsCompleted stays false; the second
        // build below flips both.
        Assert.False(Quests.CheckQuestCompleted(Quest("quest_build")));
        Assert.False(Quests.GetQuestState(P.IsCompleted, "quest_build"));

        Built("build_foundation_1", 1);
        Assert.True(Quests.CheckQuestCompleted(Quest("quest_build")));
        Assert.True(Quests.GetQuestState(P.IsCompleted, "quest_build"));
    }

    [Fact]
    public void CollectRewardAddsItemsExperienceAndMoneyAndMailsWhatDoesNotFit()
    {
        var inventory = _logic.Get<PlayerInventoryModule>();
        // Fills the inventory with wood until 3 units of room are left; Add returns how many it
        // took, and the assert checks that all of them went in.
        var room = StoragesModule.InventorySize * 20 - 3;
        Assert.Equal(room, inventory.Add("res_wood", room));

        // Reading the active list first takes the quests, so the CollectReward after it meets a
        // taken but unfinished quest and pays nothing, as the money check shows.
        Quests.GetActiveQuests();
        Quests.CollectReward("quest_build");
        Assert.Equal(0, _logic.Get<MoneyModule>().GetMoney());

        CompleteBuildQuest();
        Quests.CollectReward("quest_build");

        // The reward's wood fills the 3 free units, and the other 2 go to mail storage as one
        // entry tagged with the quest id.
        Assert.Equal(room + 3, inventory.Count("res_wood"));
        var mail = Assert.Single(_logic.Get<MailStorageModule>().GetItems());
        Assert.Equal(("res_wood", 2, "quest_build"), (mail.ItemId, mail.Count, mail.SourceId));
        // Level 2 and 50 money come from quest_build's reward, and once it is collected the quest
        // leaves the active list.
        Assert.Equal(2, _logic.Get<ExperienceModule>().GetLvl());
        Assert.Equal(50, _logic.Get<MoneyModule>().GetMoney());
        Assert.True(Quests.GetQuestState(P.IsRewardTaken, "quest_build"));
        Assert.DoesNotContain("quest_build", Active());
    }

    [Fact]
    public void AutoRewardQuestCollectsItselfOnceTheQuestItNeedsIsDone()
    {
        Assert.DoesNotContain("quest_upgrade", Active());
        CompleteBuildQuest();
        // Completion alone is not enough: quest_upgrade is offered only after quest_build's reward
        // is collected.
        Assert.DoesNotContain("quest_upgrade", Active());
        Quests.CollectReward("quest_build");
        Assert.Contains("quest_upgrade", Active());

        Built("build_foundation_2", 1);
        Assert.True(Quests.CheckQuestCompleted(Quest("quest_upgrade")));

        // No CollectReward call is made for quest_upgrade, yet its reward is taken: the axe
        // arrives and money goes from 50 to 60, the 50 being quest_build's reward.
        Assert.True(Quests.GetQuestState(P.IsRewardTaken, "quest_upgrade"));
        Assert.Equal(1, _logic.Get<PlayerInventoryModule>().Count("tool_axe"));
        Assert.Equal(60, _logic.Get<MoneyModule>().GetMoney());
    }

    [Fact]
    public void RequirementsOnEnergyBuildingsAndLevel()
    {
        var active = Active();
        Assert.Contains("quest_energy", active);
        Assert.DoesNotContain("quest_rest", active);
        Assert.DoesNotContain("quest_house", active);
        Assert.DoesNotContain("quest_level", active);

        // One build container and one level's worth of experience meet the requirements of
        // quest_house and quest_level, while quest_rest stays out in both states.
        _logic.Get<BuildModule>().SetContainers(new List<BuildContainer> { new BuildContainer { BuildID = 1 } });
        _logic.Get<ExperienceModule>().AddExp(ExperienceModule.ExpPerLevel);

        active = Active();
        Assert.Contains("quest_house", active);
        Assert.Contains("quest_level", active);
        Assert.DoesNotContain("quest_rest", active);
    }

    [Fact]
    public void TrackingIsExclusive()
    {
        Quests.GetActiveQuests();
        Quests.SetQuestState(P.IsTracked, "quest_build", true);
        Quests.SetQuestState(P.IsTracked, "quest_energy", true);

        // Only one quest stays tracked: setting quest_energy cleared the flag on quest_build.
        Assert.False(Quests.GetQuestState(P.IsTracked, "quest_build"));
        Assert.Equal("quest_energy", Quests.GetTrackedQuest().QuestId);

        // Completing a quest that waits for its reward untracks the others.
        CompleteBuildQuest();
        Assert.False(Quests.GetQuestState(P.IsTracked, "quest_energy"));
        Assert.Null(Quests.GetTrackedQuest());
    }

    [Fact]
    public void LoadLowersStartCountersAboveTheStatistic()
    {
        Built("build_foundation_1", 5);
        Quests.GetActiveQuests();
        // Saves both sessions so their per-module states can be read: this one with a Build count
        // of 5 and a quest_energy start counter of 5, the fresh one with an empty statistic.
        _logic.UpdateSerializedState();
        var fresh = ConcreteSLCreater.CreateNewSharedLogic(null);
        fresh.UpdateSerializedState();
        // A save whose statistic is behind its quests, as when an older statistic comes back.
        var states = Serializer.Deserialize<Dictionary<string, byte[]>>(_logic.SerializedState);
        states["StatisticModule"] = Serializer.Deserialize<Dictionary<string, byte[]>>(fresh.SerializedState)["StatisticModule"];

        // The load rule traced: quest_energy's saved start counter of 5 is above the loaded Build
        // count of 0, so it is lowered to 0. Had it stayed at 5, the single build below would
        // leave the quest short.
        var loaded = ConcreteSLCreater.CreateNewSharedLogic(Serializer.Serialize(states));
        var quests = loaded.Get<QuestModule>();

        Assert.Equal(0, quests.GetQuestStartCounters("quest_energy", 0));
        loaded.Get<StatisticModule>().StoreStatitic(ActionType.Build, "build_foundation_1", 1);
        Assert.True(quests.CheckQuestCompleted(quests.GetActiveQuests().Single(x => x.QuestId == "quest_energy")));
    }

    [Fact]
    public void ParameterQuestUpdatedEventReachesSubscriber()
    {
        var received = new List<ParameterQuestUpdatedEvent>();
        // The delegate is kept in a local so the instance that is subscribed is the same one
        // GC.KeepAlive holds at the end.
        Action<ParameterQuestUpdatedEvent> handler = e => received.Add(e);
        _logic.EventManager.SubscribeTo(handler);

        Quests.SetQuestState(P.IsSeen, "quest_build", true);

        var update = Assert.Single(received);
        Assert.Equal((P.IsSeen, "quest_build", true), (update.Type, update.QuestId, update.Value));
        Assert.True(Quests.GetQuestState(P.IsSeen, "quest_build"));
        // Keeps the handler reachable until after the asserts, so it cannot be collected while the
        // event is still expected.
        GC.KeepAlive(handler);
    }
}
