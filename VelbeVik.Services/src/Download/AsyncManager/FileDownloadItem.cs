/*
 * Runs one file download and tracks its status: NotStarted, then InProgress, possibly Paused, and
 * finally Completed, Error or Canceled. StartAsync asks the factory for a downloader and runs it
 * under a new cancellation token. Cancel trips that token, while Pause and Resume are forwarded to
 * the downloader. Each actual status change raises StatusChanged, and DownloadCompleted is raised
 * when a run ends, whatever its outcome. DownloadInfo gives a snapshot of the current state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Download.AsyncManager
{
    internal class FileDownloadItem : IDisposable
    {
        private readonly IFileDownloaderFactory _downloaderFactory;
        private readonly IProgress<DownloadBytesProgress> _progress;

        /// <summary>
        /// Guards only the check-and-set of IsDownloading, so a second DownloadAsync call made
        /// while a run is active returns immediately.
        /// </summary>
        private readonly object _lock = new object();
        private CancellationTokenSource _tokenSource;
        private DownloadStatus _status;
        private IHttpFileDownloader _downloader;
        private int _percent;

        public FileDownloadItem(IFileDownloaderFactory downloaderFactory, Guid id, Uri uri, string filePath)
            : this(downloaderFactory, id, uri, filePath, null)
        {
        }

        public FileDownloadItem(IFileDownloaderFactory downloaderFactory, Guid id, Uri uri, string filePath, IProgress<DownloadBytesProgress> progress)
        {
            Id = id;
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            _progress = progress;
            // Percent is tracked only when the sink is a Progress<T>, because that type exposes
            // ProgressChanged. For example, 512 of 2048 bytes received gives 25.
            if (progress is Progress<DownloadBytesProgress> p)
            {
                p.ProgressChanged += (sender, bytesProgress) =>
                {
                    _percent = (int)((double)bytesProgress.BytesReceived / bytesProgress.TotalBytes * 100d);
                };
            }
            _downloaderFactory = downloaderFactory;
            Status = DownloadStatus.NotStarted;
        }

        public Guid Id { get; }

        public Uri Uri { get; }

        public string FilePath { get; }

        public DownloadStatus Status
        {
            get => _status;
            // The event fires only on a real change, so setting the same status twice is silent.
            private set
            {
                var oldStatus = _status;
                _status = value;
                if (oldStatus != _status)
                {
                    StatusChanged?.Invoke(this, _status);
                }
            }
        }

        public event EventHandler<DownloadStatus> StatusChanged;

        public event EventHandler DownloadCompleted;

        private bool IsDownloading { get; set; }

        public async Task StartAsync()
        {
            // The using block disposes the downloader after the run, whether it succeeded or
            // threw.
            using (_downloader = _downloaderFactory.CreateDownloader(Uri, FilePath, _progress))
            {
                await DownloadAsync(_downloader.StartDownloadAsync);
            }
        }

        public void Cancel()
        {
            // Items that are NotStarted, Completed, Error or Canceled are left unchanged.
            if (Status != DownloadStatus.InProgress && Status != DownloadStatus.Paused)
            {
                return;
            }
            InterruptDownload();
            Status = Status == DownloadStatus.Error ? Status : DownloadStatus.Canceled;
        }

        public void Pause()
        {
            if (Status != DownloadStatus.InProgress)
            {
                return;
            }
            _downloader?.PauseDownload();
            Status = Status == DownloadStatus.Error ? Status : DownloadStatus.Paused;
        }

        public void Resume()
        {
            if (Status != DownloadStatus.Paused)
            {
                return;
            }
            _downloader?.ResumeDownload();
            Status = Status == DownloadStatus.Error ? Status : DownloadStatus.InProgress;
        }

        /// <summary>
        /// A new object is built on every read, so callers hold a snapshot that later changes do
        /// not update.
        /// </summary>
        public FileDownloadInfo DownloadInfo => new FileDownloadInfo
        {
            DownloadId = Id,
            Uri = Uri,
            FilePath = FilePath,
            Status = Status,
            Progress = _progress,
            Percent = _percent

        };

        /// <summary>
        /// An active run is cancelled before its token source is disposed.
        /// </summary>
        public void Dispose()
        {
            Cancel();
            _tokenSource?.Dispose();
        }

        private async Task DownloadAsync(Func<CancellationToken, Task> downloadAsync)
        {
            lock (_lock)
            {
                if (IsDownloading)
                {
                    return;
                }
                IsDownloading = true;
            }

            try
            {
                _tokenSource = new CancellationTokenSource();
                // Status is set to InProgress before the awaited call, so Pause and Cancel accept
                // the item as soon as the run begins.
                Status = DownloadStatus.InProgress;
                await downloadAsync(_tokenSource.Token);
                Status = DownloadStatus.Completed;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                // Any failure other than cancellation becomes Error. A cancelled run is caught
                // above and keeps the Canceled status that Cancel already set.
                Status = DownloadStatus.Error;
            }
            finally
            {
                IsDownloading = false;
                // This is raised from finally, so the manager learns of the end of every run,
                // whether it succeeded, failed or was cancelled.
                DownloadCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        private void InterruptDownload()
        {
            // The token is cancelled only during an active run; otherwise nothing happens.
            if (IsDownloading)
            {
                _tokenSource?.Cancel();
            }
        }
    }
}
