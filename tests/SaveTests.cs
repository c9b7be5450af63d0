/*
 * Checks that a played session survives a round trip through its serialized state and the
 * user-data envelope around it. It also checks that broken saves and saves from a newer version
 * are refused, that a changed masked money value is reported, and that each state type's
 * MessagePack formatter writes the same bytes back after reading them. PlayedLogic puts a known
 * value into each module and calls UpdateSerializedState, which every test here runs before
 * reading SerializedState, SerializesHash or SerialisedUserData. Some tests take a save apart as a
 * dictionary from module name to that module's bytes, then edit it and serialize it again to build
 * cases a normal session would not produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Extensions;
using SharedLogic.Models;
using Xunit;
using P = ConcreteSharedLogic.Modules.QuestModule.QuestParameterType;

// Definitions load through the engine stand-in's Resources; CryptoData.OnCheatDetect is shared.
[Collection("Engine")]
public class SaveTests
{
    /// <summary>
    /// Each value differs from a new game's, so a module that failed to save or load shows up in
    /// StateComesBackFromSerializedState. The weapon is equipped by the axe's inventory slot index,
    /// AddExp(150) gives level 2, and the two counter increments give 2, as the load test expects.
    /// </summary>
    private static SharedLogicCore PlayedLogic()
    {
        var logic = ConcreteSLCreater.CreateNewSharedLogic(null);
        logic.Get<PlayerInventoryModule>().Add("res_wood", 25);
        logic.Get<PlayerInventoryModule>().Add("tool_axe", 1);
        logic.Get<EquipmentModule>().EquipWeapon(StoragesModule.InventoryId, logic.Get<PlayerInventoryModule>().GetIndexOf("tool_axe"));
        logic.Get<MoneyModule>().AddMoney(70);
        logic.Get<ExperienceModule>().AddExp(150);
        logic.Get<QuestModule>().GetActiveQuests();
        logic.Get<QuestModule>().SetQuestState(P.IsTracked, "quest_energy", true);
        logic.Get<StatisticModule>().StoreStatitic(ActionType.Build, "build_foundation_1", 4);
        logic.Get<TutorialModule>().SetCurrentStep(TutorialStep.Build);
        logic.Get<TutorialModule>().IncreaseTutorialStepCounter(TutorialStep.Build);
        logic.Get<TutorialModule>().IncreaseTutorialStepCounter(TutorialStep.Build);
        logic.Get<BuildModule>().SetContainers(new List<BuildContainer> { new BuildContainer { BuildID = 1, Level = 2, LocalPositionX = 1.5f } });
        logic.UpdateSerializedState();
        return logic;
    }

    [Fact]
    public void StateComesBackFromSerializedState()
    {
        var saved = PlayedLogic();

        // Passing the bytes instead of null loads the session from them.
        var loaded = ConcreteSLCreater.CreateNewSharedLogic(saved.SerializedState);

        Assert.Equal(25, loaded.Get<PlayerInventoryModule>().Count("res_wood"));
        Assert.True(loaded.Get<EquipmentModule>().IsWeaponEquiped("tool_axe"));
        Assert.Equal(70, loaded.Get<MoneyModule>().GetMoney());
        Assert.Equal(2, loaded.Get<ExperienceModule>().GetLvl());
        Assert.True(loaded.Get<QuestModule>().GetQuestState(P.IsTaken, "quest_build"));
        Assert.Equal("quest_energy", loaded.Get<QuestModule>().GetTrackedQuest().QuestId);
        Assert.Equal(4, loaded.Get<StatisticModule>().GetStatisticCount(ActionType.Build, "build_foundation_1"));
        Assert.Equal(TutorialStep.Build, loaded.Get<TutorialModule>().GetCurrentStep());
        Assert.Equal(2, loaded.Get<TutorialModule>().GetTutorialStepCounter(TutorialStep.Build));
        var build = Assert.Single(loaded.Get<BuildModule>().GetContainers());
        Assert.Equal((1, 2, 1.5f), (build.BuildID, build.Level, build.LocalPositionX));
        // Saving the loaded session again must give the same bytes and the same hash, so loading
        // neither drops nor alters a field.
        loaded.UpdateSerializedState();
        Assert.Equal(saved.SerializedState, loaded.SerializedState);
        Assert.Equal(saved.SerializesHash, loaded.SerializesHash);
    }

    [Fact]
    public void UserDataWrapsTheStateWithItsHash()
    {
        var logic = PlayedLogic();

        // The user data is a StructSaveData holding the state bytes beside their ComputeHash
        // value.
        var envelope = Serializer.Deserialize<StructSaveData>(logic.SerialisedUserData);

        Assert.Equal(logic.SerializedState, envelope.DataByteArray);
        Assert.Equal(envelope.DataByteArray.ComputeHash(), envelope.DataHash);
        Assert.Equal(logic.SerializesHash, envelope.DataHash);
        // Fixed values (FNV-1a), the same on every machine: quest ids are stored hashed.
        Assert.Equal(unchecked((int)0x811C9DC5), new byte[0].ComputeHash());
        // The string overload is pinned as well as the byte-array one, so a change to either would
        // show up here before it breaks ids already stored in saves.
        Assert.Equal(unchecked((int)0xE40C292C), "a".ComputeHash());
    }

    [Fact]
    public void CheckIsCorrectRefusesGarbage()
    {
        Assert.True(ConcreteSLCreater.CheckIsCorrect(PlayedLogic().SerializedState));
        // Three bytes and 64 bytes of a repeating pattern are both refused; (byte)(i * 37) wraps,
        // so i = 7 gives 259, stored as 3.
        Assert.False(ConcreteSLCreater.CheckIsCorrect(new byte[] { 1, 2, 3 }));
        Assert.False(ConcreteSLCreater.CheckIsCorrect(Enumerable.Range(0, 64).Select(i => (byte)(i * 37)).ToArray()));
    }

    [Fact]
    public void SaveFromNewerClientThrowsDeprecatedClientExcepton()
    {
        var states = Serializer.Deserialize<Dictionary<string, byte[]>>(PlayedLogic().SerializedState);
        // The migration module's entry is replaced with a version one above CurrentVersion, and
        // loading that save must throw DeprecatedClientExcepton.
        states["SavesMigrationModule"] = Serializer.Serialize(new SavesMigrationModuleState { Version = SavesMigrationModule.CurrentVersion + 1 });

        Assert.Throws<DeprecatedClientExcepton>(() => ConcreteSLCreater.CreateNewSharedLogic(Serializer.Serialize(states)));
    }

    [Fact]
    public void TamperedMoneyRaisesCheatDetect()
    {
        var logic = PlayedLogic();
        var money = logic.Get<MoneyModule>();
        var detected = 0;
        // OnCheatDetect is static, so the finally block clears it again and later tests in the
        // collection do not count into this test's local.
        CryptoData.OnCheatDetect = () => detected++;
        try
        {
            Assert.Equal(70, money.GetMoney());
            Assert.Equal(0, detected);

            // Change the masked value in memory, as a memory editor would.
            var state = (MoneyModuleState)typeof(MoneyModule).GetProperty("State", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(money);
            // The value is kept in one object so that SetValue changes that instance and the cast
            // back writes it into the state; if SafeLong is a struct, changing a temporary copy
            // would leave the state untouched.
            object amount = state.AmountOfMoney;
            var hidden = typeof(SafeLong).GetField("_hidden", BindingFlags.NonPublic | BindingFlags.Instance);
            // XOR with 0x400 flips a single bit of the masked field and leaves the SafeLong's
            // other fields as they were.
            hidden.SetValue(amount, (long)hidden.GetValue(amount) ^ 0x400);
            state.AmountOfMoney = (SafeLong)amount;

            // Reading the money after the change must raise OnCheatDetect exactly once.
            money.GetMoney();
            Assert.Equal(1, detected);
        }
        finally
        {
            CryptoData.OnCheatDetect = null;
        }
    }

    /// <summary>
    /// Comparing against a new T() proves the chosen values reach the output, since a formatter
    /// that dropped fields would write the default bytes. Serializing again after reading proves
    /// nothing is lost or changed on the way back. T needs a parameterless constructor for the
    /// default instance.
    /// </summary>
    private static void RoundTrip<T>(T value) where T : new()
    {
        var bytes = Serializer.Serialize(value);
        Assert.NotEqual(Serializer.Serialize(new T()), bytes);
        Assert.Equal(bytes, Serializer.Serialize(Serializer.Deserialize<T>(bytes)));
    }

    [Fact]
    public void EachGeneratedFormatterRoundTrips()
    {
        // EmptyState has no field to compare, so only reading it back is checked.
        Assert.NotNull(Serializer.Deserialize<EmptyState>(Serializer.Serialize(new EmptyState())));
        RoundTrip(new MoneyModuleState { AmountOfMoney = 1234567890123L });
        RoundTrip(new ProVersionState { StartGiftSended = true });
        RoundTrip(new SavesMigrationModuleState { Version = 3 });
        RoundTrip(new ShopElement { StartRefresh = 1L << 40, PurchaseTimes = 2, Id = -7 });
        RoundTrip(new AllShopElements { AllElements = new List<ShopElement> { new ShopElement { Id = 9 } } });
        RoundTrip(new SkillpointsState { Value = 42 });
        RoundTrip(new StatisticElement { StaticticItem = new Dictionary<int, int> { { -5, 6 } } });
        RoundTrip(new Statistic
        {
            StatisticDictionary = new Dictionary<ActionType, StatisticElement> { { ActionType.Build, new StatisticElement { StaticticItem = new Dictionary<int, int> { { 1, 2 } } } } },
            TemporaryStats = new Dictionary<TemporaryStats, int> { { (TemporaryStats)3, 4 } }
        });
        RoundTrip(new StoragesModuleState { Storages = new Dictionary<int, GameItemStorage> { { 0, new GameItemStorage { Slots = new List<GameItemsStack> { new GameItemsStack { ItemId = "res_wood", Count = 3 } } } } } });
        RoundTrip(new TradeIslandModuleState { LastTradeIdHashName = -1, LastTradeId = 2, Rewards = new Dictionary<int, int> { { 3, 4 } } });
        RoundTrip(new TutorialState { CurrentStep = TutorialStep.CraftBox, ExtentedStepData = new Dictionary<TutorialStep, short> { { TutorialStep.Build, 4 } } });
        RoundTrip(new BuildContainer { LocalPositionX = 1, LocalPositionY = 2, LocalPositionZ = 3, Stability = 0.5f, BuildPath = 200, BuildID = 7, BuildParentID = 6, LocalRotationX = 4, LocalRotationY = 5, LocalRotationZ = 6, Level = 2 });
        // 7 converts to SafeLong on the way in and back to long on the way out, so the stored
        // value is checked as a number and not only as bytes.
        Assert.Equal(7L, (long)Serializer.Deserialize<MoneyModuleState>(Serializer.Serialize(new MoneyModuleState { AmountOfMoney = 7 })).AmountOfMoney);
    }

    [Fact]
    public void OlderBuildContainerWithoutLevelLoadsWithLevelZero()
    {
        // Writes by hand the ten-element array of an older BuildContainer, without the Level field
        // that the round trip above sets as the eleventh. Each write call grows bytes through ref
        // and returns how many bytes it wrote, and offset sums these counts. Only that prefix is
        // passed on, because the buffer may be longer than what was written.
        var bytes = new byte[0];
        var offset = MessagePackBinary.WriteArrayHeader(ref bytes, 0, 10);
        foreach (var position in new[] { 1f, 2f, 3f, 0.5f })
            offset += MessagePackBinary.WriteSingle(ref bytes, offset, position);
        // The fifth element is BuildPath, then come BuildID and BuildParentID, then three
        // rotations; the fourth float, 0.5, sits where Stability goes.
        offset += MessagePackBinary.WriteByte(ref bytes, offset, 4);
        offset += MessagePackBinary.WriteInt32(ref bytes, offset, 5);
        offset += MessagePackBinary.WriteInt32(ref bytes, offset, 6);
        foreach (var rotation in new[] { 7f, 8f, 9f })
            offset += MessagePackBinary.WriteSingle(ref bytes, offset, rotation);

        var build = Serializer.Deserialize<BuildContainer>(bytes.Take(offset).ToArray());

        // The missing eleventh element leaves Level at 0, while every written field lands in its
        // place.
        Assert.Equal((3f, 4, 5, 6, 9f, 0), (build.LocalPositionZ, build.BuildPath, build.BuildID, build.BuildParentID, build.LocalRotationZ, build.Level));
    }

    [Fact]
    public void DeltaReadsPastLeftoverBytes()
    {
        // A delta file written before the file was truncated on rewrite may still hold an older, longer delta's tail.
        var delta = new SaveDeltaStruct { OwnHash = 1, HashAppliedTo = 2, Data = new byte[] { 3 } };
        // A short delta followed by the bytes of a longer one; the reader must stop after the
        // first object and ignore the rest.
        var bytes = Serializer.Serialize(delta).Concat(Serializer.Serialize(new SaveDeltaStruct { Data = new byte[40] })).ToArray();

        var read = Serializer.Deserialize<SaveDeltaStruct>(bytes);

        Assert.Equal((1, 2), (read.OwnHash, read.HashAppliedTo));
        Assert.Equal(new byte[] { 3 }, read.Data);
    }
}
