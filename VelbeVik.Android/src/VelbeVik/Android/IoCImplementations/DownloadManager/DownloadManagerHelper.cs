/*
 * Shared keys for download actions and for the notification id, progress and file-name fields that
 * ServiceHandler reads from message data.
 */
namespace VelbeVik.Android.IoCImplementations.DownloadManager
{
    public static class DownloadManagerHelper
    {
        public const string OpenDownloadManagerKey = "DOWNLOADMANAGER";
        public const string PauseDownloadKey = "PAUSE";
        public const string ResumeDownloadKey = "RESUME";
        public const string CancelDownloadKey = "CANCEL";

        public const string NotificationIdKey = "ID";
        public const string NotificationProgressKey = "PROGRESS";
        public const string NotificationFileNameKey = "FILENAME";
    }
}
