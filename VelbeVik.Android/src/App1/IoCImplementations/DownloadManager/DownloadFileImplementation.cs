/*
 * Downloads a URL into a local file through Java URL connections, reporting progress and state
 * through property-change events and, when asked, through an Android notification with pause,
 * resume and cancel actions. DownloadManagerImplementation creates DownloadFileImplementation
 * objects and starts them. It keeps started downloads in its Queue and drops one when its Status
 * becomes Completed, Cancelled or Failed. StartDownloadFile loops over connection attempts and
 * passes each open stream to CopyStreams. CopyStreams reads in 1 KB chunks, obeys the _paused and
 * _cancel flags that PauseDownload, ResumeDownload and CancelDownload set, and posts percentage
 * messages to a ServiceHandler. The notification builder and pending intents exist only when the
 * constructor's visible-notification flag is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using VelbeVik.Services.Download.DownloadManager;
using VelbeVik.Services.Language;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Java.IO;
using Java.Lang;
using Java.Net;
using Plugin.CurrentActivity;
using Application = Android.App.Application;
using Environment = Android.OS.Environment;
using Permission = Android.Content.PM.Permission;
using Settings = Android.Provider.Settings;
using File = Java.IO.File;
using NotificationCompat = Android.Support.V4.App.NotificationCompat;

namespace App1.IoCImplementations.DownloadManager
{
    /// <summary>
    /// One download of one URL to one destination path, identified by a random notification id that
    /// is also exposed as Id.
    /// </summary>
    public class DownloadFileImplementation : IDownloadFile
    {
        private readonly Context _context;
        /// <summary>
        /// Random id used as the notification id, as the extra value in every MainActivity intent
        /// built here, and as the base of the pending-intent request codes.
        /// </summary>
        private readonly int _notificationId;
        private readonly bool _visibleDownloadNotification;
        /// <summary>
        /// Stays null when the notification is not visible, and PauseDownload and ResumeDownload
        /// then return before touching the notification.
        /// </summary>
        private NotificationCompat.Builder _builder;

        /// <summary>
        /// Request code sent with the storage permission request in StartDownloadFile.
        /// </summary>
        private const int StoragePermissionsRequestId = 10;
        readonly string[] _permissions = {
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage
        };
        private PendingIntent _cancelPendingIntent;
        private PendingIntent _pausePendingIntent;
        private PendingIntent _resumePendingIntent;
        private string _statusDetails;
        private string _destinationPath;
        private bool _paused;
        private bool _cancel;
        private DownloadFileStatus _status;
        private float _totalBytesExpected;
        private float _totalBytesWritten;
        /// <summary>
        /// Bytes written across all attempts. It feeds the Range header and the expected-size sum
        /// when a retry appends, and it is reset to zero whenever a connection does not append.
        /// </summary>
        private long _bytesReceived;
        /// <summary>
        /// Time of the last TotalBytesWritten event; MinValue lets the first change raise the event
        /// at once.
        /// </summary>
        private DateTime _lastDateTime = DateTime.MinValue;
        private string _downloadManagerTitleLabel;
        private string _downloadManagerContentTitleLabel;
        private string _downloadManagerPauseLabel;
        private string _downloadManagerResumeLabel;
        private string _downloadManagerCancelLabel;

        /// <summary>
        /// PropertyChanged has no subscribers yet, so setting Status and DestinationPath here
        /// raises nothing outside. The labels must be loaded before InitializeDownloadNotification,
        /// because the builder and the channel read them.
        /// </summary>
        public DownloadFileImplementation(Context currentContext, string url, IDictionary<string, string> headers,
            string destinationPath, bool visibleDownloadNotification)
        {
            _context = currentContext;
            Url = url;
            Headers = headers;
            Status = DownloadFileStatus.Initialized;
            DestinationPath = destinationPath;
            // Gives 0 to int.MaxValue - 1. The pending intents use this id minus 1 to 4 as request
            // codes, so an id of 2 gives request codes 1, 0, -1 and -2.
            _notificationId = new Random().Next(0, int.MaxValue);
            _visibleDownloadNotification = visibleDownloadNotification;
            if (visibleDownloadNotification)
            {
                LoadNotificationTranslations();
                InitializeDownloadNotification();
            }
        }

        /// <summary>
        /// Reads the five notification strings through Localize. Because it runs only for a visible
        /// notification, the labels stay null otherwise.
        /// </summary>
        private void LoadNotificationTranslations()
        {
            _downloadManagerTitleLabel = "DownloadManager_Title".Localize();
            _downloadManagerContentTitleLabel = "DownloadManager_DownloadingFile".Localize();
            _downloadManagerPauseLabel = "DownloadManager_Pause".Localize();
            _downloadManagerCancelLabel = "DownloadManager_Cancel".Localize();
            _downloadManagerResumeLabel = "DownloadManager_Resume".Localize();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public string Url { get; set; }

        /// <summary>
        /// Only the constructor sets this, and the setter raises no event when the value is
        /// unchanged.
        /// </summary>
        public string DestinationPath
        {
            get => _destinationPath;
            private set
            {
                if (Equals(_destinationPath, value))
                {
                    return;
                }

                _destinationPath = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DestinationPath)));
            }
        }

        public IDictionary<string, string> Headers { get; }

        /// <summary>
        /// Raises PropertyChanged only on a real change. DownloadManagerImplementation listens for
        /// this property to remove finished downloads from its queue.
        /// </summary>
        public DownloadFileStatus Status
        {
            get => _status;
            set
            {
                if (Equals(_status, value))
                {
                    return;
                }

                _status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        public string StatusDetails
        {
            get => _statusDetails;
            set
            {
                if (Equals(_statusDetails, value))
                {
                    return;
                }

                _statusDetails = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StatusDetails)));
            }
        }

        public float TotalBytesExpected
        {
            get => _totalBytesExpected;
            set
            {
                if (Equals(_totalBytesExpected, value))
                {
                    return;
                }

                _totalBytesExpected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalBytesExpected)));
            }
        }

        public float TotalBytesWritten
        {
            get => _totalBytesWritten;
            set
            {
                if (Equals(_totalBytesWritten, value))
                {
                    return;
                }

                _totalBytesWritten = value;

                // Every value is stored, but the event fires at most about once a second. With 1
                // KB chunks, most writes therefore raise nothing, and listeners see the newest
                // value only at the next event or through the getter.
                if (DateTime.Now - _lastDateTime > TimeSpan.FromSeconds(1))
                {
                    _lastDateTime = DateTime.Now;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalBytesWritten)));
                }
            }
        }

        public string FileName { get; set; }
        public int Id => _notificationId;

        /// <summary>
        /// Builds a notification with Pause and Cancel actions and a tap intent that opens
        /// MainActivity, then posts it with a zero-maximum, non-indeterminate progress setting. The
        /// builder is later handed to ServiceHandler in StartDownloadFile and rebuilt by
        /// PauseDownload and ResumeDownload.
        /// </summary>
        private void InitializeDownloadNotification()
        {
            InitializePendingIntents();
            var intent = new Intent(Application.Context, typeof(MainActivity));
            intent.PutExtra("DOWNLOADMANAGER", _notificationId);

            // Each intent gets its own request code (id - 1 here, id - 2 to id - 4 for the
            // actions). PendingIntent matching ignores extras, so intents that differ only in
            // extras would otherwise share one PendingIntent.
            var resultPendingIntent = PendingIntent.GetActivity(Application.Context, _notificationId - 1,
                intent, PendingIntentFlags.UpdateCurrent);
            _builder = new NotificationCompat.Builder(_context)
                .SetContentTitle(_downloadManagerTitleLabel)
                .SetContentText(_downloadManagerContentTitleLabel)
                .SetSmallIcon(Resource.Drawable.notification)
                .AddAction(Resource.Drawable.notification, _downloadManagerPauseLabel, _pausePendingIntent)
                .AddAction(Resource.Drawable.notification, _downloadManagerCancelLabel, _cancelPendingIntent)

                .SetContentIntent(resultPendingIntent)
                .SetProgress(0, 0, false);


            var notification = _builder.Build();
            var notificationManager = _context.GetSystemService(Context.NotificationService) as NotificationManager;

            // Notification channels exist from API 26. This one is created without sound, badge,
            // lights or vibration. Creating a channel whose id already exists does not replace it,
            // so every download can run this step.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                var channel = new NotificationChannel("VelbeVik", _downloadManagerTitleLabel, NotificationImportance.Default);
                channel.SetSound(null, null);
                channel.SetShowBadge(false);
                channel.EnableLights(false);
                channel.EnableVibration(false);
                notificationManager?.CreateNotificationChannel(channel);
                _builder.SetChannelId("VelbeVik");
            }
            notificationManager?.Notify(_notificationId, notification);
        }
        
        private void InitializePendingIntents()
        {
            var cancelIntent = new Intent(Application.Context, typeof(MainActivity));
            cancelIntent.PutExtra("CANCEL", _notificationId);
            _cancelPendingIntent = PendingIntent.GetActivity(Application.Context, _notificationId - 2,
                cancelIntent, PendingIntentFlags.UpdateCurrent);

            var pauseIntent = new Intent(Application.Context, typeof(MainActivity));
            pauseIntent.PutExtra("PAUSE", _notificationId);
            _pausePendingIntent = PendingIntent.GetActivity(Application.Context, _notificationId - 3,
                pauseIntent, PendingIntentFlags.UpdateCurrent);

            var resumeIntent = new Intent(Application.Context, typeof(MainActivity));
            resumeIntent.PutExtra("RESUME", _notificationId);
            _resumePendingIntent = PendingIntent.GetActivity(Application.Context, _notificationId - 4,
                resumeIntent, PendingIntentFlags.UpdateCurrent);
        }


        /// <summary>
        /// Callers cannot await this method; it reports its outcome only through Status and
        /// StatusDetails. The ServiceHandler runs on the main looper and receives the progress
        /// messages CopyStreams sends.
        /// </summary>
        public async void StartDownloadFile()
        {
            var serviceHandler = new ServiceHandler(_context, _builder, Looper.MainLooper, _notificationId);

            try
            {
                var url = new URL(Url);

                // success is set only by a finished CopyStreams call. downloaded stops the loop
                // after any copy ends, cancelled or not. failed marks that an earlier attempt
                // threw, so the next one asks for a range.
                var success = false;
                var downloaded = false;
                var failed = false;
                // Retries until cancelled, waiting one second after each IOException that does not
                // end the download as Failed.
                while (!downloaded && !_cancel)
                {
                    try
                    {
                        var urlConnection = url.OpenConnection();
                        if (failed)
                        {
                            // After a failure, the request asks the server to resume from the
                            // bytes already received. Example: 5000 received gives "bytes=5000-".
                            urlConnection.SetRequestProperty("Range", $"bytes={_bytesReceived}-");
                        }
                        urlConnection.Connect();
                        // Appends only when the server honoured the range request.
                        var append = failed && (urlConnection as HttpURLConnection)?.ResponseCode == HttpStatus.Partial;
                        // Without appending, the destination is rewritten from the start, so both
                        // byte counters restart at zero.
                        if (!append)
                        {
                            _bytesReceived = 0;
                            TotalBytesWritten = 0;
                        }
                        // Example: resuming with 5000 bytes received and a 3000-byte partial body
                        // gives 8000. A ContentLength of -1 (unknown) is kept as -1.
                        TotalBytesExpected = append && urlConnection.ContentLength >= 0
                            ? _bytesReceived + urlConnection.ContentLength
                            : urlConnection.ContentLength;
                        // With append true the stream writes after the existing bytes; with false
                        // it truncates the destination.
                        using (var iStream = new BufferedInputStream(urlConnection.InputStream))
                        using (var oStream = new FileOutputStream(DestinationPath, append))
                        {
                            // Make the copy
                            success = await CopyStreams(iStream, oStream, serviceHandler);
                        }

                        // Set even when CopyStreams stopped on cancel, so the retry loop ends in
                        // both cases.
                        downloaded = true;
                    }
                    catch (IOException e)
                    {
                        // An IOException may come from missing storage access, so the permissions
                        // are requested here. The request does not block, and unless the download
                        // fails below, the loop retries after the delay whatever the user answers.
                        if (ContextCompat.CheckSelfPermission(
                                _context,
                                Manifest.Permission.WriteExternalStorage) == Permission.Denied ||
                            ContextCompat.CheckSelfPermission(
                                _context,
                                Manifest.Permission.ReadExternalStorage) == Permission.Denied)
                        {
                            ActivityCompat.RequestPermissions(CrossCurrentActivity.Current.Activity,
                                _permissions,
                                StoragePermissionsRequestId);
                        }
                        // Only these connection-level exceptions, raised before any byte was
                        // written, end the download as Failed. Everything else retries. Example:
                        // an UnknownHostException at 0 bytes fails at once, while the same
                        // exception at 4096 bytes waits and retries with a Range header.
                        if (TotalBytesWritten == 0 && (e is FileNotFoundException || e is UnknownHostException ||
                                                       e is ConnectException))
                        {
                            StatusDetails = e.Message;
                            Status = DownloadFileStatus.Failed;
                            break;
                        }
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        failed = true;
                    }
                }

                // A cancelled run leaves success false and keeps the Cancelled status that
                // CancelDownload set. A failed run keeps Failed.
                if (success)
                {
                    Status = DownloadFileStatus.Completed;
                }
            }
            finally
            {
                // Runs after success, failure or cancel alike, keeping the handler for five more
                // seconds before it is disposed.
                await Task.Delay(TimeSpan.FromSeconds(5));
                serviceHandler.Dispose();
            }
        }

        /// <summary>
        /// Copies in 1024-byte chunks until end of stream, cancel, or an
        /// ArrayIndexOutOfBoundsException, and returns true unless cancel was requested. While
        /// paused it reads nothing and polls once a second.
        /// </summary>
        private async Task<bool> CopyStreams(InputStream inputStream, OutputStream outputStream,
            Handler serviceHandler)
        {
            // Starting at -1 makes the first computed percentage, even 0, get sent.
            var previousProgress = -1;
            var buffer = new byte[1024];
            while (true)
            {
                if (_cancel)
                {
                    break;
                }

                if (_paused)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    // Raised directly while paused, because the setter would skip an unchanged
                    // value and throttle repeated ones.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalBytesWritten)));
                }
                else
                {
                    try
                    {
                        var readCount = await inputStream.ReadAsync(buffer, 0, buffer.Length);
                        // A zero count is treated as end of stream.
                        if (readCount == 0)
                        {
                            break;
                        }

                        await outputStream.WriteAsync(buffer, 0, readCount);
                        _bytesReceived += readCount;
                        TotalBytesWritten = _bytesReceived;
                    }
                    catch (Java.Lang.ArrayIndexOutOfBoundsException)
                    {
                        break;
                    }
                }

                // Clamps the written count to a known expected size; an expected size of -1
                // (unknown) skips the clamp.
                if (TotalBytesExpected >= 0 && TotalBytesWritten > TotalBytesExpected)
                {
                    TotalBytesWritten = TotalBytesExpected;
                }


                if (_visibleDownloadNotification)
                {
                    // Example: 2048 of 8192 bytes gives 25. A message goes out only when the
                    // integer percentage rises, counted afresh in each CopyStreams call.
                    var progress = (int) (TotalBytesWritten * 100 / TotalBytesExpected);
                    if (progress > previousProgress)
                    {
                        // The bundle carries ID, PROGRESS and FILENAME for the ServiceHandler on
                        // the main looper.
                        var serviceMessage = serviceHandler.ObtainMessage();
                        var bundle = new Bundle();
                        bundle.PutInt("ID", _notificationId);
                        bundle.PutInt("PROGRESS", progress);
                        bundle.PutString("FILENAME", FileName);
                        serviceMessage.Data = bundle;
                        serviceHandler.SendMessage(serviceMessage);
                        previousProgress = progress;
                    }
                }
            }

            // Reached on every loop exit, including cancel, so buffered bytes reach the file
            // before returning.
            await outputStream.FlushAsync();
            return !_cancel;
        }

        /// <summary>
        /// Only sets state. The copy loop sees _cancel on its next pass, the retry loop then stops,
        /// and the Cancelled status makes the manager drop this download from its queue.
        /// </summary>
        public void CancelDownload()
        {
            _cancel = true;
            Status = DownloadFileStatus.Cancelled;
        }

        /// <summary>
        /// Sets the flag CopyStreams polls and sets Status to Paused. It then swaps the
        /// notification actions to Resume and Cancel and re-posts under the same id, which replaces
        /// the shown notification.
        /// </summary>
        public void PauseDownload()
        {
            _paused = true;
            Status = DownloadFileStatus.Paused;
            if (_builder == null)
            {
                return;
            }
            var notificationManager = _context.GetSystemService(Context.NotificationService) as NotificationManager;
            // Clearing the builder's action list first stops actions from piling up on each pause
            // or resume.
            _builder.MActions.Clear();
            _builder.AddAction(Resource.Drawable.notification, _downloadManagerResumeLabel, _resumePendingIntent)
                .AddAction(Resource.Drawable.notification, _downloadManagerCancelLabel, _cancelPendingIntent);
            notificationManager?.Notify(_notificationId, _builder.Build());
        }

        /// <summary>
        /// Mirror of PauseDownload: clears the flag so the next CopyStreams pass reads again, sets
        /// Running, and restores the Pause and Cancel actions.
        /// </summary>
        public void ResumeDownload()
        {
            _paused = false;
            Status = DownloadFileStatus.Running;
            if (_builder == null)
            {
                return;
            }
            var notificationManager = _context.GetSystemService(Context.NotificationService) as NotificationManager;
            _builder.MActions.Clear();
            _builder.AddAction(Resource.Drawable.notification, _downloadManagerPauseLabel, _pausePendingIntent)
                .AddAction(Resource.Drawable.notification, _downloadManagerCancelLabel, _cancelPendingIntent);
            notificationManager?.Notify(_notificationId, _builder.Build());
        }
    }

    /// <summary>
    /// Every method that takes an IDownloadFile acts only when it is a DownloadFileImplementation
    /// and ignores other types.
    /// </summary>
    public class DownloadManagerImplementation : IDownloadManager
    {
        private readonly Context _context;

        /// <summary>
        /// Exposed as IEnumerable but backed by a List that Start adds to and FileOnPropertyChanged
        /// removes from.
        /// </summary>
        public IEnumerable<IDownloadFile> Queue { get; } = new List<IDownloadFile>();


        public DownloadManagerImplementation(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Raised with null arguments, so handlers get no change details and must reread Queue.
        /// </summary>
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;


        public IDownloadFile CreateDownloadFile(string url, string destinationPath, bool visibleDownloadNotification = true)
        {
            return CreateDownloadFile(url, new Dictionary<string, string>(), destinationPath, visibleDownloadNotification);
        }

        public IDownloadFile CreateDownloadFile(string url, IDictionary<string, string> headers, string destinationPath,
            bool visibleDownloadNotification = true)
        {
            // Creating a download neither starts nor queues it; the caller passes the result to
            // Start.
            return new DownloadFileImplementation(_context, url, headers, destinationPath, visibleDownloadNotification);
        }

        public void Start(IDownloadFile i)
        {
            if (i is DownloadFileImplementation f)
            {
                // StartDownloadFile is not awaited. It runs synchronously up to its first await
                // and then continues in the background while the file is queued and watched.
                f.StartDownloadFile();
                (Queue as List<IDownloadFile>)?.Add(f);
                f.PropertyChanged += FileOnPropertyChanged;
                CollectionChanged?.Invoke(this, null);
            }
        }

        public void Abort(IDownloadFile f)
        {
            if (f is DownloadFileImplementation downloadFile)
            {
                downloadFile.CancelDownload();
            }
        }

        public void AbortAll()
        {
            // Iterates over a copy because cancelling changes Status, and that removes items from
            // Queue during the loop.
            foreach (var item in new List<IDownloadFile>(Queue))
            {
                Abort(item);
            }
        }

        public void PauseDownload(IDownloadFile f)
        {
            if (f is DownloadFileImplementation downloadFile)
            {
                downloadFile.PauseDownload();
            }
        }

        public void ResumeDownload(IDownloadFile f)
        {
            if (f is DownloadFileImplementation downloadFile)
            {
                downloadFile.ResumeDownload();
            }
        }

        /// <summary>
        /// Unsubscribes and dequeues a download once its Status is Completed, Cancelled or Failed;
        /// Paused and Running keep it queued. CollectionChanged is raised even when the file was
        /// not in the list.
        /// </summary>
        private void FileOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DownloadFileImplementation.Status))
            {
                if (sender is DownloadFileImplementation f)
                {
                    if (f.Status == DownloadFileStatus.Completed || f.Status == DownloadFileStatus.Cancelled ||
                        f.Status == DownloadFileStatus.Failed)
                    {
                        f.PropertyChanged -= FileOnPropertyChanged;
                        if (Queue is List<IDownloadFile> queue)
                        {
                            if (queue.Contains(f))
                            {
                                queue.Remove(f);
                            }

                            CollectionChanged?.Invoke(this, null);
                        }
                    }
                }
            }
        }
    }
}
