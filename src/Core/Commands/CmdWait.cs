/*
 * Counts down a duration frame by frame on its own GameObject. Get creates the object and copies a
 * CmdWaitData into it. Execute starts a coroutine that, each frame, checks the fail condition,
 * calls OnExecute and adds Time.deltaTime, then marks the wait Complete and runs OnComplete. Pause
 * and Fail stop the coroutine, and Undo resets progress so the wait can run again.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Core.Commands
{
    /// <summary>
    /// Waiting for the given amount of seconds.
    /// </summary>
    public class CmdWait : MonoCommand
    {

        public enum CMDState
        {
            Inited,
            Running,
            Paused,
            Complete,
            Fail
        }

        public CMDState CurrentState { get; private set; }

        private CmdWaitData _data = null;

        private Action OnComplete = null;
        private Action OnExecute = null;
        private Action OnFail = null;
        private Func<bool> FailCondition = null;

        private float _executionTime = 0;
        private float _tempExec = 0;

        private bool _destroyAfterComplete;

        /// <summary>
        /// This can go slightly negative after completion, since the last frame's delta overshoots;
        /// for example, 1 s with a final sum of 1.01 gives -0.01.
        /// </summary>
        public float EstimateInSeconds => _executionTime - _tempExec;

        public float ExecutedTime => _tempExec;

        /// <summary>
        /// A wait with an execution time of 0 has nothing left to wait for and reports 1.
        /// </summary>
        public float Progress => _executionTime > 0 ? Mathf.Clamp01(_tempExec / _executionTime) : 1f;

        public void Construct(CmdWaitData data)
        {
            _data = data;
            OnComplete = _data.OnComplete;
            OnExecute = _data.OnExecute;
            OnFail = _data.OnFail;
            FailCondition = _data.FailCondition;
            _executionTime = _data.ExecutionTime;
            _destroyAfterComplete = _data.DestroyAfterComplete;
            _tempExec = 0;
            CurrentState = CMDState.Inited;
        }

        public override void Execute()
        {
            // Only an Inited wait starts, so Execute after Pause does nothing; to resume, call
            // Undo, then SetExecutedTime with the saved ExecutedTime, then Execute.
            if (CurrentState != CMDState.Inited ||
                CurrentState == CMDState.Paused)
            {
                return;
            }

            StartCoroutine(WaitCoroutine());
        }

        private void Fail()
        {
            StopAllCoroutines();
            CurrentState = CMDState.Fail;

            OnFail?.Invoke();

        }
        
        public void Pause()
        {
            StopAllCoroutines();
            CurrentState = CMDState.Paused;
        }

        public void SetExecutedTime(float time)
        {
            _tempExec = time;
        }
        
        IEnumerator WaitCoroutine()
        {
            CurrentState = CMDState.Running;

            // With an execution time of 0 the loop is skipped, and OnComplete runs inside Execute
            // itself, before StartCoroutine returns.
            while (_tempExec < _executionTime)
            {
                if (FailCondition != null)
                {
                    if (FailCondition())
                    {
                        Fail();
                        yield break;
                    }
                }

                if (OnExecute != null)
                    OnExecute();

                SetExecutedTime(_tempExec + Time.deltaTime);
                yield return null;
            }

            CurrentState = CMDState.Complete;
            if (OnComplete != null)
                OnComplete();

            // Only completion destroys the object; a failed or paused wait stays alive until
            // something else destroys it.
            if (_destroyAfterComplete)
            {
                Destroy(gameObject);
            }
        }

        public override void Undo()
        {
            StopAllCoroutines();
            CurrentState = CMDState.Inited;
            _tempExec = 0;
        }

        public static CmdWait Get(CmdWaitData data)
        {
            GameObject go = new GameObject("cmdWait_exectionTime:" + data.ExecutionTime);
            CmdWait wait = go.AddComponent<CmdWait>();
            wait.Construct(data);
            
            if (data.KeepAlive)
            {
                // The GameObject survives scene loads, so a wait started before a scene change
                // still finishes.
                DontDestroyOnLoad(go);
            }

            return wait;
        }
    }
}
