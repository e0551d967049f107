/*
 * Lets code raise named events without the subscriber list keeping subscribers alive. Each event
 * name maps to a list of pairs: a weak reference to a handler's target object and the handler's
 * reflected method. Subscribing records a pair. Raising an event copies the list, invokes each
 * handler whose target is still alive, and drops the dead ones. Every public method defaults the
 * event name to the calling member's name, so calls made from inside a member named after the
 * event need no explicit name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DRAVEVIO.DRASALIN.Common.Utilities
{
    public class ConnectWeakEventManager
    {
        /// <summary>
        /// Keyed by event name. Lists are created lazily on first subscription and are never
        /// removed, only emptied.
        /// </summary>
        private readonly Dictionary<string, List<Tuple<WeakReference, MethodInfo>>> subscriptions;

        public ConnectWeakEventManager()
        {
            this.subscriptions = new Dictionary<string, List<Tuple<WeakReference, MethodInfo>>>();
        }


        /// <summary>
        /// Duplicate subscriptions are not detected, so subscribing the same handler twice makes it
        /// run twice per raise.
        /// </summary>
        private void SubscribeInternal(object subscriber, MethodInfo callbackInfo, string eventName)
        {
            if (!this.subscriptions.ContainsKey(eventName))
            {
                this.subscriptions.Add(eventName, new List<Tuple<WeakReference, MethodInfo>>());
            }

            this.subscriptions[eventName].Add(new Tuple<WeakReference, MethodInfo>(new WeakReference(subscriber), callbackInfo));
        }

        public void WeakSubscribe<TArg>(EventHandler<TArg> callback, [CallerMemberName]string eventName = null)
        {
            // The delegate's target is the only reference kept, and it is held weakly; the
            // MethodInfo is held strongly.
            var subscriber = callback.Target;
            var callbackInfo = callback.GetMethodInfo();

            this.SubscribeInternal(subscriber, callbackInfo, eventName);
        }

        public void WeakSubscribe(EventHandler callback, [CallerMemberName]string eventName = null)
        {
            var subscriber = callback.Target;
            var callbackInfo = callback.GetMethodInfo();

            this.SubscribeInternal(subscriber, callbackInfo, eventName);
        }

        public void Unsubscribe(object subscriber, [CallerMemberName]string eventName = null)
        {
            if (!this.subscriptions.ContainsKey(eventName))
            {
                return;
            }

            // Removes every pair whose target is this subscriber, whichever method it registered,
            // and also prunes pairs whose target has been collected.
            this.subscriptions[eventName].RemoveAll(v => !v.Item1.IsAlive || v.Item1.Target == subscriber);
        }

        private void InvokeHandlersInternal<TArg>(string eventName, object sender, TArg args)
        {
            if (!this.subscriptions.ContainsKey(eventName))
            {
                return;
            }

            // Iterates over a copy so entries can be removed inside the loop, and so handlers that
            // subscribe or unsubscribe while running do not change the current pass.
            foreach (var subscription in this.subscriptions[eventName].ToList())
            {
                var subscriber = subscription.Item1;
                var callback = subscription.Item2;

                if (subscriber.IsAlive)
                {
                    // The handler is invoked by reflection with (sender, args), matching the
                    // EventHandler signature it was registered with.
                    callback.Invoke(subscriber.Target, new object[] { sender, args });
                }
                else
                {
                    // Garbage collect cleared references
                    this.subscriptions[eventName].Remove(subscription);
                }
            }
        }

        public void InvokeHandlers<TArg>(string eventName, object sender, TArg args)
        {
            this.InvokeHandlersInternal(eventName, sender, args);
        }

        public void InvokeHandlers(string eventName, object sender)
        {
            // Non-generic handlers receive EventArgs.Empty as their argument.
            this.InvokeHandlersInternal(eventName, sender, EventArgs.Empty);
        }
    }
}
