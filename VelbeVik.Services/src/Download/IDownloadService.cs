/*
 * HTTP access: typed and raw GETs, POSTs with parameters, JSON bodies or string content under
 * different authorization modes, header and size probes, and downloads of thumbnails, images and
 * document files. Every call takes a CancellationToken, and it is optional everywhere except in
 * GetAsByteArrayAsync. Several calls take a UrlType from the enum at the end of the file, and it
 * defaults to Relative wherever a default is given.
 */
namespace VelbeVik.Services.Download
{
    using Document;
    using Utilities.Http;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDownloadService
    {
        int DefaultTimeout { get; }

        Task<TResult> GetAsync<TResult>(string url, UrlType urlType = UrlType.Relative,
                                     CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// token is optional and defaults to null, in addition to the urlType default.
        /// </summary>
        Task<string> GetRawAsync(string url, string token = null, UrlType urlType = UrlType.Relative,
                                     CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns only a bool, not the response body.
        /// </summary>
        Task<bool> GetWithSpecifiedUserAgentAsync(string url, string userAgent,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This overload sends a sequence of Parameter values and takes no UrlType.
        /// </summary>
        Task<TResult> PostAsync<TResult>(string url, IEnumerable<Parameter> parameters,
                                      CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// authTokenFromBackup defaults to false, and bodyJson may be omitted, in which case it is
        /// null.
        /// </summary>
        Task<TResult> PostAsync<TResult>(string url, string bodyJson = null, bool authTokenFromBackup = false,
                                      UrlType urlType = UrlType.Relative,
                                      CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// A non-generic overload that returns no result.
        /// </summary>
        Task PostAsync(string url, string bodyJson = null, UrlType urlType = UrlType.Relative,
                                      CancellationToken cancellationToken = default(CancellationToken));


        Task<string> PostStringContentWithoutAuthAsync(string url, string content, string contentType, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Takes an explicit appAuthKey, while the WithoutAuth variant above takes no key.
        /// </summary>
        Task<string> PostStringContentAppAuthAsync(string url, string content, string contentType, string appAuthKey, CancellationToken cancellationToken = default(CancellationToken));

        Task<string> DownloadDocumentThumbnail(string documentId, string fileName, CancellationToken cancellationToken = default(CancellationToken));

        Task<string> DownloadImageFromUrl(string urlToDownload, string fileName, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns the combined size for all given URLs.
        /// </summary>
        /// <summary>
        /// The body of a GET as bytes; progress gets the bytes read so far.
        /// </summary>
        Task<byte[]> GetAsByteArrayAsync(string url, UrlType urlType, CancellationToken cancellationToken, System.IProgress<DownloadBytesProgress> progress = null);

        /// <summary>
        /// Returns one int for all the URLs, so the total is bounded by int.MaxValue
        /// (2,147,483,647).
        /// </summary>
        Task<int> GetDownloadContentSizeAsync(string[] urls, CancellationToken cancellationToken = default(CancellationToken));

        Task<string> GetHeaderValueAsync(string headerName, string url, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// The nullable int result lets the length come back as null.
        /// </summary>
        Task<int?> GetCompressedContentLengthAsync(string url, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// progressReporter has no default value, so every caller must pass it, either as a
        /// reporter or as null.
        /// </summary>
        Task<string> CreateDownloadDocumentFileAsync(string fileName, DocumentItem documentItem, System.IProgress<DownloadBytesProgress> progressReporter, CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// Chooses how a url is treated. Relative is 0, which makes it the enum's default value.
    /// </summary>
    public enum UrlType
    {
        Relative,
        Absolute,
        NoProxy
    }
}
