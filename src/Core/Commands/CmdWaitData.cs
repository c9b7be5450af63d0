/*
 * Holds immutable settings for a CmdWait, where only the duration and completion callback are
 * required. By default the wait has no per-frame, failure or fail-condition callbacks, is
 * destroyed after completing and does not survive scene loads.
 */
using System;

namespace Core.Commands
{
    public class CmdWaitData
    {
        public readonly float ExecutionTime;
        public readonly Action OnComplete;
        public readonly Action OnExecute;
        public readonly Action OnFail;
        public readonly Func<bool> FailCondition;
        public readonly bool KeepAlive;
        public readonly bool DestroyAfterComplete;

        public CmdWaitData(float executionTime, Action onComplete, Action onExecute = null, Action onFail = null, Func<bool> failCondition = null, bool keepAlive = false, bool destroyAfterComplete = true)
        {
            ExecutionTime = executionTime;
            OnComplete = onComplete;
            OnExecute = onExecute;
            OnFail = onFail;
            FailCondition = failCondition;
            KeepAlive = keepAlive;
            DestroyAfterComplete = destroyAfterComplete;
        }
    }
}
