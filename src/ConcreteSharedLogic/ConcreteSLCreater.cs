using System;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;

namespace ConcreteSharedLogic.src
{
    /// <summary>Builds the game logic from a save's SerializedState, or a new game from null.</summary>
    public static class ConcreteSLCreater
    {
        /// <summary>Throws DeprecatedClientExcepton for a save from a newer client.</summary>
        public static SharedLogicCore CreateNewSharedLogic(byte[] serializedState)
        {
            var sharedLogic = new SharedLogicCore();
            // In the order their states are set: the migration check first, the statistics
            // before the quests that count on them.
            sharedLogic.AddModule(new SavesMigrationModule(sharedLogic));
            sharedLogic.AddModule(new StoragesModule(sharedLogic));
            sharedLogic.AddModule(new PlayerInventoryModule(sharedLogic));
            sharedLogic.AddModule(new EquipmentModule(sharedLogic));
            sharedLogic.AddModule(new MoneyModule(sharedLogic));
            sharedLogic.AddModule(new ExperienceModule(sharedLogic));
            sharedLogic.AddModule(new EnergyModule(sharedLogic));
            sharedLogic.AddModule(new MailStorageModule(sharedLogic));
            sharedLogic.AddModule(new TutorialModule(sharedLogic));
            sharedLogic.AddModule(new StatisticModule(sharedLogic));
            sharedLogic.AddModule(new BuildModule(sharedLogic));
            sharedLogic.AddModule(new RaftTravelModule(sharedLogic));
            sharedLogic.AddModule(new RandomIslandsGeneratorModule(sharedLogic));
            sharedLogic.AddModule(new QuestModule(sharedLogic));
            sharedLogic.SetStates(serializedState == null
                ? new Dictionary<string, byte[]>()
                : Serializer.Deserialize<Dictionary<string, byte[]>>(serializedState));
            return sharedLogic;
        }

        /// <summary>Whether the state loads; a patched state that does not is ignored.</summary>
        public static bool CheckIsCorrect(byte[] serializedState)
        {
            try
            {
                CreateNewSharedLogic(serializedState);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
