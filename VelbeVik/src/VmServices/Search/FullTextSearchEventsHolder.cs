/*
 * Relays full-text search events to subscribers through a ConnectWeakEventManager, keyed by each
 * event's name. Each On method raises the matching event and passes its sender and arguments
 * through unchanged.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.SubViews.FullTextSearch;
using Xamarin.Forms;

namespace VelbeVik.VmServices.Search
{
    public class FullTextSearchEventsHolder
    {
        private readonly ConnectWeakEventManager _eventManager;

        public FullTextSearchEventsHolder()
        {
            _eventManager = new ConnectWeakEventManager();
        }

        public event EventHandler TextEvent
        {
            // Handlers are held through WeakSubscribe. Removal passes the handler's Target object
            // and the event name, not the delegate itself.
            add => _eventManager.WeakSubscribe(value, nameof(TextEvent));
            remove => _eventManager.Unsubscribe(value.Target, nameof(TextEvent));
        }

        public event EventHandler GoBackEvent
        {
            add => _eventManager.WeakSubscribe(value, nameof(GoBackEvent));
            remove => _eventManager.Unsubscribe(value.Target, nameof(GoBackEvent));
        }

        public event EventHandler<AdvancedFilters> AdvancedSearchEvent
        {
            add => _eventManager.WeakSubscribe(value, nameof(AdvancedSearchEvent));
            remove => _eventManager.Unsubscribe(value.Target, nameof(AdvancedSearchEvent));
        }

        /// <summary>
        /// This raiser is internal, unlike the other two, and its TextChangedEventArgs go to
        /// handlers declared as plain EventHandler.
        /// </summary>
        internal void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            _eventManager.InvokeHandlers(nameof(TextEvent), sender, args);
        }

        public void OnAdvancedSearch(object sender, AdvancedFilters args)
        {
            _eventManager.InvokeHandlers(nameof(AdvancedSearchEvent), sender, args);
        }

        public void OnGoBack(object sender, EventArgs args)
        {
            _eventManager.InvokeHandlers(nameof(GoBackEvent), sender, args);
        }
    }
}
