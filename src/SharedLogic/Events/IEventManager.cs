using System;

namespace SharedLogic.Events
{
    /// <summary>
    /// Event bus keyed by the event's static type; handlers are subscribed per event type.
    /// </summary>
    public interface IEventManager
    {
        void PushEvent<T>(T eventData);
        void SubscribeTo<T>(Action<T> eventHadler);
        void UnSubscribeTo<T>(Action<T> eventHadler);
        int SubscribedCount<T>();
        bool IsSubscribed<T>(Action<T> eventHadler);
    }
}
