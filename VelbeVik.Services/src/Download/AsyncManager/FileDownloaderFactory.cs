/*
 * Builds HTTP file downloaders. Each one combines the per-download URI, target path and progress
 * sink with services injected once into the factory. Every CreateDownloader call returns a new
 * downloader; FileDownloadItem asks for one per run and disposes it when the run ends.
 */
using System;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.Services.Download.AsyncManager
{
    /// <summary>
    /// Factory for <see cref="HttpFileDownloader"/>.
    /// </summary>
    public class FileDownloaderFactory : IFileDownloaderFactory
    {
        /// <summary>
        /// These services are held for the factory's lifetime and passed unchanged to every
        /// downloader it creates.
        /// </summary>
        private readonly IPopupManager _popupManager;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IDownloadService _downloadService;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IAuthenticationManager _authenticationManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloaderFactory"/> class.
        /// </summary>
        /// <param name="urlGenerator">The URL generator.</param>
        /// <param name="downloadService">The download service.</param>
        /// <param name="authenticationManager">The authentication manager.</param>
        /// <param name="popupManager">The popup manager.</param>
        /// <param name="httpClientFactory">The HTTP client factory.</param>
        public FileDownloaderFactory(IUrlGenerator urlGenerator,
            IDownloadService downloadService,
            IAuthenticationManager authenticationManager,
            IPopupManager popupManager,
            IHttpClientFactory httpClientFactory)
        {
            _urlGenerator = urlGenerator;
            _popupManager = popupManager;
            _downloadService = downloadService;
            _httpClientFactory = httpClientFactory;
            _authenticationManager = authenticationManager;
        }

        /// <summary>
        /// Nothing is cached, so two calls with the same URI give two independent downloaders.
        /// </summary>
        public IHttpFileDownloader CreateDownloader(Uri uri, string filePath, IProgress<DownloadBytesProgress> progress)
        {
            return new HttpFileDownloader(
                uri,
                filePath,
                progress,
                _urlGenerator,
                _downloadService,
                _authenticationManager,
                _popupManager,
                _httpClientFactory);
        }
    }
}
