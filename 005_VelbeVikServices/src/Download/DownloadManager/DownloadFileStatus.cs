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

        FAILED
    }
}
