/*
 * Runs a completion callback after each pass of a wait defined by a subclass, as a coroutine
 * hosted on the given MonoBehaviour. Run restarts the timer from scratch. One-shot timers stop
 * themselves before calling back, so the callback may call Run again.
 */
using System.Collections;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    public abstract class Timer
    {
        private MonoBehaviour _coroutineRunner;
        private OnTimerCompleteCallback _completeCallback;

        private IEnumerator _loopCoroutine;

        protected Timer(MonoBehaviour beh, OnTimerCompleteCallback callback, bool isInfitite)
        {
            _coroutineRunner = beh;
            _completeCallback = callback;
            IsInfinite = isInfitite;
        }

        public bool IsRunning
        {
            get
            {
                return (_loopCoroutine != null);
            }
        }

        public bool IsInfinite
        {
            get;
            private set;
        }

        private IEnumerator Loop()
        {
            while (true)
            {
                yield return TimerBehaviour();

                if (!IsInfinite)
                {
                    // Clearing the coroutine before the callback makes IsRunning false inside the
                    // callback and lets it restart the timer.
                    Stop();
                }

                if (_completeCallback != null)
                {
                    _completeCallback(this);
                }
            }
        }

        public void Run()
        {
            // Stop followed by a fresh Loop means Run always restarts the full wait rather than
            // resuming it.
            Stop();

            if (_loopCoroutine == null)
            {
                _loopCoroutine = Loop();
            }

            _coroutineRunner.StartCoroutine(_loopCoroutine);
        }

        public void Stop()
        {
            if (_loopCoroutine != null)
            {
                _coroutineRunner.StopCoroutine(_loopCoroutine);
            }

            _loopCoroutine = null;
        }

        protected abstract IEnumerator TimerBehaviour();
    }
}
