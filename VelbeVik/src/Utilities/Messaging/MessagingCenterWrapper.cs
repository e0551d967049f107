/*
 * Routes app messages through Xamarin.Forms MessagingCenter, using the MessageKeys enum name as
 * the message string and this wrapper as the sender. Each typed subscription also records, per key
 * and argument type, a closure that can remove it, because MessagingCenter unsubscribes only by
 * exact sender and argument types. Unsubscribe then removes the argument-less subscription and
 * runs every recorded closure for that key.
 */
using VelbeVik.Services.Utilities.Messaging;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace VelbeVik.Utilities.Messaging
{
    /// <summary>
    /// Sender is always this wrapper typed as IMessenger, so subscribers must subscribe with
    /// IMessenger as the sender type to receive these messages.
    /// </summary>
    public class MessagingCenterWrapper : IMessenger
    {
        /// <summary>
        /// Static, so closures recorded through any instance are shared. There is one entry per
        /// argument type per key, and a later Subscribe with the same type overwrites it.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<Type, Action<object>>> argsUnsubscribers = new Dictionary<string, Dictionary<Type, Action<object>>>();
        private static readonly object argsUnsubscribersLock = new object();

        public void Send(MessageKeys messageKey)
        {
            MessagingCenter.Send<IMessenger>(this, messageKey.ToString());
        }

        public void Send<TArgs>(MessageKeys messageKey, TArgs args)
        {
            MessagingCenter.Send<IMessenger, TArgs>(this, messageKey.ToString(), args);
        }

        public void Subscribe<TArgs>(object subscriber, MessageKeys messageKey, Action<IMessenger, TArgs> callback)
        {
            // The enum name is the message key, so renaming a MessageKeys member changes which
            // subscribers receive a message.
            MessagingCenter.Subscribe(subscriber, messageKey.ToString(), callback);
            var key = messageKey.ToString();
            // The lock keeps concurrent subscribes and unsubscribes from changing the shared
            // dictionary at the same time.
            lock (argsUnsubscribersLock)
            {
                if (!argsUnsubscribers.TryGetValue(key, out var byType))
                {
                    byType = new Dictionary<Type, Action<object>>();
                    argsUnsubscribers[key] = byType;
                }
                byType[typeof(TArgs)] = s => MessagingCenter.Unsubscribe<IMessenger, TArgs>(s, key);
            }
        }

        public void Subscribe(object subscriber, MessageKeys messageKey, Action<IMessenger> callback)
        {
            MessagingCenter.Subscribe(subscriber, messageKey.ToString(), callback);
        }

        public void Unsubscribe(object subscriber, MessageKeys messageKey)
        {
            MessagingCenter.Unsubscribe<IMessenger>(subscriber, messageKey.ToString());
            List<Action<object>> unsubscribers = null;
            lock (argsUnsubscribersLock)
            {
                if (argsUnsubscribers.TryGetValue(messageKey.ToString(), out var byType))
                {
                    // Copied under the lock so the unsubscribe calls run outside it. For example,
                    // if key A has string and int recorded, both Unsubscribe<IMessenger,string>
                    // and Unsubscribe<IMessenger,int> run for the subscriber.
                    unsubscribers = new List<Action<object>>(byType.Values);
                }
            }
            if (unsubscribers != null)
            {
                foreach (var unsubscribe in unsubscribers)
                {
                    unsubscribe(subscriber);
                }
            }
        }
    }
}
