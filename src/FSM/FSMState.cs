namespace FSM
{
    /// <summary>
    /// One state of an entity's state machine. The entity builds its states, hands itself in
    /// through Init, then runs Enter once, Execute every frame while the state is current, and
    /// Exit when it switches away.
    /// </summary>
    public abstract class FSMState<TEntity, TState>
    {
        protected TEntity _entity;

        public abstract TState StateID { get; }

        public void Init(TEntity entity)
        {
            _entity = entity;
        }

        public abstract void Enter();

        public abstract void Execute();

        public abstract void Exit();
    }
}
