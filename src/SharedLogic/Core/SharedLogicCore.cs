using System;
using System.Collections.Generic;
using SharedLogic.Events;
using SharedLogic.Extensions;
using SharedLogic.Models;

namespace SharedLogic.Core
{
    /// <summary>
    /// Holds the modules of the game logic, their event bus and the last snapshot of their states.
    /// A snapshot maps each module's class name to its serialized state, so a module missing from
    /// an older save starts from its default state.
    /// </summary>
    public class SharedLogicCore
    {
        private readonly Dictionary<Type, IModule> _modules = new Dictionary<Type, IModule>();
        private readonly List<IModule> _order = new List<IModule>();

        public SharedLogicCore()
        {
            EventManager = new EventManager();
        }

        public IEventManager EventManager { get; private set; }

        public byte[] SerializedState { get; private set; }

        /// <summary>The upload envelope: SerializedState wrapped in a StructSaveData with its hash.</summary>
        public byte[] SerialisedUserData { get; private set; }

        public int SerializesHash { get; private set; }

        public T Get<T>() where T : class
        {
            return (T)_modules[typeof(T)];
        }

        public void AddModule(IModule module)
        {
            _modules.Add(module.GetType(), module);
            _order.Add(module);
        }

        /// <summary>
        /// Sets each module's state from the snapshot, or a default one, and runs its AfterSetState
        /// before the next module's state is set; so modules are added in the order they need.
        /// </summary>
        public void SetStates(Dictionary<string, byte[]> states)
        {
            foreach (var module in _order)
            {
                byte[] state;
                states.TryGetValue(module.GetType().Name, out state);
                module.SetState(state);
                module.AfterSetState();
            }
        }

        public void UpdateSerializedState()
        {
            var states = new Dictionary<string, byte[]>();
            foreach (var module in _order)
            {
                states.Add(module.GetType().Name, module.SerializeState());
            }
            SerializedState = Serializer.Serialize(states);
            SerializesHash = SerializedState.ComputeHash();
            SerialisedUserData = Serializer.Serialize(new StructSaveData { DataByteArray = SerializedState, DataHash = SerializesHash });
        }
    }

    public interface IModule
    {
        /// <summary>Null means no saved state: the module makes its default one.</summary>
        void SetState(byte[] state);

        void AfterSetState();

        byte[] SerializeState();
    }

    public abstract class ModuleBase<TState> : IModule
    {
        protected ModuleBase(SharedLogicCore sharedLogic)
        {
            SharedLogic = sharedLogic;
        }

        protected SharedLogicCore SharedLogic { get; private set; }

        protected TState State { get; set; }

        protected virtual void AfterSetState()
        {
        }

        protected abstract void MakeDefaultStateProtected();

        void IModule.SetState(byte[] state)
        {
            if (state == null)
                MakeDefaultStateProtected();
            else
                State = Serializer.Deserialize<TState>(state);
        }

        void IModule.AfterSetState()
        {
            AfterSetState();
        }

        byte[] IModule.SerializeState()
        {
            return Serializer.Serialize(State);
        }
    }

    /// <summary>Marks a module method that changes its state.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SharedLogicCommandAttribute : Attribute
    {
    }
}
