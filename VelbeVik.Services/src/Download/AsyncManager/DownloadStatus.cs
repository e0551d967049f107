/*
 * States of a download, with several alias names.
 */
namespace VelbeVik.Services.Download.AsyncManager
{
    public enum DownloadStatus
    {
        NotStarted,
        InProgress,
        Canceled,
        Completed,
        Paused,
        Error,
        Waiting,
        Saved,
        /// <summary>
        /// The aliases share values: Pending equals NotStarted (0), WaitingToDownload equals
        /// Waiting (6), Downloading equals InProgress (1), Cancelled equals Canceled (2) and
        /// Complete equals Completed (3).
        /// </summary>
        Pending = NotStarted,
        WaitingToDownload = Waiting,
        Downloading = InProgress,
        Cancelled = Canceled,
        Complete = Completed
    }
}
