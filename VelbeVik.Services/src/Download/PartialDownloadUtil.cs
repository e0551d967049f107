/*
 * Downloads one URL to a file through the platform download manager, reusing an earlier finished
 * copy when its size matches the size reported by the server. File names are derived from the
 * input path: data is written to the input path or to a "gzip_" sibling, and a finished file is
 * moved to a "completed_" prefixed name, which is the name returned. Sizes come from
 * IDownloadService, and a compressed length is requested only when AllowAutomaticGzipDecompression
 * is set. If the first attempt throws PartialDownloadResumeException, partial files are deleted
 * and the download is tried once more.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Download.DownloadManager;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Network;

namespace VelbeVik.Services.Download
{
    /// <summary>
    /// Caught by StartPartialDownloadAsync, which responds by deleting partial files and starting
    /// over.
    /// </summary>
    public class PartialDownloadResumeException : Exception
    {
        public PartialDownloadResumeException(string message)
            : base(message)
        {
        }
    }

    public class PartialDownloadUtil
    {
        private readonly IDownloadService _downloadService;
        private readonly IFileSystem _fileSystem;
        private readonly string _inputFileName;
        private readonly INetworkManager _networkManager;
        private readonly IPathManager _pathManager;
        private readonly IProgress<DownloadBytesProgress> _progressReporter;
        private readonly string _urlToDownload;

        /// <summary>
        /// Set during one download and read by later steps of it, so concurrent calls on a single
        /// instance would overwrite each other's values.
        /// </summary>
        private bool _isFileCompressed;
        private string _outputFileName;

        private int _totalBytesToDownload;

        public PartialDownloadUtil(
            INetworkManager networkManager,
            IDownloadService downloadService,
            IFileSystem fileSystem,
            IPathManager pathManager,
            string inputFilePath,
            string urlToDownload,
            IProgress<DownloadBytesProgress> progressReporter)
        {
            _networkManager = networkManager;
            _downloadService = downloadService;
            _fileSystem = fileSystem;
            _pathManager = pathManager;
            _inputFileName = inputFilePath;
            _urlToDownload = urlToDownload;
            _progressReporter = progressReporter;
        }

        /// <summary>
        /// When true, a compressed length is requested, and the download may go to the "gzip_"
        /// file.
        /// </summary>
        public bool AllowAutomaticGzipDecompression { get; set; }

        public async Task<string> StartPartialDownloadAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await DoDownloadAsync(cancellationToken);
            }
            catch (PartialDownloadResumeException)
            {
                // clean up previous attempts
                if (_fileSystem.FileExists(_inputFileName))
                {
                    // Only the partial input and "gzip_" files are deleted. "completed_" files
                    // remain, so the retry can still reuse a finished copy.
                    _fileSystem.DeleteFile(_inputFileName); // delete destination file
                }

                if (_fileSystem.FileExists(GetGzipFilePath(_inputFileName)))
                {
                    _fileSystem.DeleteFile(GetGzipFilePath(_inputFileName)); // delete destination file
                }

                // Any exception from this second attempt propagates to the caller.
                return await DoDownloadAsync(cancellationToken);
            }
        }

        private async Task<string> DoDownloadAsync(CancellationToken cancellationToken)
        {
            var receivedBytes = 0;

            var sw = new Stopwatch();
            sw.Start();

            // The linked source lets either the caller's token or this method's own Cancel calls
            // end the wait below.
            var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                if (!_networkManager.IsConnected)
                {
                    // The connection is checked before any size request is made.
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                var uncompressedBytesToDownload =
                    await _downloadService.GetDownloadContentSizeAsync(new[] {_urlToDownload}, cancellationToken);

                int? compressedBytesToDownload = default(int?);

                if (AllowAutomaticGzipDecompression)
                {
                    compressedBytesToDownload = await _downloadService.GetCompressedContentLengthAsync(_urlToDownload, cancellationToken);
                }

                // With a compressed length of 400 and an uncompressed length of 1000, progress is
                // measured against 400; with no compressed length it is measured against 1000.
                _totalBytesToDownload = compressedBytesToDownload ?? uncompressedBytesToDownload;

                if (IsDownloadAlreadyCompleted(uncompressedBytesToDownload, compressedBytesToDownload))
                {
                    // IsDownloadAlreadyCompleted has already set _outputFileName to the matching
                    // "completed_" path.
                    return _outputFileName;
                }

                // Decides between the plain and "gzip_" target before the platform file is created
                // with that name.
                DetectCompressionAndFileNames(compressedBytesToDownload);

                var file = CrossDownloadManager.Current.CreateDownloadFile(_urlToDownload, _outputFileName, false);
                // Runs on every property change. It cancels the wait if the connection is lost,
                // reports bytes written so far, and checks for terminal states only on Status
                // changes.
                file.PropertyChanged += (sender, args) =>
                {
                    if (!_networkManager.IsConnected)
                    {
                        cancellationTokenSource.Cancel();
                    }

                    var downloadFile = sender as IDownloadFile;

                    if (downloadFile == null)
                    {
                        return;
                    }

                    receivedBytes = (int) downloadFile.TotalBytesWritten;
                    _progressReporter?.Report(new DownloadBytesProgress(_urlToDownload, receivedBytes,
                        _totalBytesToDownload));

                    if (args.PropertyName != nameof(IDownloadFile.Status))
                    {
                        return;
                    }

                    switch (file.Status)
                    {
                        case DownloadFileStatus.COMPLETED:
                            // Completion, cancellation and failure all end the wait the same way.
                            // The code after the wait then marks the file as completed only when
                            // the status is COMPLETED.
                            cancellationTokenSource.Cancel();
                            break;
                        case DownloadFileStatus.CANCELED:
                        case DownloadFileStatus.FAILED:
                            cancellationTokenSource.Cancel();
                            break;
                    }
                };
                CrossDownloadManager.Current.Start(file);
                try
                {
                    // Waits with no time limit; the wait ends only when the linked token is
                    // cancelled by the handler or the caller.
                    await Task.Delay(Timeout.Infinite, cancellationTokenSource.Token);
                }
                catch (OperationCanceledException oce)
                {
                    // The status is captured before Abort, so the check below sees the status that
                    // ended the wait.
                    var finalStatus = file.Status;
                    CrossDownloadManager.Current.Abort(file);

                    // Checks are made in order: lost connection first, then caller cancellation,
                    // which rethrows OperationCanceledException, then any status other than
                    // COMPLETED.
                    if (!_networkManager.IsConnected)
                    {
                        throw new NetworkException(ErrorSettings.NoInternetConnection);
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    if (finalStatus != DownloadFileStatus.COMPLETED)
                    {
                        throw new DataDownloadException("Unable to download data from " + _urlToDownload, oce);
                    }
                }

                // Reached only when the status was COMPLETED.
                MarkOutputFileAsCompleted();

                return _outputFileName;
            }
            catch (WebException wex)
            {
                // Network-level failures become NetworkException when offline and
                // DataDownloadException otherwise, with the original kept as the inner exception.
                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                throw new DataDownloadException("Unable to download data from " + _urlToDownload, wex);
            }
            catch (HttpRequestException hex)
            {
                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }

                throw new DataDownloadException("Unable to download data from " + _urlToDownload, hex);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                sw.Stop();
            }
        }

        /// <summary>
        /// The "completed_gzip_" file is checked first and the plain "completed_" file second, so
        /// when both exist the plain file's result wins. For example, a 1000-byte plain file with
        /// an uncompressed size of 1000 returns true. On a mismatch, the bytes already on disk are
        /// reported as progress. The fields set here are replaced by DetectCompressionAndFileNames
        /// when the method returns false.
        /// </summary>
        private bool IsDownloadAlreadyCompleted(int uncompressedBytesToDownload, int? compressedBytesToDownload)
        {
            var matchFilesSizes = false;
            if (_fileSystem.FileExists(GetCompletedFilePath(_inputFileName, true)))
            {
                _isFileCompressed = true;
                _outputFileName = GetCompletedFilePath(_inputFileName, true);
                var actualBytes = (int) _fileSystem.GetFileSize(_outputFileName);
                // With no compressed length, the int-to-null comparison is false, so a compressed
                // copy never matches.
                matchFilesSizes = actualBytes == compressedBytesToDownload;
                if (!matchFilesSizes
                    && compressedBytesToDownload != null
                    && compressedBytesToDownload > 0)
                {
                    _progressReporter?.Report(new DownloadBytesProgress(_urlToDownload, actualBytes,
                        _totalBytesToDownload));
                }
            }

            if (_fileSystem.FileExists(GetCompletedFilePath(_inputFileName, false)))
            {
                _isFileCompressed = false;
                _outputFileName = GetCompletedFilePath(_inputFileName, false);
                var actualBytes = (int) _fileSystem.GetFileSize(_outputFileName);
                matchFilesSizes = actualBytes == uncompressedBytesToDownload;
                if (!matchFilesSizes && uncompressedBytesToDownload > 0)
                {
                    _progressReporter?.Report(new DownloadBytesProgress(_urlToDownload, actualBytes,
                        _totalBytesToDownload));
                }
            }

            if (matchFilesSizes)
            {
                // A match is reported as complete progress, total over total.
                _progressReporter?.Report(new DownloadBytesProgress(_urlToDownload, _totalBytesToDownload,
                    _totalBytesToDownload));
            }

            return matchFilesSizes;
        }

        private void DetectCompressionAndFileNames(int? compressedBytesToDownload)
        {
            // When a compressed length is known, an existing plain input file is still written to
            // uncompressed; otherwise the download goes to the "gzip_" file.
            if (compressedBytesToDownload != null && compressedBytesToDownload != 0)
            {
                if (_fileSystem.FileExists(_inputFileName))
                {
                    _isFileCompressed = false;
                    _outputFileName = _inputFileName;
                }
                else
                {
                    _isFileCompressed = true;
                    _outputFileName = GetGzipFilePath(_inputFileName);
                }
            }
            else
            {
                if (_fileSystem.FileExists(GetGzipFilePath(_inputFileName)))
                {
                    // Without a compressed length, a stale "gzip_" file is removed, and the plain
                    // input path is used.
                    _fileSystem.DeleteFile(GetGzipFilePath(_inputFileName));
                }

                _isFileCompressed = false;
                _outputFileName = _inputFileName;
            }
        }

        /// <summary>
        /// For input "/d/x" that was downloaded compressed, "/d/gzip_x" is moved to
        /// "/d/completed_gzip_x", replacing any earlier file with that name.
        /// </summary>
        private void MarkOutputFileAsCompleted()
        {
            var completedOutputFile = GetCompletedFilePath(_inputFileName, _isFileCompressed);
            if (_fileSystem.FileExists(completedOutputFile))
            {
                _fileSystem.DeleteFile(completedOutputFile);
            }

            _fileSystem.MoveFile(_outputFileName, completedOutputFile);

            _outputFileName = completedOutputFile;

            // Whichever of the input and output files still exists is passed to SetSkipBackup.
            if (!string.IsNullOrWhiteSpace(_inputFileName) && _fileSystem.FileExists(_inputFileName))
            {
                _pathManager.SetSkipBackup(_inputFileName);
            }

            if (!string.IsNullOrWhiteSpace(_outputFileName) && _fileSystem.FileExists(_outputFileName))
            {
                _pathManager.SetSkipBackup(_outputFileName);
            }
        }

        /// <summary>
        /// "/d/x" gives "/d/completed_x", or "/d/completed_gzip_x" when compressed. A null
        /// directory falls back to the bare file name.
        /// </summary>
        private static string GetCompletedFilePath(string baseFilePath, bool compressed)
        {
            var filePath = compressed ? GetGzipFilePath(baseFilePath) : baseFilePath;
            var directory = Path.GetDirectoryName(filePath);
            var fileName = Path.GetFileName(filePath);
            return Path.Combine(directory ?? string.Empty, $"completed_{fileName}");
        }

        /// <summary>
        /// "/d/x" becomes "/d/gzip_x"; with no directory part the result is just "gzip_x".
        /// </summary>
        private static string GetGzipFilePath(string baseFilePath)
        {
            var directory = Path.GetDirectoryName(baseFilePath);
            var fileName = Path.GetFileName(baseFilePath);
            return Path.Combine(directory ?? string.Empty, $"gzip_{fileName}");
        }
    }
}
