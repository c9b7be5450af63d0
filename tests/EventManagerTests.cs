/*
 * Exercises the event manager's subscribe, push and unsubscribe rules through a listener that
 * records each int it receives and can push a second event from inside its own handler. The tests
 * cover delivery by exact type, removal and resubscription, a nested push from a handler, dropping
 * handlers whose target was collected, and refused subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SharedLogic.Events;
using Xunit;

public class EventManagerTests
{
    class Listener
    {
        public readonly List<int> Received = new List<int>();
        /// <summary>
        /// When set, receiving 1 pushes 2 on this manager from inside the handler.
        /// </summary>
        public EventManager PushesTwoOnOne;

        public void OnNumber(int value)
        {
            Received.Add(value);
            if (value == 1)
                PushesTwoOnOne?.PushEvent(2);
        }
    }

    static void StaticHandler(int value)
    {
    }

    [Fact]
    public void PushReachesLiveHandlerOfItsType()
    {
        IEventManager events = new EventManager();
        var listener = new Listener();
        events.SubscribeTo<int>(listener.OnNumber);

        events.PushEvent(7);
        // Delivery follows the pushed type parameter, so neither a string nor an int pushed as
        // object reaches the int handler.
        events.PushEvent("other type");
        events.PushEvent<object>(8);

        Assert.Equal(new[] { 7 }, listener.Received);
        Assert.True(events.IsSubscribed<int>(listener.OnNumber));
        Assert.Equal(1, events.SubscribedCount<int>());
        Assert.Equal(0, events.SubscribedCount<string>());
    }

    [Fact]
    public void UnsubscribedHandlerIsNotCalled()
    {
        var events = new EventManager();
        var first = new Listener();
        var second = new Listener();
        events.SubscribeTo<int>(first.OnNumber);
        events.SubscribeTo<int>(second.OnNumber);

        events.UnSubscribeTo<int>(first.OnNumber);
        events.PushEvent(1);

        Assert.Empty(first.Received);
        Assert.Equal(new[] { 1 }, second.Received);
        Assert.False(events.IsSubscribed<int>(first.OnNumber));
        Assert.Equal(1, events.SubscribedCount<int>());

        // Once unsubscribed it may subscribe again.
        events.SubscribeTo<int>(first.OnNumber);
        events.PushEvent(2);
        Assert.Equal(new[] { 2 }, first.Received);
    }

    [Fact]
    public void AHandlerPushingTheSameEventAgainLetsTheRestOfTheFirstPushRun()
    {
        var events = new EventManager();
        var gone = new Listener();
        var pusher = new Listener { PushesTwoOnOne = events };
        var last = new Listener();
        events.SubscribeTo<int>(gone.OnNumber);
        events.SubscribeTo<int>(pusher.OnNumber);
        events.SubscribeTo<int>(last.OnNumber);
        events.UnSubscribeTo<int>(gone.OnNumber);

        // The pusher gets 1 and pushes 2 inside its handler; the nested push reaches the pusher
        // and the last listener, then the outer push goes on to the last with 1, giving [1, 2] and
        // [2, 1].
        events.PushEvent(1);

        Assert.Equal(new[] { 1, 2 }, pusher.Received);
        Assert.Equal(new[] { 2, 1 }, last.Received);
        Assert.Equal(2, events.SubscribedCount<int>());
    }

    /// <summary>
    /// Without inlining, the listener is referenced only from this method's frame, so it is
    /// unreachable once the call returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static void SubscribeShortLived(EventManager events)
    {
        events.SubscribeTo<int>(new Listener().OnNumber);
    }

    [Fact]
    public void CollectedTargetIsDropped()
    {
        var events = new EventManager();
        var kept = new Listener();
        events.SubscribeTo<int>(kept.OnNumber);
        SubscribeShortLived(events);

        // Collect, run finalizers, collect again, so the short-lived listener is gone before
        // counting.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();

        // The collected listener's subscription no longer counts and is not called.
        Assert.Equal(1, events.SubscribedCount<int>());
        events.PushEvent(3);
        Assert.Equal(new[] { 3 }, kept.Received);
    }

    [Fact]
    public void StaticAndDoubleSubscriptionsAreRefused()
    {
        var events = new EventManager();
        // A static method has no target object, and both subscribing and unsubscribing it throw.
        Assert.Throws<NotImplementedException>(() => events.SubscribeTo<int>(StaticHandler));
        Assert.Throws<NotImplementedException>(() => events.UnSubscribeTo<int>(StaticHandler));

        var listener = new Listener();
        events.SubscribeTo<int>(listener.OnNumber);
        var error = Assert.Throws<Exception>(() => events.SubscribeTo<int>(listener.OnNumber));
        Assert.Equal("Already subscribed to this event", error.Message);
        Assert.Equal(1, events.SubscribedCount<int>());
    }
}
