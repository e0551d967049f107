/*
 * Message bus keyed by MessageKeys: Send with or without an argument, Subscribe a callback for a
 * subscriber object and a key, and Unsubscribe by that same pair.
 */
using System;

namespace VelbeVik.Services.Utilities.Messaging
{
    // Object performing notification to listeners
    public interface IMessenger
    {
        /// <summary>
        /// Keys are enum values, so an alias such as UpdateFinished reaches the same subscribers as
        /// UpdateCompleted.
        /// </summary>
        void Send(MessageKeys messageKey);

        void Send<TArgs>(MessageKeys messageKey, TArgs args);

        void Subscribe<TArgs>(object subscriber, MessageKeys messageKey, Action<IMessenger, TArgs> callback);

        void Subscribe(object subscriber, MessageKeys messageKey, Action<IMessenger> callback);

        void Unsubscribe(object subscriber, MessageKeys messageKey);
    }
}
