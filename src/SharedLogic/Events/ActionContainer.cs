/*
 * Holds one event handler as its method plus a weak reference to its target, so a subscription
 * alone does not keep that target alive.
 */
using System;
using System.Reflection;

namespace SharedLogic.Events
{
    public class ActionContainer
    {
        public ActionContainer(object target, MethodInfo methodInfo)
        {
            TargetReference = new WeakReference(target);
            Method = methodInfo;
        }

        public WeakReference TargetReference { get; private set; }
        public MethodInfo Method { get; private set; }
    }
}
