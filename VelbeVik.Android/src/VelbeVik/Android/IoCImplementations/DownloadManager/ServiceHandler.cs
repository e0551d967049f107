/*
 * Updates a single download notification from messages posted to a Looper. Each message's data
 * carries an id, a progress percentage and a file name. Only messages whose id matches this
 * handler's notification id change the shared builder and re-post the notification, and a progress
 * of -1 marks a failure. Labels are localized once at construction, and disposing the handler
 * cancels the notification.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using VelbeVik.Services.Language;

namespace VelbeVik.Android.IoCImplementations.DownloadManager
{
    public class ServiceHandler : Handler
    {
        private readonly AndroidX.Core.App.NotificationCompat.Builder _builder;
        private readonly NotificationManager _notificationManager;
        private readonly int _notificationId;

        private string _downloadManagerDownloadFailedLabel;
        private string _downloadManagerDownloadingLabel;
        private string _downloadManagerDownloaded;
        
        /// <summary>
        /// Used by the Android runtime to wrap an existing Java handler; the builder, manager and
        /// labels stay unset.
        /// </summary>
        public ServiceHandler(System.IntPtr intPtr, global::Android.Runtime.JniHandleOwnership jniHandleOwnership) : base(intPtr, jniHandleOwnership)
        {
        }

        public ServiceHandler(Context currentContext, AndroidX.Core.App.NotificationCompat.Builder builder, Looper looper, int notificationId) : base(looper)
        {
            this._notificationId = notificationId;
            this._builder = builder;
            this._notificationManager = currentContext.GetSystemService(Context.NotificationService) as NotificationManager;

            this.InitializeTranslations();
        }

        private void InitializeTranslations()
        {
            this._downloadManagerDownloadFailedLabel = "DownloadManager_DownloadFailed".Localize();
            this._downloadManagerDownloadingLabel = "DownloadManager_DownloadingFile".Localize();
            this._downloadManagerDownloaded = "DownloadManager_Downloaded".Localize();
        }

        public override void HandleMessage(Message msg)
        {
            try
            {
                // A null Data makes the right side null, which never equals an int, so the message
                // is ignored.
                if (this._notificationId == msg.Data?.GetInt(DownloadManagerHelper.NotificationIdKey))
                {
                    int progress = msg.Data.GetInt(DownloadManagerHelper.NotificationProgressKey);
                    string fileName = msg.Data.GetString(DownloadManagerHelper.NotificationFileNameKey);

                    // A failed download becomes dismissible: no longer ongoing, and removed when
                    // tapped.
                    if (progress == -1)
                    {
                        this._builder.SetContentTitle(this._downloadManagerDownloadFailedLabel)
                            .SetContentText(fileName)
                            .SetAutoCancel(true)
                            .SetOngoing(false);
                    }
                    else
                    {
                        // For progress 40 and file "a.pdf", the title is the downloading label
                        // plus " a.pdf", the text is "40 % " plus the downloaded label, and the
                        // bar is determinate at 40 of 100.
                        this._builder.SetContentTitle(this._downloadManagerDownloadingLabel + " " + fileName)
                            .SetContentText($"{progress} % {this._downloadManagerDownloaded}")
                            .SetProgress(100, progress, false);
                    }

                    // Posting under the same id replaces the earlier notification instead of
                    // adding another.
                    this._notificationManager.Notify(this._notificationId, this._builder.Build());
                }
            }
            catch (System.Exception)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The notification is removed only on explicit disposal, not during finalization.
                this._notificationManager.Cancel(this._notificationId);
            }

            base.Dispose(disposing);
        }
    }
}
