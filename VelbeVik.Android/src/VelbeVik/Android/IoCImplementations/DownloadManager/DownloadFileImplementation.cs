/*
 * Runs one file download on Android over a Java URL connection and reports it through
 * PropertyChanged and an optional progress notification. The constructor stores the request and
 * draws a random Id. When a notification is wanted, it also loads localized labels and posts a
 * notification whose pause and cancel actions reopen MainActivity carrying that Id.
 * StartDownloadFile loops over connection attempts and copies each response through CopyStreams,
 * retrying after IO errors with a Range header. CancelDownload, PauseDownload and ResumeDownload
 * set shared flags that the copy loop polls, and pause and resume also swap the notification's
 * action buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using VelbeVik.Services.Download.DownloadManager;
using VelbeVik.Services.Language;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.IO;
using Xamarin.Essentials;
using File = System.IO.File;

namespace VelbeVik.Android.IoCImplementations.DownloadManager
{
    public class DownloadFileImplementation : IDownloadFile
    {
        private const int StoragePermissionsRequestId = 10;
        private const int NotificationIconResourceId = Resource.Mipmap.icon;
        private readonly string[] _permissions = new string[] { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };
        private const string ChannelId = "VelbeVik - Download Manager";
        private readonly Context _context;
        private readonly bool _visibleDownloadNotification;
        private NotificationCompat.Builder _builder;
        private PendingIntent _cancelPendingIntent, _pausePendingIntent, _resumePendingIntent;
        /// <summary>
        /// Time of the last TotalBytesWritten event; MinValue makes the first write always raise
        /// it.
        /// </summary>
        private DateTime _lastDateTime = DateTime.MinValue;
        private string _statusDetails;
        private string _destinationPath;
        /// <summary>
        /// Set by PauseDownload, ResumeDownload and CancelDownload and checked by CopyStreams and
        /// the retry loop on each pass, so they take effect between 8 KB reads rather than at once.
        /// </summary>
        private bool _paused, _cancel;
        private DownloadFileStatus _status;
        private float _totalBytesExpected, _totalBytesWritten;
        /// <summary>
        /// Bytes written to the file so far, kept across retries so a reconnect can ask for the
        /// rest with a Range header; reset to 0 when the server sends the whole file again.
        /// </summary>
        private long _bytesReceived;
        private string _downloadManagerTitleLabel;
        private string _downloadManagerContentTitleLabel;
        private string _downloadManagerPauseLabel;
        private string _downloadManagerResumeLabel;
        private string _downloadManagerCancelLabel;

        public DownloadFileImplementation(Context currentContext, string url, IDictionary<string, string> headers, string destinationPath, bool visibleDownloadNotification)
        {
            _context = currentContext;
            Url = url;
            Headers = headers;
            Status = DownloadFileStatus.Initialized;
            DestinationPath = destinationPath;
            // Progress starts at 0, since the first attempt rewrites any file already at
            // DestinationPath.
            TotalBytesWritten = 0;
            // Random Id in [0, int.MaxValue) serves as the notification id, the value put in every
            // intent extra and the base of the pending-intent request codes Id - 1 to Id - 4.
            Id = new Random().Next(0, int.MaxValue);
            _visibleDownloadNotification = visibleDownloadNotification;

            // Labels and _builder are set only here, so without a visible notification they stay
            // null; the pause, resume and progress paths check _visibleDownloadNotification before
            // using them.
            if (visibleDownloadNotification)
            {
                LoadNotificationTranslations();

                InitializeDownloadNotification();
            }
        }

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

        public string DestinationPath
        {
            get => _destinationPath;
            private set
            {
                if (Equals(_destinationPath, value))
                    return;
                _destinationPath = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DestinationPath)));
            }
        }

        public IDictionary<string, string> Headers { get; }

        public DownloadFileStatus Status
        {
            get => _status;
            set
            {
                if (Equals(_status, value))
                    return;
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
                    return;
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
                    return;
                // A zero length is stored as 1 so the percent computed in CopyStreams never
                // divides by zero.
                _totalBytesExpected = value.Equals(0f) ? 1 : value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalBytesExpected)));
            }
        }

        public float TotalBytesWritten
        {
            get => _totalBytesWritten;
            set
            {
                if (Equals(_totalBytesWritten, value))
                    return;
                _totalBytesWritten = value;
                // The value updates on every write but the event fires at most about once a
                // second. Example: after an event at t=0, writes 0.3 s apart raise the next event
                // at t=1.2, the first write more than a second later.
                if (DateTime.Now - _lastDateTime > TimeSpan.FromSeconds(1))
                {
                    _lastDateTime = DateTime.Now;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalBytesWritten)));
                }
            }
        }

        public string FileName { get; set; }

        public int Id { get; }

        private void InitializeDownloadNotification()
        {
            InitializePendingIntents();

            // Tapping the notification body brings MainActivity forward with the Id under
            // OpenDownloadManagerKey; SingleTop reuses a running top instance instead of stacking
            // a new one.
            var resultIntent = new Intent(Application.Context, typeof(MainActivity));

            resultIntent.PutExtra(DownloadManagerHelper.OpenDownloadManagerKey, Id);
            resultIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.BroughtToFront | ActivityFlags.ReorderToFront);

            // Each pending intent gets its own request code (Id - 1 here, Id - 2 to Id - 4 for the
            // actions) because Android treats intents that differ only in extras as equal, and
            // with UpdateCurrent one would overwrite the extras of the others.
            var resultPendingIntent = PendingIntent.GetActivity(Application.Context, Id - 1, resultIntent, PendingIntentFlags.UpdateCurrent);

            // Starts with pause and cancel actions; PauseDownload and ResumeDownload later swap
            // pause for resume on this same builder. SetProgress(0, 0, false) shows a determinate
            // bar at zero.
            _builder = new NotificationCompat.Builder(_context, ChannelId)
                .SetContentTitle(_downloadManagerTitleLabel)
                .SetContentText(_downloadManagerContentTitleLabel)
                .SetSmallIcon(NotificationIconResourceId)
                .AddAction(NotificationIconResourceId, _downloadManagerPauseLabel, _pausePendingIntent)
                .AddAction(NotificationIconResourceId, _downloadManagerCancelLabel, _cancelPendingIntent)
                .SetContentIntent(resultPendingIntent)
                .SetProgress(0, 0, false);

            var notification = _builder.Build();

            var manager = _context.GetSystemService(Context.NotificationService) as NotificationManager;

            // Android 8.0 and later need a channel for the notification; this one has no sound,
            // badge, lights or vibration, so progress updates stay quiet.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                NotificationChannel notificationChannel = new NotificationChannel(ChannelId, _downloadManagerTitleLabel, NotificationImportance.Default);

                notificationChannel.SetSound(null, null);
                notificationChannel.SetShowBadge(false);
                notificationChannel.EnableLights(false);
                notificationChannel.EnableVibration(false);

                manager?.CreateNotificationChannel(notificationChannel);

                _builder.SetChannelId(ChannelId);
            }

            manager?.Notify(Id, notification);
        }

        /// <summary>
        /// Builds the cancel, pause and resume pending intents, each reopening MainActivity with
        /// the Id under its own key; resume is shown only after PauseDownload adds it to the
        /// notification.
        /// </summary>
        private void InitializePendingIntents()
        {
            var cancelIntent = new Intent(Application.Context, typeof(MainActivity));
            cancelIntent.PutExtra(DownloadManagerHelper.CancelDownloadKey, Id);
            cancelIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.BroughtToFront | ActivityFlags.ReorderToFront);

            _cancelPendingIntent = PendingIntent.GetActivity(Application.Context, Id - 2, cancelIntent, PendingIntentFlags.UpdateCurrent);

            var pauseIntent = new Intent(Application.Context, typeof(MainActivity));
            pauseIntent.PutExtra(DownloadManagerHelper.PauseDownloadKey, Id);
            pauseIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.BroughtToFront | ActivityFlags.ReorderToFront);

            _pausePendingIntent = PendingIntent.GetActivity(Application.Context, Id - 3, pauseIntent, PendingIntentFlags.UpdateCurrent);

            var resumeIntent = new Intent(Application.Context, typeof(MainActivity));
            resumeIntent.PutExtra(DownloadManagerHelper.ResumeDownloadKey, Id);
            resumeIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.BroughtToFront | ActivityFlags.ReorderToFront);
            _resumePendingIntent = PendingIntent.GetActivity(Application.Context, Id - 4, resumeIntent, PendingIntentFlags.UpdateCurrent);
        }

        /// <summary>
        /// Retries an IOException after one second until cancelled, except a FileNotFoundException,
        /// or a host that can't be resolved or reached before any byte arrived, which ends the
        /// download as Failed.
        /// </summary>
        public async void StartDownloadFile()
        {
            // Handler on the main looper that receives progress messages from CopyStreams;
            // _builder is null here when no notification is shown.
            var serviceHandler = new ServiceHandler(_context, _builder, Looper.MainLooper, Id);

            try
            {
                var url = new Java.Net.URL(Url);

                var success = false;

                var downloaded = false;

                var failed = false;

                // Each pass is one connection attempt; the loop ends when an attempt finishes
                // without an IOException, on cancel, or on the Failed break below.
                while (!downloaded && !_cancel)
                {
                    try
                    {
                        var connection = url.OpenConnection();

                        if (connection != null)
                        {
                            if (failed)
                            {
                                // After a failed attempt, only bytes from _bytesReceived on are
                                // requested; for example, 40960 bytes already written sends
                                // "Range: bytes=40960-".
                                connection.SetRequestProperty("Range", $"bytes={_bytesReceived}-");
                            }

                            await connection.ConnectAsync();

                            // The file is appended to only when the server answered the range
                            // request with 206; a full answer rewrites it from the start.
                            var append = failed && (connection as Java.Net.HttpURLConnection)?.ResponseCode == Java.Net.HttpStatus.Partial;
                            if (!append)
                            {
                                _bytesReceived = 0;
                            }

                            // Length of this response as reported by the connection; a 0 becomes 1
                            // in the setter.
                            TotalBytesExpected = (float) connection.ContentLength;

                            using (Java.IO.InputStream iStream = new Java.IO.BufferedInputStream(connection.InputStream))
                            {
                                // With append true the bytes kept from earlier attempts stay and
                                // new ones follow them; otherwise the file is truncated.
                                using (Java.IO.FileOutputStream oStream = new Java.IO.FileOutputStream(DestinationPath, append))
                                {
                                    success = await CopyStreams(iStream, oStream, serviceHandler);
                                }
                            }
                        }
                    }
                    catch (Java.IO.IOException e)
                    {
                        // An IOException may come from missing storage access, so permission is
                        // requested from the current activity. A FileNotFoundException (an error
                        // status from the server, or a file that can't be opened) ends the download
                        // as Failed, as does an unreachable server before any byte arrived; other
                        // exceptions are retried.
                        if (ContextCompat.CheckSelfPermission(_context, Manifest.Permission.WriteExternalStorage) == Permission.Denied || ContextCompat.CheckSelfPermission(_context, Manifest.Permission.ReadExternalStorage) == Permission.Denied)
                        {
                            ActivityCompat.RequestPermissions(Platform.CurrentActivity, _permissions, StoragePermissionsRequestId);
                        }

                        if (e is Java.IO.FileNotFoundException ||
                            _bytesReceived == 0 && (e is Java.Net.UnknownHostException || e is Java.Net.ConnectException))
                        {
                            Status = DownloadFileStatus.Failed;
                            break;
                        }

                        // Waits a second before reconnecting; setting failed makes the next
                        // attempt send the Range header.
                        await Task.Delay(TimeSpan.FromSeconds(1));

                        failed = true;

                        continue;
                    }

                    // Reached after CopyStreams returns, and also when OpenConnection gives null,
                    // in which case success stays false.
                    downloaded = true;
                }

                // Only a copy that ended without cancel sets Downloaded; a failure leaves Status
                // Failed, and a cancel leaves the Cancelled set by CancelDownload.
                if (success)
                {
                    Status = DownloadFileStatus.Downloaded;
                }
            }
            finally
            {
                // Runs after success, failure or an exception, keeping the handler for five more
                // seconds before disposing it.
                await Task.Delay(TimeSpan.FromSeconds(5));
                serviceHandler.Dispose();
            }
        }

        /// <summary>
        /// Copies input to output in 8 KB chunks until end of stream, an
        /// ArrayIndexOutOfBoundsException or cancel, and returns false only when cancelled. While
        /// paused it reads nothing, waking each second and raising TotalBytesWritten so listeners
        /// keep getting updates.
        /// </summary>
        private async Task<bool> CopyStreams(Java.IO.InputStream inputStream, Java.IO.OutputStream outputStream, Handler serviceHandler)
        {
            var previousProgress = -1;

            var buffer = new byte[1024 * 8]; // 8KB buffer

            while (true)
            {
                if (_cancel)
                {
                    break;
                }

                if (_paused)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalBytesWritten)));
                }
                else
                {
                    try
                    {
                        var readCount = await inputStream.ReadAsync(buffer, 0, buffer.Length);

                        // A read count of 0 is taken as end of stream.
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

                if (_visibleDownloadNotification)
                {
                    // Uses the stored written and expected counts, for example 4096 of 16384 bytes
                    // gives 25. A message goes to the handler only when this integer rises, and
                    // previousProgress starting at -1 lets the first pass send one.
                    var currentPercent = (int)(TotalBytesWritten * 100 / TotalBytesExpected);

                    if (currentPercent > previousProgress)
                    {
                        var message = serviceHandler.ObtainMessage();
                        var bundle = new Bundle();
                        bundle.PutInt(DownloadManagerHelper.NotificationIdKey, Id);
                        bundle.PutInt(DownloadManagerHelper.NotificationProgressKey, currentPercent);
                        bundle.PutString(DownloadManagerHelper.NotificationFileNameKey, FileName);
                        message.Data = bundle;
                        serviceHandler.SendMessage(message);

                        previousProgress = currentPercent;
                    }
                }
            }

            await outputStream.FlushAsync();

            return !_cancel;
        }

        public void CancelDownload()
        {
            // The flag stops CopyStreams at its next pass and the retry loop at its next check;
            // the Cancelled status lets the manager drop this file from its queue.
            _cancel = true;
            Status = DownloadFileStatus.Cancelled;
        }

        public void PauseDownload()
        {
            // CopyStreams checks this flag on each pass, so the open connection is held while
            // paused rather than closed.
            _paused = true;
            Status = DownloadFileStatus.Paused;

            if (_visibleDownloadNotification)
            {
                var manager = _context.GetSystemService(Context.NotificationService) as NotificationManager;

                // Actions are cleared and rebuilt so the notification shows resume and cancel in
                // place of pause and cancel.
                _builder.MActions.Clear();
                _builder
                    .AddAction(NotificationIconResourceId, _downloadManagerResumeLabel, _resumePendingIntent)
                    .AddAction(NotificationIconResourceId, _downloadManagerCancelLabel, _cancelPendingIntent);

                manager?.Notify(Id, _builder.Build());
            }
        }

        public void ResumeDownload()
        {
            _paused = false;
            // The next pass of CopyStreams reads again from the same connection, and the
            // notification goes back to pause and cancel.
            Status = DownloadFileStatus.Resumed;

            if (_visibleDownloadNotification)
            {
                var manager = _context.GetSystemService(Context.NotificationService) as NotificationManager;

                _builder.MActions.Clear();
                _builder
                    .AddAction(NotificationIconResourceId, _downloadManagerPauseLabel, _pausePendingIntent)
                    .AddAction(NotificationIconResourceId, _downloadManagerCancelLabel, _cancelPendingIntent);

                manager?.Notify(Id, _builder.Build());
            }
        }
    }
}
