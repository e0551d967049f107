/*
 * Keeps event subscriptions as weak references to subscriber objects, each paired with the
 * handler's MethodInfo and keyed by event name, so a subscription does not keep its subscriber
 * alive. WeakSubscribe stores the delegate's target and method. InvokeHandlers calls the method on
 * each subscriber that is still alive through reflection and prunes dead entries as it goes.
 * Unsubscribe removes one subscriber and also any dead entries. Event names default to the calling
 * member's name, so subscribe, raise and unsubscribe must use the same name for the same event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DRAVEVIO.DRASALIN.Common.Utilities
{
    public class WeakEventManager
    {
        //<Event name, List<Subscriber Weak Reference, Subscriber's method info>>
        private readonly Dictionary<string, List<Tuple<WeakReference, MethodInfo>>> subscriptions;

        public WeakEventManager()
        {
            subscriptions = new Dictionary<string, List<Tuple<WeakReference, MethodInfo>>>();
        }

        //Subscriber subscribes with Target (this) and target event handler
        private void SubscribeInternal(object subscriber, MethodInfo callbackInfo, string eventName)
        {
            // The first subscription to a name creates its list. If the same handler is added
            // twice, it is stored twice and invoked twice.
            if (!subscriptions.ContainsKey(eventName))
            {
                subscriptions.Add(eventName, new List<Tuple<WeakReference, MethodInfo>>());
            }

            subscriptions[eventName].Add(new Tuple<WeakReference, MethodInfo>(new WeakReference(subscriber), callbackInfo));
        }

        /// <summary>
        /// When called from an event's add accessor, CallerMemberName supplies the event's name.
        /// </summary>
        public void WeakSubscribe<TArg>(EventHandler<TArg> callback, [CallerMemberName] string eventName = null)
        {
            // For a static handler, Target is null. A WeakReference to null reports IsAlive false,
            // so that entry is removed on the next raise and never invoked.
            var subscriber = callback.Target;

            var methodInfo = callback.GetMethodInfo();

            SubscribeInternal(subscriber, methodInfo, eventName);
        }

        public void WeakSubscribe(EventHandler callback, [CallerMemberName] string eventName = null)
        {
            var subscriber = callback.Target;

            var methodInfo = callback.GetMethodInfo();

            SubscribeInternal(subscriber, methodInfo, eventName);

        }

        /// <summary>
        /// <para>Unsubscribe an object from the given event and drop subscriptions whose subscriber is no longer alive</para>
        /// </summary>
        /// <param name="subscriber"></param>
        public void Unsubscribe(object subscriber, [CallerMemberName] string eventName = null)
        {
            // An unknown event name returns without creating an empty list.
            if (!subscriptions.ContainsKey(eventName))
            {
                return;
            }

            // Matches by reference, so every entry for that subscriber under this event is
            // removed, even when the entries use different handler methods.
            subscriptions[eventName].RemoveAll(e => !e.Item1.IsAlive || e.Item1.Target == subscriber);
        }

        //Event was raised so we need to invoke subscribers
        private void InvokeHandlersInternal<TArg>(string eventName, object sender, TArg args)
        {
            if (!subscriptions.ContainsKey(eventName))
            {
                return;
            }

            // Loops over a ToList snapshot because dead entries are removed from the live list
            // inside the loop.
            foreach (Tuple<WeakReference, MethodInfo> subscription in subscriptions[eventName].ToList())
            {
                WeakReference subscriberReference = subscription.Item1;
                MethodInfo methodInvokation = subscription.Item2;

                if (subscriberReference.IsAlive)
                {
                    // The stored method is called on the target with (sender, args). Exceptions
                    // thrown by the handler arrive wrapped in a TargetInvocationException.
                    methodInvokation.Invoke(subscriberReference.Target, new object[] { sender, args });
                }
                else
                {
                    subscriptions[eventName].Remove(subscription);
                }
            }
        }

        public void InvokeHandlers<TArg>(string eventName, object sender, TArg args)
        {
            InvokeHandlersInternal(eventName, sender, args);
        }

        public void InvokeHandlers(string eventName, object sender)
        {
            // Passes EventArgs.Empty so plain EventHandler subscribers receive non-null args.
            InvokeHandlersInternal(eventName, sender, EventArgs.Empty);
        }
    }

}
