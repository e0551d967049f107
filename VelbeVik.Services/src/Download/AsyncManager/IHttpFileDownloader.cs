/*
 * One file download that starts asynchronously with an optional cancellation token, can be paused
 * and resumed, and must be disposed.
 */
namespace VelbeVik.Services.Download.AsyncManager
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IHttpFileDownloader : IDisposable
    {
        Task StartDownloadAsync(CancellationToken ct = default(CancellationToken));

        void ResumeDownload();
        void PauseDownload();
    }
}
