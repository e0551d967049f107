/*
 * Creates Android download files, starts them and tracks running ones in Queue, raising
 * CollectionChanged with null arguments when a file is added or finishes. Start launches
 * StartDownloadFile on a thread-pool task, adds the file and subscribes to its PropertyChanged.
 * When the file's Status becomes Downloaded, Cancelled or Error, FileOnPropertyChanged
 * unsubscribes and removes it. Abort, pause and resume calls are passed on to the file, and
 * objects that are not DownloadFileImplementation are ignored.
 */
using VelbeVik.Services.Download.DownloadManager;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;

namespace VelbeVik.Android.IoCImplementations.DownloadManager
{
    public class DownloadManagerImplementation : IDownloadManager
    {
        private readonly Context _context;

        /// <summary>
        /// Exposed as IEnumerable but backed by a List that Start and FileOnPropertyChanged edit
        /// through a cast.
        /// </summary>
        public IEnumerable<IDownloadFile> Queue { get; } = new List<IDownloadFile>();

        public DownloadManagerImplementation(Context context)
        {
            _context = context;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IDownloadFile CreateDownloadFile(string url, string destinationPath, bool visibleDownloadNotification = true)
        {
            // Same as the overload below with an empty header dictionary.
            return CreateDownloadFile(url, new Dictionary<string, string>(), destinationPath, visibleDownloadNotification);
        }

        public IDownloadFile CreateDownloadFile(string url, IDictionary<string, string> headers, string destinationPath, bool visibleDownloadNotification = true)
        {
            return new DownloadFileImplementation(_context, url, headers, destinationPath, visibleDownloadNotification);
        }

        public void Start(IDownloadFile downloadFile)
        {
            if (downloadFile is DownloadFileImplementation file)
            {
                // Start returns without waiting for the download; the file reports its progress
                // through events instead.
                Task.Run(() =>
                {
                    file.StartDownloadFile();
                });

                if (Queue is List<IDownloadFile> queue)
                {
                    queue.Add(file);
                }
                
                file.PropertyChanged += FileOnPropertyChanged;

                CollectionChanged?.Invoke(this, null);
            }
        }

        public void Abort(IDownloadFile downloadFile)
        {
            if (downloadFile is DownloadFileImplementation file)
                file.CancelDownload();
        }

        public void AbortAll()
        {
            // Iterates over a copy because cancelling sets Cancelled, and the status handler then
            // removes the file from Queue while the loop is still running.
            foreach (var downloadFile in new List<IDownloadFile>(Queue))
                Abort(downloadFile);
        }

        public void PauseDownload(IDownloadFile downloadFile)
        {
            if (downloadFile is DownloadFileImplementation file)
                file.PauseDownload();
        }

        public void ResumeDownload(IDownloadFile downloadFile)
        {
            if (downloadFile is DownloadFileImplementation file)
                file.ResumeDownload();
        }

        private void FileOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Status changes matter here; progress and other property events are ignored.
            if (e.PropertyName == "Status")
            {
                if (sender is DownloadFileImplementation file)
                    if (file.Status == DownloadFileStatus.Downloaded
                        || file.Status == DownloadFileStatus.Cancelled
                        || file.Status == DownloadFileStatus.Error)
                    {
                        // Unsubscribing first means later status changes of a finished file no
                        // longer reach this handler.
                        file.PropertyChanged -= FileOnPropertyChanged;
                        if (Queue is List<IDownloadFile> queue)
                        {
                            if (queue.Contains(file))
                            {
                                try
                                {
                                    queue.Remove(file);
                                }
                                catch (System.ArgumentOutOfRangeException)
                                {

                                }
                                
                            }

                            // Raised for every finished file, even one that was not in the queue.
                            CollectionChanged?.Invoke(this, null);
                        }
                    }
            }
        }
    }
}
