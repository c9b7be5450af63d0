/*
 * Runs a command for a fixed time. Execute starts the timer from zero, and Update adds frame time
 * while the component is enabled. Undo is called once the total reaches the duration set by Init.
 */
using UnityEngine;

namespace Core.Commands
{
    public abstract class TimerCommand : MonoCommand
    {
        protected float _executeTime = 0;
        protected float _timer = 0;

        protected bool _inExecution = false;

        protected void Init(float executeTime)
        {
            _executeTime = executeTime;
        }

        protected void TimerUpdate()
        {
            if (_inExecution)
            {
                _timer += Time.deltaTime;
                if (_timer >= _executeTime)
                {
                    // Base Undo clears the execution flag; an override that skips it makes this
                    // call repeat every frame.
                    Undo();
                }
            }
        }

        protected void SetExecutionState(bool inExecution)
        {
            _inExecution = inExecution;
        }

        private void Update()
        {
            TimerUpdate();
        }
        
        protected void ResetTimer()
        {
            _timer = 0;
        }

        public override void Execute()
        {
            SetExecutionState(true);
            ResetTimer();
        }

        public override void Undo()
        {
            SetExecutionState(false);
        }

        public void UpdateEnableState(bool isEnabled)
        {
            // Disabling the component stops Update, which pauses the timer without resetting it.
            enabled = isEnabled;
        }
    }
}
