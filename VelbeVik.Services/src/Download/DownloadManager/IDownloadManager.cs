/*
 * Queue-based download manager: it creates an IDownloadFile for a url and a destination,
 * optionally with headers, then starts, pauses, resumes or aborts it. CollectionChanged reports
 * changes to the queue.
 */
namespace VelbeVik.Services.Download.DownloadManager
{
    using System.Collections.Generic;
    using System.Collections.Specialized;

    public interface IDownloadManager
    {
        IEnumerable<IDownloadFile> Queue { get; }

        event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// visibleDownloadNotification defaults to true. Creating a file does not start it, because
        /// Start is a separate call.
        /// </summary>
        IDownloadFile CreateDownloadFile(string url, string destinationPath, bool visibleDownloadNotification = true);
        IDownloadFile CreateDownloadFile(string url, IDictionary<string, string> headers, string destinationPath, bool visibleDownloadNotification = true);

        void Start(IDownloadFile file);
        void Abort(IDownloadFile file);
        void AbortAll();

        void PauseDownload(IDownloadFile file);
        void ResumeDownload(IDownloadFile file);
    }
}
