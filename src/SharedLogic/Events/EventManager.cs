/*
 * Delivers events by type to handlers stored as a method plus a weak reference to the target.
 * PushEvent calls each live handler through reflection and nulls the slots whose target was
 * collected; UnSubscribeTo likewise only nulls its slot. Null slots are removed after the
 * outermost push finishes, tracked by _pushDepth. A handler that pushes or unsubscribes during
 * delivery therefore never shifts indexes an outer loop is using.
 */
using System;
using System.Collections.Generic;

namespace SharedLogic.Events
{
    public class EventManager : IEventManager
    {
        /// <summary>
        /// One list per event type, created on first subscribe; slots can be null until the next
        /// outermost push compacts them.
        /// </summary>
        Dictionary<Type, List<ActionContainer>> _cache;
        int _pushDepth;

        public EventManager()
        {
            _cache = new Dictionary<Type, List<ActionContainer>>();
        }

        bool IsTargetAlive(ActionContainer container)
        {
            return container != null
                    && container.TargetReference.IsAlive
                    && container.TargetReference.Target != null;
        }

        bool IsTargetAlive(WeakReference reference)
        {
            return reference.IsAlive && reference.Target != null;
        }

        public void PushEvent<T>(T eventData)
        {
            // The key is the compile-time T, so pushing a derived object typed as its base reaches
            // only the base type's handlers.
            var eventType = typeof(T);
            if (_cache.ContainsKey(eventType))
            {
                var subsribedHandlers = _cache[eventType];

                // Count is read once, so handlers added during this push are not called until the
                // next one.
                var count = subsribedHandlers.Count;
                _pushDepth++;
                try
                {
                    for (int i = 0; i != count; i++)
                    {
                        var action = subsribedHandlers[i];

                        if (IsTargetAlive(action))
                        {
                            // Invoke wraps a handler's exception in TargetInvocationException. The
                            // exception leaves through the finally, and the null slots stay in the
                            // list until a later push.
                            action.Method.Invoke(action.TargetReference.Target, new object[] { eventData });
                        }
                        else
                        {
                            subsribedHandlers[i] = null;
                        }
                    }
                }
                finally
                {
                    _pushDepth--;
                }

                // A push made by a handler leaves the list to the outer push, whose indexes it keeps.
                if (_pushDepth == 0)
                    subsribedHandlers.RemoveAll((x) => { return x == null; });
            }
        }

        public void SubscribeTo<T>(Action<T> eventHadler)
        {
            // Static methods have no target to hold weakly, so they are refused. The target must
            // be kept alive elsewhere or its handler is dropped once collected, and a closure
            // object referenced only by the delegate can be collected at any time.
            if (eventHadler.Target == null)
            {
                throw new NotImplementedException("Delegate does not contain a reference to the Target.Events for static delegates that does not contains links for non-static objects not implemented.");
            }

            var eventType = typeof(T);

            AddTypeToCashIfNotExists<T>();

            // Duplicates, meaning the same target and method, throw instead of being added twice.
            if (IsSubscribed(eventHadler))
            {
                throw new Exception("Already subscribed to this event");
            }

            _cache[eventType].Add(new ActionContainer(eventHadler.Target, eventHadler.Method));
        }

        private void AddTypeToCashIfNotExists<T>()
        {
            var eventType = typeof(T);
            if (!_cache.ContainsKey(eventType))
            {
                _cache.Add(eventType, new List<ActionContainer>());
            }
        }

        public void UnSubscribeTo<T>(Action<T> eventHadler)
        {
            if (eventHadler.Target == null)
            {
                throw new NotImplementedException("Delegate does not contain a reference to the Target.Events for static delegates that does not contains links for non-static objects not implemented.");
            }
            var eventType = typeof(T);
            if (_cache.ContainsKey(eventType))
            {
                var subsribedHandlers = _cache[eventType];

                // Only the first matching slot is cleared; removal from the list waits for the
                // next outermost push.
                for (int i = 0; i != subsribedHandlers.Count; ++i)
                {
                    ActionContainer action = subsribedHandlers[i];
                    if (IsTargetAlive(action))
                    {
                        if (IsEqual(eventHadler, action))
                        {
                            subsribedHandlers[i] = null;
                            break;
                        }
                    }
                }
            }
        }

        static bool IsEqual<T>(Action<T> eventHadler, ActionContainer container)
        {
            // Targets are compared by reference and methods by MethodInfo equality.
            return container.TargetReference.Target == eventHadler.Target
                              && container.Method == eventHadler.Method;
        }

        /// <summary>
        /// Counts live targets only, skipping null slots and collected ones.
        /// </summary>
        public int SubscribedCount<T>()
        {
            var eventType = typeof(T);
            if (_cache.ContainsKey(eventType))
            {
                var subsribedHandlers = _cache[eventType];
                int count = 0;
                for (int i = 0; i != subsribedHandlers.Count; ++i)
                {
                    ActionContainer action = subsribedHandlers[i];

                    if (IsTargetAlive(action))
                    {
                        count++;
                    }
                }

                return count;
            }
            return 0;
        }

        public bool IsSubscribed<T>(Action<T> eventHadler)
        {
            var eventType = typeof(T);
            if (_cache.ContainsKey(eventType))
            {
                var subsribedHandlers = _cache[eventType];

                for (int i = 0; i != subsribedHandlers.Count; ++i)
                {
                    ActionContainer action = subsribedHandlers[i];

                    if (IsTargetAlive(action))
                    {
                        if (IsEqual<T>(eventHadler, action))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
