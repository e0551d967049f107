/*
 * Download helpers for updates: read a tag value for a URL, start downloads that report
 * DownloadBytesProgress, sum download sizes over document URLs, probe reachability, and fetch JSON
 * item lists or raw bytes. Every call is awaitable and takes a CancellationToken.
 */
using VelbeVik.Services.Download;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Update.Model;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Update.Interfaces
{
    public interface IDownloadUpdateHelper
    {
        Task<string> GetTagValue(string url, CancellationToken cancellationToken);

        Task<DownloadResult> CreateDownloadWithMediaTypeAsync(
            string urlToDownload, IProgress<DownloadBytesProgress> progressReporter, CancellationToken cancellationToken);

        Task<int> GetDocumentsDownloadContentSizeAsync(IEnumerable<string> documentsUrls, CancellationToken cancellationToken);

        /// <summary>
        /// The token is optional here and defaults to none, so a probe without one cannot be
        /// cancelled.
        /// </summary>
        Task<bool> CheckIfUrlIsReachable(string url, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Takes an IFileSystem and a partial file path along with the URL; automatic gzip
        /// decompression stays off unless the last argument is true.
        /// </summary>
        Task<string> CreatePartialDownload(
            IFileSystem fileSystem,
            string partialFilePath,
            string urlToDownload,
            IProgress<DownloadBytesProgress> progressReporter,
            CancellationToken cancellationToken,
            bool allowAutomaticGzipDecompression = false);

        /// <summary>
        /// T must be a reference type with a parameterless constructor, so list items can be
        /// created without knowing T's constructor; partialDownload is the same switch that
        /// DownloadServerDataAsync takes.
        /// </summary>
        Task<List<T>> GetItemsFromDownloadedJsonAsync<T>(
            string url,
            bool partialDownload,
            CancellationToken cancellationToken,
            IProgress<DownloadBytesProgress> progressReporter)
            where T : class, new();

        /// <summary>
        /// Returns raw bytes; as in the JSON call, progressReporter comes after the cancellation
        /// token here, unlike CreatePartialDownload.
        /// </summary>
        Task<byte[]> DownloadServerDataAsync(
            string url,
            bool partialDownload,
            CancellationToken cancellationToken,
            IProgress<DownloadBytesProgress> progressReporter);
    }
}
