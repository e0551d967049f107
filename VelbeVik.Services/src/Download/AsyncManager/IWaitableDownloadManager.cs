/*
 * Extends the download manager with a list of waiting items and with events for when an item
 * starts waiting and when waiting ends. TItem is invariant here, unlike in the base interface,
 * because it appears in the WaitingDownloadInfo<TItem> outputs.
 */
namespace VelbeVik.Services.Download.AsyncManager
{
    using System;
    using System.Collections.Generic;

    public interface IWaitableDownloadManager<TItem, in TId, TResult> : IDownloadManager<TItem, TId, TResult>
        where TResult : DownloadInfo where TItem : class
    {
        IEnumerable<WaitingDownloadInfo<TItem>> WaitingItems { get; }

        event EventHandler<WaitingDownloadInfo<TItem>> DownloadAwaited;

        event EventHandler<WaitingDownloadInfo<TItem>> WaitingFinished;
    }
}
