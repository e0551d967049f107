/*
 * Fetches server data over HTTP for the update process and converts failures into NetworkException
 * or DataDownloadException. A whole-file download first reads the response headers for the media
 * type, then lets the cross-platform download manager write the body to a temporary file, waits on
 * a linked cancellation token until the transfer ends, and loads the file into memory. A partial
 * download hands the work to PartialDownloadUtil and reads the resulting file. The JSON helper
 * builds on either path and retries parsing. URLs containing "news2" are reported and yield null
 * instead of an exception.
 */
using FileMode = VelbeVik.Services.FileSystem.FileMode;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Download;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Download.DownloadManager;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Network;
using VelbeVik.Services.Update.Interfaces;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities.Http;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace VelbeVik.Services.Update.Helpers
{
    public class DownloadUpdateHelper : IDownloadUpdateHelper
    {
        /// <summary>
        /// Header name that GetTagValue asks the download service for.
        /// </summary>
        public const string TagHeaderKey = "ETag";
        private readonly INetworkManager _networkManager;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IDownloadService _downloadService;
        private readonly IPathManager _pathManager;
        private readonly IFileSystem _fileSystem;

        public DownloadUpdateHelper(INetworkManager networkManager, IHttpClientFactory httpClientFactory, IDownloadService downloadService, IPathManager pathManager, IFileSystem fileSystem)
        {
            _networkManager = networkManager;
            _httpClientFactory = httpClientFactory;
            _downloadService = downloadService;
            _pathManager = pathManager;
            _fileSystem = fileSystem;
        }

        public Task<string> GetTagValue(string url, CancellationToken cancellationToken)
        {
            return _downloadService.GetHeaderValueAsync(TagHeaderKey, url, cancellationToken);
        }

        /// <summary>
        ///     Creates a download task which transfers bytes
        /// </summary>
        /// <param name="urlToDownload">The URL to download.</param>
        /// <param name="progressReporter">The progress reporter.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     Task Result byte[]
        /// </returns>
        /// <exception cref="System.Net.WebException">The System.Net.HttpRequestException should not occur after HttpClient.EnsureSuccessStatusCode()</exception>
        public async Task<byte[]> CreateDownloadAsync(string urlToDownload, IProgress<DownloadBytesProgress> progressReporter, CancellationToken cancellationToken)
        {
            // Returns null when the media-type download returns null, which happens for a failed
            // "news2" URL.
            var result = await CreateDownloadWithMediaTypeAsync(urlToDownload, progressReporter, cancellationToken);
            return result?.Content;
        }

        /// <summary>
        ///     Creates a download task which transfers bytes
        /// </summary>
        /// <param name="urlToDownload">The URL to download.</param>
        /// <param name="progressReporter">The progress reporter.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     Returns Task DownloadResult.
        /// </returns>
        /// <exception cref="System.Net.WebException">The System.Net.HttpRequestException should not occur after HttpClient.EnsureSuccessStatusCode()</exception>
        public async Task<DownloadResult> CreateDownloadWithMediaTypeAsync(string urlToDownload, IProgress<DownloadBytesProgress> progressReporter, CancellationToken cancellationToken)
        {
            var downloadCompleteSw = new Stopwatch();
            downloadCompleteSw.Start();

            // Set only by the PropertyChanged handler when the status becomes COMPLETED. It is
            // read after the wait to tell completion apart from cancellation, failure or lost
            // network.
            var success = false;

            // Cancelled by the caller's token or by the handler below on completion, failure,
            // cancel status or lost network. Cancelling it is the only thing that ends the
            // Task.Delay(-1) wait.
            var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // The target name is a new GUID under the partial-download folder, so separate calls
            // write to separate files. The finally block deletes the file.
            var putDataFile = CrossDownloadManager.Current.CreateDownloadFile(urlToDownload,
                Path.Combine(_pathManager.GetPartialDownloadPath(), Guid.NewGuid().ToString()));

            try
            {
                // Fails before any request is sent when the device reports no connection.
                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                using (var httpClient = _httpClientFactory.GetHttpClient())
                {
                    // DefaultTimeout is read as milliseconds and applies to this header request.
                    httpClient.Timeout = TimeSpan.FromMilliseconds(_downloadService.DefaultTimeout);

                    var req = new HttpRequestMessage(HttpMethod.Get, urlToDownload) { };
                    // ResponseHeadersRead returns once the headers arrive. The body of this
                    // response is not read here; the file bytes come from the download manager
                    // started below.
                    using (var response = await httpClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, linkedTokenSource.Token))
                    {
                        // A non-success status throws HttpRequestException, which the matching
                        // catch turns into null for news URLs or into DataDownloadException.
                        response.EnsureSuccessStatusCode();

                        var mediaType = response.Content.Headers.ContentType.MediaType;

                        // Null when the response has no Content-Disposition header or it carries
                        // no file name.
                        putDataFile.FileName = response.Content.Headers.ContentDisposition?.FileName;

                        // Runs on every property change of the download file. It reports the byte
                        // count, cancels the wait when the network drops, and settles the outcome
                        // on Status changes.
                        putDataFile.PropertyChanged += (sender, args) =>
                        {
                            var putData = sender as IDownloadFile;
                            if (putData == null) return;

                            // The written byte count is reported as an int.
                            var downloadedByteCount = (int)putData.TotalBytesWritten;

                            if (!_networkManager.IsConnected)
                            {
                                linkedTokenSource.Cancel();
                            }

                            if (progressReporter != null)
                            {
                                var progress = new DownloadBytesProgress(urlToDownload, downloadedByteCount);
                                progressReporter.Report(progress);
                            }

                            // Only a Status change settles the outcome. COMPLETED sets success
                            // before cancelling, so the code after the wait takes the read path.
                            // CANCELED and FAILED cancel without success and end at the
                            // WebException below.
                            if (args.PropertyName == "Status")
                            {
                                switch (putData.Status)
                                {
                                    case DownloadFileStatus.COMPLETED:
                                        success = true;
                                        linkedTokenSource.Cancel();
                                        break;
                                    case DownloadFileStatus.CANCELED:
                                    case DownloadFileStatus.FAILED:
                                        linkedTokenSource.Cancel();
                                        break;
                                }
                            }
                        };

                        // The handler is attached before Start, so updates raised after the
                        // transfer begins reach it.
                        CrossDownloadManager.Current.Start(putDataFile);

                        try
                        {
                            // A delay of -1 never ends by itself; the OperationCanceledException
                            // raised by the linked token is the normal way out.
                            await Task.Delay(-1, linkedTokenSource.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            //OK
                        }

                        // The caller cancelled before completion, so the transfer is aborted and
                        // an OperationCanceledException is thrown. It is not a
                        // TaskCanceledException, so none of the catch blocks below handle it.
                        if (!success && cancellationToken.IsCancellationRequested)
                        {
                            CrossDownloadManager.Current.Abort(putDataFile);
                            cancellationToken.ThrowIfCancellationRequested();
                        }

                        if (success)
                        {
                            // The whole downloaded file is copied into memory and returned with
                            // the media type from the header request. The temporary file is still
                            // deleted in finally.
                            using (FileStream filestream = File.OpenRead(putDataFile.DestinationPath))
                            {
                                using (var m = new MemoryStream())
                                {
                                    filestream.CopyTo(m);
                                    var content = m.ToArray();
                                    return new DownloadResult(content, mediaType);
                                }
                            }
                        }

                        // Reached after a FAILED or CANCELED status or a lost connection. The
                        // WebException catch below maps it to NetworkException when offline, to
                        // null for a news URL, or else to DataDownloadException.
                        throw new WebException("Unable to download file!");
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // HttpClient timeouts surface as TaskCanceledException. The order is: offline
                // gives NoInternetConnection, a token the caller did not cancel gives
                // TimeoutOccured, and otherwise the exception is rethrown.
                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                if (!cancellationToken.IsCancellationRequested)
                {
                    throw new NetworkException(ErrorSettings.TimeoutOccured);
                }

                throw;
            }
            catch (WebException we)
            {
                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                if (IsErrorOccursOnNewsDownload(urlToDownload))
                {
                    return null;
                }

                throw new DataDownloadException($"Unable to download data from {urlToDownload}", we);
            }
            catch (HttpRequestException hre)
            {
                // Unlike the WebException handler, the news check comes first here, so a news URL
                // returns null even when offline.
                if (IsErrorOccursOnNewsDownload(urlToDownload))
                {
                    return null;
                }

                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                throw new DataDownloadException($"Unable to download data from {urlToDownload}", hre);
            }
            finally
            {
                // Runs on every outcome, including success after the bytes were read, so no
                // temporary file is left behind.
                if (_fileSystem.FileExists(putDataFile.DestinationPath))
                {
                    _fileSystem.DeleteFile(putDataFile.DestinationPath);
                }

                downloadCompleteSw.Stop();
            }
        }

        /// <summary>
        /// Sends a HEAD request per URL and adds the size only for 302 Found responses, measured at
        /// the redirect target by the download service. Any other status adds 0. Example: three
        /// URLs where two redirect to files of 1000 and 2500 bytes and one answers 200 give 3500. A
        /// null list returns 0.
        /// </summary>
        public async Task<int> GetDocumentsDownloadContentSizeAsync(IEnumerable<string> documentsUrls, CancellationToken cancellationToken)
        {
            long totalDownloadSize = 0;

            if (documentsUrls == null)
            {
                return (int)totalDownloadSize;
            }

            try
            {
                foreach (string documentUrl in documentsUrls)
                {
                    using (HttpClient client = _httpClientFactory.GetHttpClient())
                    {
                        HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, documentUrl),
                            HttpCompletionOption.ResponseHeadersRead, cancellationToken);

                        if (response.StatusCode == HttpStatusCode.Found)
                        {
                            totalDownloadSize += await _downloadService.GetDownloadContentSizeAsync(new[] { response.Headers.Location.AbsoluteUri }, cancellationToken);
                        }
                    }
                }

                // The total is summed as long and narrowed to int on return.
                return (int)totalDownloadSize;
            }
            catch (WebException)
            {
                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                throw;
            }
            catch (HttpRequestException)
            {
                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                throw;
            }
            catch (TaskCanceledException)
            {
                // The timeout check comes before the network check here, so an offline failure the
                // caller did not cancel is reported as TimeoutOccured.
                if (!cancellationToken.IsCancellationRequested)
                {
                    throw new NetworkException(ErrorSettings.TimeoutOccured);
                }

                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                throw;
            }
        }

        /// <summary>
        /// The caller chooses the file system, while the path manager comes from Resolver rather
        /// than the injected field. DownloadServerDataAsync treats the string result as the
        /// downloaded file's path, with null or empty meaning failure.
        /// </summary>
        public Task<string> CreatePartialDownload(IFileSystem fileSystem, string partialFilePath, string urlToDownload, IProgress<DownloadBytesProgress> progressReporter, CancellationToken cancellationToken, bool allowAutomaticGzipDecompression = false)
        {
            var downloadRunner = new PartialDownloadUtil(_networkManager, _downloadService, fileSystem, Resolver.Resolve<IPathManager>(), partialFilePath, urlToDownload, progressReporter) { AllowAutomaticGzipDecompression = allowAutomaticGzipDecompression };
            return downloadRunner.StartPartialDownloadAsync(cancellationToken);
        }

        /// <summary>
        /// Sends a HEAD request with a fixed 7000 ms timeout and returns true only for a success
        /// status. Every exception is swallowed and yields false, including cancellation by the
        /// caller.
        /// </summary>
        public async Task<bool> CheckIfUrlIsReachable(string url, CancellationToken cancellationToken)
        {
            bool urlIsReachable = false;
            try
            {
                using (HttpClient client = _httpClientFactory.GetHttpClient())
                {
                    // set connection timeout to 7 seconds ~ same as android.
                    client.Timeout = TimeSpan.FromMilliseconds(7000);

                    var request = new HttpRequestMessage(HttpMethod.Head, url);

                    using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                    {
                        response.EnsureSuccessStatusCode();
                        urlIsReachable = true;
                    }
                }
            }
            catch (TaskCanceledException ex)
            {
                // when timeout occurs
                ex.GetBaseException();
            }
            catch (HttpRequestException ex)
            {
                ex.GetBaseException();
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
            }

            return urlIsReachable;
        }

        public async Task<List<T>> GetItemsFromDownloadedJsonAsync<T>(string url,
                                                                      bool partialDownload,
                                                                      CancellationToken cancellationToken,
                                                                      IProgress<DownloadBytesProgress> progressReporter)
                                                                      where T : class, new()
        {
            JsonException caughtJsonException = null;
            // Up to three attempts. Only a JsonException causes a retry, and each retry downloads
            // the data again. Other exceptions propagate at once.
            int triesCount = 3;

            while (triesCount > 0)
            {
                try
                {
                    var dataBytes = await DownloadServerDataAsync(url, partialDownload, cancellationToken, progressReporter);

                    // Null comes from a failed "news2" download and is returned without retrying.
                    if (dataBytes == null)
                    {
                        return null;
                    }

                    using (var ms = new MemoryStream(dataBytes))
                    {
                        var sr = new StreamReader(ms);
                        var jsonString = sr.ReadToEnd();
                        // The whole body is read as text and parsed as a JSON array of T.
                        return JsonConvert.DeserializeObject<List<T>>(jsonString);
                    }
                }
                catch (JsonException jsonException)
                {
                    caughtJsonException = jsonException;
                    LogHelper.UpdateSimpleLog("GetItemsFromDownloadedJson: Unable to deserialize json, Corrupted data bug? " + jsonException.Message);
                    LogHelper.UpdateSimpleLog("Trying again");
                }
                triesCount--;
            }
            // The loop can only fall through after three JsonExceptions, so the last one is
            // rethrown here.
            if (caughtJsonException != null)
            {
                throw caughtJsonException;
            }
            return null;
        }

        public async Task<byte[]> DownloadServerDataAsync(string url, bool partialDownload, CancellationToken cancellationToken, IProgress<DownloadBytesProgress> progressReporter)
        {
            if (partialDownload)
            {
                // The file name comes from the URL path. For example, /data/items.json becomes
                // partial_data_items_json, so the same path always maps to the same file in the
                // partial-download folder.
                var partialDownloadPath = Path.Combine(_pathManager.GetPartialDownloadPath(), StringGuidStreamAndJsonHelper.GetPartialFileName(new Uri(url)));

                var downloadedFilePath = await CreatePartialDownload(_fileSystem, partialDownloadPath, url, progressReporter, cancellationToken);

                // A null or empty path from the partial download counts as failure.
                if (string.IsNullOrEmpty(downloadedFilePath))
                {
                    throw new Exception("downloadHelper.CreatePartialDownloadTask returns false");
                }

                // The file is read fully into memory and is not deleted here.
                using (Stream fileStream = _fileSystem.GetFile(downloadedFilePath, FileMode.Open, AccessType.Read))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        await fileStream.CopyToAsync(memoryStream);
                        return memoryStream.ToArray();
                    }
                }
            }

            return await CreateDownloadAsync(url, progressReporter, cancellationToken);
        }

        //do not show the error for now, some news id 2019/022 is missing on server but its detail is in db, so gets detail and try to 
        //download the image for news (which is not in server) and gives error.
        private static bool IsErrorOccursOnNewsDownload(string url)
        {
            // A plain, case-sensitive substring match anywhere in the URL. For a match, an error
            // report is sent and true tells the caller to return null instead of throwing.
            if (!url.Contains("news2"))
            {
                return false;
            }

            DRAVEVIO.DRASALIN.Common.Gateways.ErrorSenderGateway.Send(new DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing.ErrorTrackData(
                     DRAVEVIO.DRASALIN.Common.Gateways.NetworkManagerGateway.GetVersion(),
                     DRAVEVIO.DRASALIN.Common.Gateways.NetworkManagerGateway.GetApplicationId(),
                     $"News download error - Unable to download data from {url}",
                     DRAVEVIO.DRASALIN.Common.Gateways.NetworkManagerGateway.GetCountryCode(),
                     DRAVEVIO.DRASALIN.Common.Gateways.NetworkManagerGateway.GetLanguageCode(),
                     DRAVEVIO.DRASALIN.Common.Gateways.NetworkManagerGateway.GetOsVersion(),
                     DRAVEVIO.DRASALIN.Common.Gateways.NetworkManagerGateway.GetDeviceModel(),
                     DRAVEVIO.DRASALIN.Common.Gateways.NetworkManagerGateway.GetDeviceManufacturer()));

            return true;
        }
    }
}
