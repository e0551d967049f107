/*
 * Drives one download notification from messages posted to a Handler on a given looper. Each
 * message's data bundle carries an id, a progress value and a file name under the string keys
 * defined in the static helper class. A handler ignores messages whose id differs from its own. A
 * progress of -1 shows a dismissible failure; any other value shows a progress bar out of 100.
 * Disposing with disposing true removes the notification.
 */
using System;
using Android.App;
using Android.Support.V4.App;
using Android.Content;
using Android.OS;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using Plugin.CurrentActivity;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Java.Lang;
using Android.Graphics;
using Android.Content.Res;

namespace App1.IoCImplementations.DownloadManager
{
    public class ServiceHandler : Handler
    {
        private readonly NotificationCompat.Builder _builder;
        private readonly NotificationManager _notificationManager;
        private readonly int _notificationId;

        private string _downloadManagerDownloadFailedLabel;
        private string _downloadManagerDownloadingLabel;
        private string _downloadManagerDownloaded;

        /// <summary>
        /// Runtime binding constructor; it leaves the builder, manager and labels unset.
        /// </summary>
        public ServiceHandler(IntPtr intPtr, Android.Runtime.JniHandleOwnership jniHandleOwnership) : base(intPtr, jniHandleOwnership)
        {
        }

        public ServiceHandler(Context currentContext, NotificationCompat.Builder builder, Looper looper, int notificationId) : base(looper)
        {
            _notificationId = notificationId;
            _builder = builder;
            _notificationManager = currentContext.GetSystemService(Context.NotificationService) as NotificationManager;
            // Labels are localized once here, so later language changes do not affect this
            // handler.
            InitializeTranslations();
        }

        private void InitializeTranslations()
        {
            _downloadManagerDownloadFailedLabel = "DownloadManager_DownloadFailed".Localize();
            _downloadManagerDownloadingLabel = "DownloadManager_DownloadingFile".Localize();
            _downloadManagerDownloaded = "DownloadManager_Downloaded".Localize();
        }

        public override void HandleMessage(Message msg)
        {
            try
            {
                // Bundle.GetInt returns 0 when the key is absent, so a message without an id
                // matches only a handler whose id is 0.
                if (_notificationId == msg.Data.GetInt(DownloadManagerHelper.NotificationIdKey))
                {
                    var progress = msg.Data.GetInt(DownloadManagerHelper.NotificationProgressKey);
                    var fileName = msg.Data.GetString(DownloadManagerHelper.NotificationFileNameKey);

                    // -1 is the failure marker. For example, progress 42 gives the text "42 % "
                    // followed by the downloaded label, and a bar at 42 of 100.
                    if (progress == -1)
                    {
                        _builder.SetContentTitle(_downloadManagerDownloadFailedLabel)
                        .SetContentText(fileName).SetAutoCancel(true).SetOngoing(false);
                    }
                    else
                    {
                        _builder.SetContentTitle($"{_downloadManagerDownloadingLabel} {fileName}")
                        .SetContentText($"{progress} % {_downloadManagerDownloaded}").SetProgress(100, progress, false);
                    }

                    // Notifying with the same id replaces the shown notification instead of adding
                    // a new one.
                    _notificationManager.Notify(_notificationId, _builder.Build());
                }
            }
            catch (System.Exception)
            {

            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal cancels the notification; finalizer-driven disposal leaves
            // it.
            if (disposing)
                _notificationManager.Cancel(_notificationId);

            base.Dispose(disposing);
        }
    }

    public static class DownloadManagerHelper
    {
        public const string OpenDownloadManagerKey = "DOWNLOADMANAGER";

        public const string PauseDownloadKey = "PAUSE";
        public const string ResumeDownloadKey = "RESUME";
        public const string CancelDownloadKey = "CANCEL";

        /// <summary>
        /// The sender must fill the message bundle under these three keys for HandleMessage to read
        /// it.
        /// </summary>
        public const string NotificationIdKey = "ID";
        public const string NotificationProgressKey = "PROGRESS";
        public const string NotificationFileNameKey = "FILENAME";
    }
}
