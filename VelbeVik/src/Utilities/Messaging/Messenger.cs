/*
 * Wraps Xamarin.Forms MessagingCenter, using an empty message key so messages are told apart by
 * type alone. Subscribe and Publish pass straight through. Subscribe also records which types each
 * subscriber registered, and the unsubscribe methods rely on that record to drop all of a
 * subscriber's registrations at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace VelbeVik.Utilities.Messaging
{
    public static class Messenger
    {
        public static readonly object DefaultSubscriber = new object();

        /// <summary>
        /// Maps each subscriber object to the message types it subscribed to. A type is added once
        /// per Subscribe call, so repeated calls leave duplicates in the list.
        /// </summary>
        private static readonly Dictionary<object, List<Type>> Subscribers = new Dictionary<object, List<Type>>();

        public static void Publish<TMsg>(TMsg msg) where TMsg : class
        {
            MessagingCenter.Send(msg, string.Empty);
        }

        public static void Subscribe<TMsg>(Action<TMsg> subscription, object subscriber = null) where TMsg : class
        {
            // Calls made without a subscriber all share DefaultSubscriber.
            var subs = subscriber ?? DefaultSubscriber;
            MessagingCenter.Subscribe(subs, string.Empty, subscription);
            if (!Subscribers.ContainsKey(subs))
            {
                Subscribers[subs] = new List<Type>();
            }

            Subscribers[subs].Add(typeof(TMsg));
        }

        public static void Unsubscribe<TMsg>(object subscriber) where TMsg : class
        {
            MessagingCenter.Unsubscribe<TMsg>(subscriber,string.Empty);
            // The indexer throws KeyNotFoundException for a subscriber that was never recorded,
            // and List.Remove drops only one occurrence of the type.
            Subscribers[subscriber].Remove(typeof(TMsg));
            if (!Subscribers[subscriber].Any())
            {
                Subscribers.Remove(subscriber);
            }
        }

        public static void Unsubscribe(object subscriber)
        {
            foreach (var type in Subscribers[subscriber])
            {
                // The message type is only known at run time, so the generic Unsubscribe with one
                // type argument is found by reflection and invoked statically.
                typeof(MessagingCenter).GetTypeInfo()
                    .GetDeclaredMethods("Unsubscribe")
                    .Single(e => e.GetGenericArguments().Length == 1)
                    .MakeGenericMethod(type)
                    .Invoke(null, new [] {subscriber, string.Empty});
            }

            Subscribers.Remove(subscriber);
        }

        public static void _unsubscribeAll()
        {
            // The keys are copied first because Unsubscribe removes entries from the dictionary
            // being walked.
            foreach (var key in Subscribers.Keys.ToList())
            {
                Unsubscribe(key);
            }

            Subscribers.Clear();
        }
    }
}
