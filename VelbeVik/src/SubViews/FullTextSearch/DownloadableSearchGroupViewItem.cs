/*
 * Extends a search result group with two weak events, one for count changes and one for a finished
 * download. Both events go through a single weak event manager and are raised by their names.
 */
using System;
using VelbeVik.Services.Search;
using DRAVEVIO.DRASALIN.Common.Utilities;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class DownloadableSearchGroupViewItem : SearchGroupViewItem
    {
        private readonly ConnectWeakEventManager _eventManager;

        public DownloadableSearchGroupViewItem(FullTextSearchResultItem item) : base(item)
        {
            _eventManager = new ConnectWeakEventManager();
        }

        public override int? Count
        {
            get { return base.Count; }
            // Raises CountChanged only when the value read back from the base differs from the old
            // one, so setting the same count again, null included, stays silent.
            set
            {
                var oldCount = base.Count;
                base.Count = value;
                if (oldCount != base.Count)
                {
                    _eventManager.InvokeHandlers(nameof(CountChanged), this);
                }
            }
        }

        public event EventHandler CountChanged
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target);
        }

        public event EventHandler DownloadDone
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target);
        }

        /// <summary>
        /// The count is set first, so any CountChanged reaches handlers before DownloadDone.
        /// DownloadDone fires even when the count did not change.
        /// </summary>
        public void OnDownloaded(int downloadedItemsCount)
        {
            Count = downloadedItemsCount;
            _eventManager.InvokeHandlers(nameof(DownloadDone), this);
        }
    }
}
