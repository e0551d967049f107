/*
 * A download manager for string items keyed by Guid that also exposes the id of the last download
 * started.
 */
namespace VelbeVik.Services.Download.AsyncManager
{
    using System;

    public interface IFileDownloadManager : IDownloadManager<string, Guid, FileDownloadInfo>
    {
        Guid LastStartedDownloadId { get; }
    }
}
