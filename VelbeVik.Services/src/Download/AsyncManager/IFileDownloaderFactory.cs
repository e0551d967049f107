/*
 * Builds an IHttpFileDownloader for one Uri, one target file path and one progress reporter.
 */
namespace VelbeVik.Services.Download.AsyncManager
{
    using System;

    public interface IFileDownloaderFactory
    {
        IHttpFileDownloader CreateDownloader(Uri uri, string filePath, IProgress<DownloadBytesProgress> progress);
    }
}
