using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace VelbeVik.Services.Download.AsyncManager
{
    /// <summary>
    /// Download manager that can download files from the network.
    /// </summary>
    public class FileDownloadManager : IFileDownloadManager
    {
        private readonly ConcurrentDictionary<Guid, FileDownloadItem> _downloadItems;
        private readonly IFileDownloaderFactory _downloaderFactory;

        /// <summary>
        /// Occurs when download has been complete.
        /// </summary>
        public event EventHandler<FileDownloadInfo> DownloadCompeted;

        /// <summary>
        /// Occurs when file download status changed.
        /// </summary>
        public event EventHandler<FileDownloadInfo> DownloadStatusChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadManager"/> class.
        /// </summary>
        /// <param name="downloaderFactory">The downloader factory.</param>
        public FileDownloadManager(IFileDownloaderFactory downloaderFactory)
        {
            _downloaderFactory = downloaderFactory;
            _downloadItems = new ConcurrentDictionary<Guid, FileDownloadItem>();
        }

        /// <summary>
        /// Downloads the file to the <paramref name="item" />. Also have ability to track progress.
        /// </summary>
        /// <param name="uri">The file uri.</param>
        /// <param name="item">The full local file path.</param>
        /// <param name="progress">The progress.</param>
        public void StartDownload(Uri uri, string item, IProgress<DownloadBytesProgress> progress = null)
        {
            // A download with the same URI is reused even if its file path differs. Such a
            // download keeps its original progress reporter.
            var downloadItem = AddNewOrGetExistingItem(uri, item, progress);
            LastStartedDownloadId = downloadItem.Id;
            if (downloadItem.Status == DownloadStatus.InProgress || downloadItem.Status == DownloadStatus.Paused)
            {
                return;
            }
            // Runs as fire and forget; failures are reflected only through the item's status and
            // its completion event.
            Task.Run(async () => await downloadItem.StartAsync());
        }

        /// <summary>
        /// Cancels the download.
        /// </summary>
        /// <param name="id">The item id.</param>
        public void CancelDownload(Guid id)
        {
            if (!_downloadItems.TryGetValue(id, out var item))
            {
                return;
            }
            item.Cancel();
        }

        /// <summary>
        /// Cancels the all downloads.
        /// </summary>
        public void CancelAllDownloads()
        {
            foreach (var downloadItem in _downloadItems.Values)
            {
                downloadItem.Cancel();
            }
        }

        /// <summary>
        /// Pauses the download.
        /// </summary>
        /// <param name="id">The item id.</param>
        public void PauseDownload(Guid id)
        {
            if (!_downloadItems.TryGetValue(id, out var item))
            {
                return;
            }

            item.Pause();
        }

        /// <summary>
        /// Resumes the download.
        /// </summary>
        /// <param name="id">The item id.</param>
        public void ResumeDownload(Guid id)
        {
            if (!_downloadItems.TryGetValue(id, out var item))
            {
                return;
            }
            item.Resume();
        }

        /// <summary>
        /// Gets the collection of download information.
        /// </summary>
        public IEnumerable<FileDownloadInfo> Items => GetItems();

        /// <summary>
        /// Determines whether any downloads are running.
        /// </summary>
        /// <returns><c>true</c> if any file download is running; otherwise, <c>false</c>.</returns>
        public bool IsAnyDownloadRunning => _downloadItems.Values.Any(x => x.Status == DownloadStatus.InProgress);

        /// <summary>
        /// Gets the count of running downloads.
        /// </summary>
        /// <returns>Count of running downloads</returns>
        public int RunningItemsCount => _downloadItems.Values.Count(x => x.Status == DownloadStatus.InProgress);

        /// <summary>
        /// Gets the last started download identifier.
        /// </summary>
        public Guid LastStartedDownloadId { get; private set; }

        private IEnumerable<FileDownloadInfo> GetItems()
        {
            return new ReadOnlyCollection<FileDownloadInfo>(_downloadItems.Values.Select(x => x.DownloadInfo).ToList());
        }

        private FileDownloadItem AddNewOrGetExistingItem(Uri uri, string filePath, IProgress<DownloadBytesProgress> progress)
        {
            // Matches on URI equality. SingleOrDefault throws if two items ever share a URI.
            var existingItem = _downloadItems.Values.SingleOrDefault(x => x.Uri == uri);
            if (existingItem != null)
            {
                return existingItem;
            }
            var newItem = new FileDownloadItem(_downloaderFactory, Guid.NewGuid(), uri ?? throw new ArgumentNullException(nameof(uri)), filePath ?? throw new ArgumentNullException(nameof(filePath)), progress);
            SubscribeItemEvents(newItem);
            _downloadItems.TryAdd(newItem.Id, newItem);
            return newItem;
        }

        private void ItemOnStatusChanged(object sender, DownloadStatus downloadStatus)
        {
            if (sender is FileDownloadItem item)
            {
                DownloadStatusChanged?.Invoke(this, item.DownloadInfo);
            }
        }

        private void ItemOnDownloadCompeted(object sender, EventArgs e)
        {
            var item = sender as FileDownloadItem;
            if (item != null)
            {
                FinishDownload(item);
            }
        }

        private void FinishDownload(FileDownloadItem item)
        {
            // TryRemove ensures each item is finished, unsubscribed and disposed only once. The
            // info snapshot is taken before Dispose so that Dispose does not change the reported
            // status.
            if (_downloadItems.TryRemove(item.Id, out var downloadItem))
            {
                UsubscribeItemEvents(downloadItem);
                var info = downloadItem.DownloadInfo;
                downloadItem.Dispose();
                DownloadCompeted?.Invoke(this, info);
            }
        }

        /// <summary>
        /// The removal before adding guards against double subscription, which would raise each
        /// event twice.
        /// </summary>
        private void SubscribeItemEvents(FileDownloadItem item)
        {
            item.StatusChanged -= ItemOnStatusChanged;
            item.DownloadCompleted -= ItemOnDownloadCompeted;
            item.StatusChanged += ItemOnStatusChanged;
            item.DownloadCompleted += ItemOnDownloadCompeted;
        }

        private void UsubscribeItemEvents(FileDownloadItem item)
        {
            item.StatusChanged -= ItemOnStatusChanged;
            item.DownloadCompleted -= ItemOnDownloadCompeted;
        }
    }
}
