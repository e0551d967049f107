/*
 * Generic download manager: a download is started for an item from a Uri, then cancelled, paused
 * or resumed by id, and events report completion and status changes. TItem must be a reference
 * type and TResult must be a DownloadInfo. Because TItem and TId are declared in, a manager for a
 * base type can be used where one for a derived type is expected.
 */
namespace VelbeVik.Services.Download.AsyncManager
{
    using System;
    using System.Collections.Generic;

    public interface IDownloadManager<in TItem, in TId, TResult> where TResult : DownloadInfo where TItem : class
    {
        void StartDownload(Uri uri, TItem item, IProgress<DownloadBytesProgress> progress = null);

        void CancelDownload(TId id);

        void CancelAllDownloads();


        void PauseDownload(TId id);

        void ResumeDownload(TId id);


        IEnumerable<TResult> Items { get; }

        bool IsAnyDownloadRunning { get; }

        int RunningItemsCount { get; }


        event EventHandler<TResult> DownloadCompeted;

        event EventHandler<TResult> DownloadStatusChanged;
    }
}
