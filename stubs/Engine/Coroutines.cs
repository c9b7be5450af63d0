// Stands in for the Unity engine's coroutines, yield instructions and simulated clock (Time).
// EngineHost.Frame advances the clock and resumes the coroutines after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static float s_time;
        internal static float s_deltaTime;
        internal static float s_unscaledTime;
        internal static float s_timeScale = 1f;
        internal static int s_frameCount;

        public static float time => s_time;
        public static float deltaTime => s_deltaTime;
        public static float realtimeSinceStartup => s_unscaledTime;
        public static int frameCount => s_frameCount;

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = Math.Max(0f, value); }
        }

        internal static void Advance(float dt)
        {
            s_frameCount++;
            // realtimeSinceStartup grows by each frame's simulated dt, not by wall-clock time as
            // in Unity. For example, with timeScale 0 and dt 1/30, time stays put while this value
            // still grows by 1/30 per frame, so WaitForSecondsRealtime counts simulated frames.
            s_unscaledTime += dt;
            s_deltaTime = dt * s_timeScale;
            s_time += s_deltaTime;
        }

        internal static void Reset()
        {
            s_time = s_deltaTime = s_unscaledTime = 0f;
            s_timeScale = 1f;
            s_frameCount = 0;
        }
    }

    public partial class YieldInstruction
    {
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _end = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_end < 0f)
                {
                    _end = Time.realtimeSinceStartup + waitTime;
                }
                bool waiting = Time.realtimeSinceStartup < _end;
                if (!waiting)
                {
                    _end = -1f;
                }
                return waiting;
            }
        }
    }

    public abstract partial class AsyncOperation : YieldInstruction
    {
        public bool isDone => IsDone();

        internal abstract bool IsDone();
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs to its end before its caller resumes).
    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal bool _finished;
        internal int _lastStep = -1;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
            _stack.Push(routine);
        }

        internal bool Ready()
        {
            switch (_wait)
            {
                case WaitForSeconds _:
                    return Time.time >= _waitUntil;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine other:
                    return other._finished;
                default:
                    return true;
            }
        }

        internal void Step()
        {
            _lastStep = Time.frameCount;
            while (!_finished)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _finished = true;
                    return;
                }
                if (_finished)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        _finished = true;
                        return;
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = current;
                if (current is WaitForSeconds seconds)
                {
                    _waitUntil = Time.time + seconds._seconds;
                }
                return;
            }
        }
    }
}
