/*
 * Lists the states of a file download; the mixed-case names are aliases sharing the upper-case
 * values, so Downloaded equals Completed and Error equals Failed.
 */
namespace VelbeVik.Services.Download.DownloadManager
{
    /// <summary>
    /// COMPLETED, CANCELED and FAILED are final states.
    /// </summary>
    public enum DownloadFileStatus
    {
        INITIALIZED,

        PENDING,

        RUNNING,

        PAUSED,

        COMPLETED,

        CANCELED,

        FAILED,
        Initialized = INITIALIZED,
        Running = RUNNING,
        Paused = PAUSED,
        Completed = COMPLETED,
        Downloaded = COMPLETED,
        Cancelled = CANCELED,
        Failed = FAILED,
        Error = FAILED,
        /// <summary>
        /// Resumed has RUNNING's value, so a resumed download reads back as Running and cannot be
        /// told apart from one never paused.
        /// </summary>
        Resumed = RUNNING
    }
}
