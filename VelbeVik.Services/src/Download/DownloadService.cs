/*
 * Sends the app's HTTP calls to the server and saves what comes back. Each public method resolves
 * its address through Address, gets a client from the factory with the right token (the user's by
 * default, a backup token, an app key, or none), and disposes that client when the call ends. Text
 * answers go through ReadAsync, which throws on a failed status and disposes the response, and
 * then through Deserialize. Byte and file downloads stream the body through CopyAsync, which
 * reports progress for each chunk. The lazily held services are created only when a call first
 * reads their Value, so constructing this class does not touch them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.Services.Download
{
    /// <summary>
    /// The REST client of the server calls: JSON through Newtonsoft, the user's token as the "basic"
    /// authorization header (HttpClientFactory), and a failed status as HttpRequestException. A
    /// relative address is put on the base of UrlGenerator; an address that is already absolute is
    /// used as given, whatever its UrlType.
    /// </summary>
    public class DownloadService : IDownloadService
    {
        /// <summary>
        /// GetHttpClient is called once per request, given the token to send (or null) and, for one
        /// call, a user agent.
        /// </summary>
        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Each Lazy is read through .Value only inside request methods, so the first call that
        /// needs the service is what creates it.
        /// </summary>
        private readonly Lazy<IUrlGenerator> _urlGenerator;
        private readonly Lazy<IAuthenticationManager> _authenticationManager;
        private readonly Lazy<IPathManager> _pathManager;
        private readonly Lazy<IUnitOfWorkFactory> _unitOfWorkFactory;

        /// <summary>
        /// The other services are taken on first use: the URL generator and the authentication
        /// manager read the database, which may not be ready when this service is made.
        /// </summary>
        public DownloadService(IHttpClientFactory httpClientFactory, Lazy<IUrlGenerator> urlGenerator, Lazy<IAuthenticationManager> authenticationManager,
            Lazy<IPathManager> pathManager, Lazy<IUnitOfWorkFactory> unitOfWorkFactory)
        {
            _httpClientFactory = httpClientFactory;
            _urlGenerator = urlGenerator;
            _authenticationManager = authenticationManager;
            _pathManager = pathManager;
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public int DefaultTimeout => _httpClientFactory.DefaultTimeout;

        /// <summary>
        /// GetRawAsync receives a null token here, so the user's token is always fetched. An empty
        /// reply body gives default(TResult), for example null for a List.
        /// </summary>
        public async Task<TResult> GetAsync<TResult>(string url, UrlType urlType = UrlType.Relative, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Deserialize<TResult>(await GetRawAsync(url, null, urlType, cancellationToken));
        }

        public async Task<string> GetRawAsync(string url, string token = null, UrlType urlType = UrlType.Relative, CancellationToken cancellationToken = default(CancellationToken))
        {
            // An explicit token takes precedence. The user's token is only requested when none is
            // passed, so a caller with its own token never reaches the authentication manager.
            using (var client = _httpClientFactory.GetHttpClient(token ?? await UserToken()))
            {
                // ReadAsync checks the status and disposes the response after reading it, so the
                // body is fully read before the client is disposed.
                return await ReadAsync(await client.GetAsync(Address(url, urlType), cancellationToken));
            }
        }

        /// <summary>
        /// Returns the status instead of throwing: a non-success answer gives false, while a
        /// network failure or cancellation still throws from GetAsync.
        /// </summary>
        public async Task<bool> GetWithSpecifiedUserAgentAsync(string url, string userAgent, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var client = _httpClientFactory.GetHttpClient(null, userAgent))
            using (var response = await client.GetAsync(Address(url, UrlType.Relative), cancellationToken))
            {
                return response.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Query-string parameters go into the address, URL segments replace their {name}, headers
        /// into the request; body parameters are sent as a form, JSON-body ones as one JSON object.
        /// </summary>
        public async Task<TResult> PostAsync<TResult>(string url, IEnumerable<Parameter> parameters, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null parameter list counts as empty. The list is materialised once because it is
            // filtered several times below.
            var list = (parameters ?? Enumerable.Empty<Parameter>()).ToList();
            foreach (var segment in list.Where(p => p.Type == ParameterType.UrlSegment))
            {
                // Segments are filled in before the query string is added and before Address runs.
                // For example, "items/{id}" with id "a b" becomes "items/a%20b". A placeholder
                // with no matching parameter stays in the address literally.
                url = url.Replace("{" + segment.Name + "}", Uri.EscapeDataString(segment.Value?.ToString() ?? string.Empty));
            }
            var query = list.Where(p => p.Type == ParameterType.Querystring).Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString(p.Value?.ToString() ?? string.Empty)).ToList();
            if (query.Any())
            {
                // Uses "&" when the address already has a query, so "list?x=1" with p=2 becomes
                // "list?x=1&p=2"; otherwise it starts a new query with "?".
                url += (url.Contains("?") ? "&" : "?") + string.Join("&", query);
            }

            var request = new HttpRequestMessage(HttpMethod.Post, Address(url, UrlType.Relative));
            foreach (var header in list.Where(p => p.Type == ParameterType.HttpHeader))
            {
                // TryAddWithoutValidation returns false rather than throwing for a header that
                // cannot sit on the request itself, such as Content-Type, so that header is
                // dropped without notice.
                request.Headers.TryAddWithoutValidation(header.Name, header.Value?.ToString());
            }
            var json = list.Where(p => p.Type == ParameterType.JsonBody).ToList();
            // A single JSON-body parameter switches the whole body to JSON, and request-body
            // parameters are then ignored. Otherwise the form holds only the request-body
            // parameters and is empty when there are none. Two JSON-body parameters with the same
            // name make ToDictionary throw ArgumentException.
            request.Content = json.Any()
                ? new StringContent(JsonConvert.SerializeObject(json.ToDictionary(p => p.Name, p => p.Value)), Encoding.UTF8, "application/json")
                : new FormUrlEncodedContent(list.Where(p => p.Type == ParameterType.RequestBody).Select(p => new KeyValuePair<string, string>(p.Name, p.Value?.ToString())));

            using (var client = _httpClientFactory.GetHttpClient(await UserToken()))
            {
                return Deserialize<TResult>(await ReadAsync(await client.SendAsync(request, cancellationToken)));
            }
        }

        public async Task<TResult> PostAsync<TResult>(string url, string bodyJson = null, bool authTokenFromBackup = false, UrlType urlType = UrlType.Relative,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The backup token is read from the client settings of the update copy of the
            // database, not from the authentication manager.
            var token = authTokenFromBackup ? BackupToken() : await UserToken();
            // A null body is sent as an empty body typed application/json. An empty reply gives
            // default(TResult).
            return Deserialize<TResult>(await PostStringAsync(url, urlType, bodyJson ?? string.Empty, "application/json", token, cancellationToken));
        }

        public async Task PostAsync(string url, string bodyJson = null, UrlType urlType = UrlType.Relative, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The reply is read and its status checked, but its text is discarded.
            await PostStringAsync(url, urlType, bodyJson ?? string.Empty, "application/json", await UserToken(), cancellationToken);
        }

        public Task<string> PostStringContentWithoutAuthAsync(string url, string content, string contentType, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Passes a null token to the client factory.
            return PostStringAsync(url, UrlType.Relative, content, contentType, null, cancellationToken);
        }

        public Task<string> PostStringContentAppAuthAsync(string url, string content, string contentType, string appAuthKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The app key is passed in the slot the user token would otherwise use.
            return PostStringAsync(url, UrlType.Relative, content, contentType, appAuthKey, cancellationToken);
        }

        /// <summary>
        /// The thumbnail of a library document, kept under the PDF thumbnails folder; a file that
        /// is already there is not fetched again.
        /// </summary>
        public async Task<string> DownloadDocumentThumbnail(string documentId, string fileName, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The existence check uses only fileName, so the name must be unique per document.
            // documentId matters only when the file is missing.
            var path = Path.Combine(_pathManager.Value.GetPdfThumbnailsPath(), fileName);
            if (!File.Exists(path))
            {
                // The thumbnail address is treated as absolute. It is fetched with the user's
                // token and reports no progress.
                await SaveAsync(_urlGenerator.Value.GetDocumentThumbnailUrl(documentId), path, null, cancellationToken);
            }
            return path;
        }

        /// <summary>
        /// Stores the image among the offline images as the file name plus the extension of the
        /// address (".png" when it has none), so that it is found by that name as its image id.
        /// </summary>
        public async Task<string> DownloadImageFromUrl(string urlToDownload, string fileName, CancellationToken cancellationToken = default(CancellationToken))
        {
            // new Uri throws UriFormatException for a relative or malformed address, so this
            // method needs an absolute one. The extension comes from the path alone: a path of
            // /img/a.jpg with query ?w=10 gives ".jpg", and a path of /img/a gives "".
            var extension = Path.GetExtension(new Uri(urlToDownload).AbsolutePath);
            var path = Path.Combine(_pathManager.Value.GetOfflineImagesPath(), fileName + (string.IsNullOrEmpty(extension) ? ".png" : extension));
            // Unlike the thumbnail, the image is downloaded and overwritten on every call.
            await SaveAsync(urlToDownload, path, null, cancellationToken);
            return path;
        }

        public async Task<byte[]> GetAsByteArrayAsync(string url, UrlType urlType, CancellationToken cancellationToken, IProgress<DownloadBytesProgress> progress = null)
        {
            // ResponseHeadersRead returns as soon as the headers arrive, so CopyAsync can read the
            // body in chunks and report progress as it goes.
            using (var client = _httpClientFactory.GetHttpClient(await UserToken()))
            using (var response = await client.GetAsync(Address(url, urlType), HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            using (var bytes = new MemoryStream())
            {
                await CopyAsync(response, bytes, url, progress, cancellationToken);
                // The whole body is held in memory before it is returned.
                return bytes.ToArray();
            }
        }

        /// <summary>
        /// The sum of the Content-Length that a HEAD request gives for each address (0 for one that
        /// gives none).
        /// </summary>
        public async Task<int> GetDownloadContentSizeAsync(string[] urls, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The lengths are summed into an int, each cast from a long. An empty array gives 0.
            // For example, answers of 1200 bytes and no length give 1200. The HEAD requests run
            // one after another, and any failed status aborts the sum with HttpRequestException.
            int size = 0;
            foreach (var url in urls)
            {
                size += (int)((await HeadAsync(url, cancellationToken)).Content.Headers.ContentLength ?? 0);
            }
            return size;
        }

        public async Task<string> GetHeaderValueAsync(string headerName, string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Checks the response headers first and then the content headers, because HttpClient
            // keeps headers such as Content-Length or Last-Modified among the content headers.
            // Multiple values are joined with commas, and a missing header gives null.
            var response = await HeadAsync(url, cancellationToken);
            return response.Headers.TryGetValues(headerName, out var values) || response.Content.Headers.TryGetValues(headerName, out values)
                ? string.Join(",", values)
                : null;
        }

        /// <summary>
        /// The length of the body as sent when the request accepts gzip.
        /// </summary>
        public async Task<int?> GetCompressedContentLengthAsync(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Sent without a token, and the status is not checked, so a failed HEAD still returns
            // whatever Content-Length it carries. A missing length gives null.
            using (var client = _httpClientFactory.GetHttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Head, Address(url, UrlType.Relative));
                request.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                var length = (await client.SendAsync(request, cancellationToken)).Content.Headers.ContentLength;
                return (int?)length;
            }
        }

        /// <summary>
        /// Fetches the document through the library's signing address (the unsigned address in
        /// the UnsignedUrl header, the user's token; the answer redirects to the file) into the
        /// offline documents folder, as the file name plus the extension of the sent file name or
        /// of the document.
        /// </summary>
        public async Task<string> CreateDownloadDocumentFileAsync(string fileName, DocumentItem documentItem, IProgress<DownloadBytesProgress> progressReporter,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HttpRequestMessage(HttpMethod.Get, _urlGenerator.Value.DravevioLibraryUrlSigningUrl);
            request.Headers.Add("UnsignedUrl", _urlGenerator.Value.GetDocumentDownloadUrl(documentItem));
            using (var client = _httpClientFactory.GetHttpClient(await UserToken()))
            using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                // The status is checked before any file is created, so a failed answer leaves
                // nothing on disk.
                response.EnsureSuccessStatusCode();
                // Quotes are trimmed from the name the server sends. Without Content-Disposition,
                // sentName is null and Path.GetExtension(null) returns null, so the fallback below
                // is used.
                var sentName = response.Content.Headers.ContentDisposition?.FileName?.Trim('"');
                var extension = Path.GetExtension(sentName);
                if (string.IsNullOrEmpty(extension))
                {
                    // Handles a FileExtension with or without a leading dot: "docx" and ".docx"
                    // both give ".docx", and a null extension gives ".pdf".
                    extension = "." + (documentItem.FileExtension ?? "pdf").TrimStart('.');
                }
                var path = Path.Combine(_pathManager.Value.GetOfflineDocumentsPath(), fileName + extension);
                // Creates the offline documents folder if it is missing. File.Create then
                // overwrites any earlier file with the same name.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var file = File.Create(path))
                {
                    await CopyAsync(response, file, request.RequestUri.AbsoluteUri, progressReporter, cancellationToken);
                }
                return path;
            }
        }

        private string Address(string url, UrlType urlType)
        {
            // A string that Uri.IsWellFormedUriString accepts as absolute is returned unchanged.
            // Anything else, including a malformed absolute address, goes to CreatePath with the
            // given UrlType.
            return Uri.IsWellFormedUriString(url, UriKind.Absolute) ? url : _urlGenerator.Value.CreatePath(url, urlType);
        }

        private async Task<string> UserToken()
        {
            // The token is requested again for every call; nothing is cached in this class.
            return await _authenticationManager.Value.GetValidUserAuthenticationToken();
        }

        private string BackupToken()
        {
            // The unit of work is disposed as soon as the setting is read.
            using (var uow = _unitOfWorkFactory.Value.CreateForUpdateCopy())
            {
                return new ClientSettingsRepository(uow).GetString(ClientSettingType.ClientAuthenticationToken);
            }
        }

        /// <summary>
        /// The common path for every string POST. Replacing ContentType swaps out the text/plain
        /// header that StringContent sets, so any media type such as "text/xml" can be sent,
        /// without a charset parameter. A null type falls back to JSON.
        /// </summary>
        private async Task<string> PostStringAsync(string url, UrlType urlType, string content, string contentType, string token, CancellationToken cancellationToken)
        {
            using (var client = _httpClientFactory.GetHttpClient(token))
            {
                var body = new StringContent(content ?? string.Empty, Encoding.UTF8);
                body.Headers.ContentType = new MediaTypeHeaderValue(contentType ?? "application/json");
                return await ReadAsync(await client.PostAsync(Address(url, urlType), body, cancellationToken));
            }
        }

        private async Task<HttpResponseMessage> HeadAsync(string url, CancellationToken cancellationToken)
        {
            using (var client = _httpClientFactory.GetHttpClient())
            {
                // Sends no token. A failed status throws before the response is returned, and
                // callers read only its headers.
                var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, Address(url, UrlType.Relative)), cancellationToken);
                response.EnsureSuccessStatusCode();
                return response;
            }
        }

        private async Task SaveAsync(string url, string path, IProgress<DownloadBytesProgress> progress, CancellationToken cancellationToken)
        {
            // The body is fully downloaded into memory before the folder is made and the file is
            // written, so a failed download leaves no file.
            var bytes = await GetAsByteArrayAsync(url, UrlType.Absolute, cancellationToken, progress);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        private static async Task CopyAsync(HttpResponseMessage response, Stream target, string url, IProgress<DownloadBytesProgress> progress, CancellationToken cancellationToken)
        {
            response.EnsureSuccessStatusCode();
            // total is 0 when the server sends no Content-Length, so a progress listener must
            // allow received to exceed total.
            var total = response.Content.Headers.ContentLength ?? 0;
            var buffer = new byte[81920];
            int read, received = 0;
            using (var source = await response.Content.ReadAsStreamAsync())
            {
                // Each read fills at most 81920 bytes and each chunk triggers one report. A
                // 200000-byte body therefore gives at least three reports, the last one 200000 of
                // 200000. Cancellation is honoured by each read and write.
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                {
                    await target.WriteAsync(buffer, 0, read, cancellationToken);
                    received += read;
                    progress?.Report(new DownloadBytesProgress(url, received, total));
                }
            }
        }

        private static async Task<string> ReadAsync(HttpResponseMessage response)
        {
            // Takes ownership of the response and disposes it even when the status check throws.
            using (response)
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// An empty body gives the type's default.
        /// </summary>
        private static TResult Deserialize<TResult>(string json)
        {
            // A body of only whitespace also counts as empty: "" or " " gives null for a class and
            // 0 for an int.
            return string.IsNullOrWhiteSpace(json) ? default(TResult) : JsonConvert.DeserializeObject<TResult>(json);
        }
    }
}
