/*
 * Downloads one file to disk and reports byte progress. StartDownloadAsync asks a signing endpoint
 * for the real address, follows one 302 redirect, derives the file extension from the response's
 * content type, creates the target directory and queries the total size. It then hands the final
 * URL to CrossDownloadManager and polls once a second until the property-changed handler flags a
 * terminal status. The handler, the polling loop and pause/resume share _downloaded, _isPaused,
 * _totalBytesToDownload and _downloadFile. On any exception the file is deleted and the exception
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Download.DownloadManager;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using Xamarin.Forms;
using LogHelper = VelbeVik.Services.Update.Helpers.LogHelper;

namespace VelbeVik.Services.Download.AsyncManager
{
	/// <summary>
	/// Manages downloading single file
	/// </summary>
	internal class HttpFileDownloader : IHttpFileDownloader, IDisposable
	{
		/// <summary>
		/// May be null; every report goes through ?. so progress is optional.
		/// </summary>
		private readonly IProgress<DownloadBytesProgress> _progress;
		private readonly IUrlGenerator _urlGenerator;
		private readonly IDownloadService _downloadService;
		private readonly IAuthenticationManager _authenticationManager;
		private readonly IPopupManager _popupManager;
		private readonly IHttpClientFactory _httpClientFactory;

		private readonly Uri _uri;
		private readonly string _filePath;

		private HttpClient _httpClient;
		/// <summary>
		/// Created on first use and disposed in Dispose.
		/// </summary>
		private HttpClient HttpClient => _httpClient ?? (_httpClient = CreateHttpClient());
		private FileInfo _file;
		/// <summary>
		/// Upper clamp for every progress value the handler reports.
		/// </summary>
		private int _totalBytesToDownload;
		/// <summary>
		/// Set by the handler on COMPLETED, FAILED or CANCELED; it is the only exit from the
		/// polling loop.
		/// </summary>
		private bool _downloaded = false;
		/// <summary>
		/// Holds the setup steps inside PauseDelay while true, even before a platform download
		/// exists.
		/// </summary>
		private bool _isPaused = false;
		/// <summary>
		/// Null until the platform download is created, so pause and resume only forward to the
		/// platform once it exists.
		/// </summary>
		private IDownloadFile _downloadFile;

		private string _fullFilePath;

		public HttpFileDownloader(Uri uri, string filePath, IProgress<DownloadBytesProgress> progress,
			IUrlGenerator urlGenerator, IDownloadService downloadService,
			IAuthenticationManager authenticationManager, IPopupManager popupManager, IHttpClientFactory httpClientFactory)
		{
			_urlGenerator = urlGenerator;
			_downloadService = downloadService;
			_authenticationManager = authenticationManager;
			_popupManager = popupManager;
			_httpClientFactory = httpClientFactory;

			_progress = progress;
			_uri = uri ?? throw new ArgumentNullException(nameof(uri));
			_filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
		}

		/// <summary>
		/// Starts the download process
		/// </summary>
		/// <param name="ct">Cancellation token</param>
		/// <returns>Task for async execution</returns>
		public async Task StartDownloadAsync( CancellationToken ct = default( CancellationToken ) )
		{
			try
			{
				// Pausing before the platform download starts halts setup at the next PauseDelay
				// between steps.
				await PauseDelay( ct );

				var downloadResponse = await GetDownloadResponse( ct );

				await PauseDelay( ct );

				// Must run before EnsureDirectoryExists, which reads the _file set here.
				SetFileWithExtension( downloadResponse ); // Changed file after we know the content type

				await PauseDelay( ct );

				EnsureDirectoryExists();

				await PauseDelay( ct );

				// Get the total size for download
				_totalBytesToDownload = await CalculateDownloadSize( downloadResponse, ct );

				await PauseDelay( ct );

				// Reset so the polling loop waits for this run's terminal status.
				_downloaded = false;
				_downloadFile = null;

				try
				{
					// Uses the URI after any redirect, while the handler still reports progress
					// under the original _uri.
					_downloadFile = CrossDownloadManager.Current.CreateDownloadFile( downloadResponse.RequestMessage.RequestUri.AbsoluteUri, _fullFilePath, true );
					_downloadFile.FileName = downloadResponse.Content.Headers.ContentDisposition?.FileName;
					// Subscribed before Start so early status changes reach the handler.
					_downloadFile.PropertyChanged += DownloadFileOnPropertyChanged;

					CrossDownloadManager.Current.Start( _downloadFile );

					// Once ct is cancelled the delay returns at once, so Abort is repeated each
					// pass until the handler sees a terminal status.
					while ( !_downloaded )
					{
						try
						{
							await Task.Delay( TimeSpan.FromSeconds( 1 ), ct );
						}
						catch ( TaskCanceledException )
						{
							// ok
						}
						if ( ct.IsCancellationRequested )
						{
							CrossDownloadManager.Current.Abort( _downloadFile );
						}
					}

					// FAILED and CANCELED also end the loop; this turns them into an exception,
					// which the outer catch logs before deleting the file.
					if ( _downloadFile.Status != DownloadFileStatus.COMPLETED )
					{
						throw new Exception( $"File download interrupted: {_downloadFile.Status} " +
							$"status details: {_downloadFile.StatusDetails}" );
					}
					return;
				}
				finally
				{
					// Unsubscribing stops later platform events from touching this instance after
					// it returns.
					if ( _downloadFile != null )
					{
						_downloadFile.PropertyChanged -= DownloadFileOnPropertyChanged;
					}
				}
			}
			catch ( Exception e )
			{
				// Only argument and key-not-found errors raise a localized alert, marshalled to
				// the main thread; every error is logged, cleaned up and rethrown.
				if ( e is ArgumentException || e is KeyNotFoundException )
				{
					Device.BeginInvokeOnMainThread( async () => { await _popupManager.DisplayAlert( "Exception_Unhandled".Localize(),
						"Exception_Unhandled_StandardMessage".Localize(), "Error_Ok".Localize() ); } );
				}
				LogHelper.SimpleLogger.Debug( $@"File download interrupted, url {_downloadFile?.Url} path: {_fullFilePath}" );
				LogHelper.SimpleLogger.Debug( e.ToString() );
				LogHelper.SimpleLogger.Debug( e.StackTrace );
				// If the failure came before SetFileWithExtension, _file is null and nothing is
				// deleted.
				RemoveFile();
				throw;
			}
		}

		private async Task PauseDelay( CancellationToken ct )
		{
			// Cancellation during a pause returns normally; the next awaited step that takes ct
			// observes it.
			while ( _isPaused && !ct.IsCancellationRequested )
			{
				try
				{
					await Task.Delay( TimeSpan.FromSeconds( 1 ), ct );
				}
				catch ( TaskCanceledException )
				{
					// ok
				}
			}
		}

		private void DownloadFileOnPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( !( sender is IDownloadFile downloadFile ) )
			{
				return;
			}

			// Cast to int and clamped to 0.._totalBytesToDownload: 5000 written of 4096 reports
			// 4096, a negative count reports 0.
			var bytesWritten = (int) downloadFile.TotalBytesWritten;
			if ( bytesWritten < 0 )
			{
				bytesWritten = 0;
			}
			if ( bytesWritten > _totalBytesToDownload )
			{
				bytesWritten = _totalBytesToDownload;
			}

			// FAILED and CANCELED only release the polling loop without a report; statuses not
			// listed are ignored.
			if ( e.PropertyName == "Status" )
			{
				switch ( downloadFile.Status )
				{
					case DownloadFileStatus.RUNNING:
						_progress?.Report( new DownloadBytesProgress( _uri.AbsoluteUri,
							bytesWritten, _totalBytesToDownload, DownloadStatus.InProgress ) );
						break;

					case DownloadFileStatus.COMPLETED:
						_downloaded = true;
						_progress?.Report( new DownloadBytesProgress( _uri.AbsoluteUri,
							_totalBytesToDownload, _totalBytesToDownload, DownloadStatus.Completed ) );
						break;
					case DownloadFileStatus.PAUSED:
						_progress?.Report( new DownloadBytesProgress( _uri.AbsoluteUri,
							bytesWritten, _totalBytesToDownload, DownloadStatus.Paused ) );
						break;
					case DownloadFileStatus.FAILED:
					case DownloadFileStatus.CANCELED:
						_downloaded = true;
						break;
				}
			}

			// Byte-count updates carry a null status, so listeners keep the last reported one.
			if ( e.PropertyName == "TotalBytesWritten" )
			{
				_progress?.Report( new DownloadBytesProgress( _uri.AbsoluteUri,
					bytesWritten, _totalBytesToDownload, null ) );
			}
		}

		public void ResumeDownload()
		{
			// Cleared first so PauseDelay releases even when no platform download exists yet.
			_isPaused = false;
			if ( _downloadFile != null )
			{
				CrossDownloadManager.Current.ResumeDownload( _downloadFile );
			}
		}

		public void PauseDownload()
		{
			_isPaused = true;
			if ( _downloadFile != null )
			{
				CrossDownloadManager.Current.PauseDownload( _downloadFile );
			}
		}

		public void Dispose()
		{
			// Disposes only the HTTP client; a running platform download is not stopped.
			_httpClient?.Dispose();
		}

		/// <summary>
		/// Creates the http client for download
		/// </summary>
		private HttpClient CreateHttpClient()
		{
			// On UWP the factory gets a handler with manual client certificate selection; other
			// platforms pass no handler.
			if ( Device.RuntimePlatform == Device.UWP )
			{
				HttpClientHandler httpClientHandler = new HttpClientHandler
				{
					ClientCertificateOptions = ClientCertificateOption.Manual
				};
				return _httpClientFactory.GetHttpClient( null, null, httpClientHandler );
			}
			return _httpClientFactory.GetHttpClient( null, null, null );
		}

		/// <summary>
		/// Gets download response async
		/// </summary>
		private async Task<HttpResponseMessage> GetDownloadResponse( CancellationToken ct )
		{
			// The request goes to the signing endpoint, not to _uri; the unsigned address travels
			// in a header and the document id header is fixed at "0".
			var sigingUrl = _urlGenerator.CreatePath( _urlGenerator.DravevioLibraryUrlSigningUrl, UrlType.Absolute );
			var request = new HttpRequestMessage( HttpMethod.Get, sigingUrl );
			request.Headers.Add( "DocumentItemDocId", 0.ToString() );
			request.Headers.Add( "UnsignedUrl", _uri.AbsoluteUri );
			var authString = GetAuthTokenString();
			// The basic Authorization header is added only when a token string is available.
			if ( !string.IsNullOrEmpty( authString ) )
			{
				request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue( "basic", authString );
			}
			var response = await HttpClient.SendAsync( request, HttpCompletionOption.ResponseContentRead, ct );

			// Any other successful answer is returned as is and its headers decide the file
			// extension; a refusal (or a redirect without a location) ends the download here.
			if ( response.StatusCode != HttpStatusCode.Found || string.IsNullOrEmpty( response.Headers.Location?.AbsoluteUri ) )
			{
				return response.EnsureSuccessStatusCode();
			}

			// The redirect request carries no Authorization header and is read headers-only,
			// leaving the body unread.
			var locationRequest = new HttpRequestMessage( HttpMethod.Get, response.Headers.Location.AbsoluteUri );
			return await HttpClient.SendAsync( locationRequest, HttpCompletionOption.ResponseHeadersRead, ct );
		}

		private string GetAuthTokenString()
		{
			return _authenticationManager.GetAuthTokenString();
		}

		/// <summary>
		/// Get the total size of document to download
		/// </summary>
		private async Task<int> CalculateDownloadSize( HttpResponseMessage downloadResponse, CancellationToken ct )
		{
			// Sizes the single final URI, after any redirect.
			return await _downloadService.GetDownloadContentSizeAsync( new[] { downloadResponse.RequestMessage.RequestUri.AbsoluteUri }, ct );
		}

		/// <summary>
		/// Sets the file with extensions
		/// </summary>
		/// <param name="downloadResponse">downloaded files response</param>
		private void SetFileWithExtension( HttpResponseMessage downloadResponse )
		{
			// Keeps any existing extension and appends the one for the content type: "a/b" becomes
			// "a/b.pdf", "a/b.v1" becomes "a/b.v1.pdf".
			var existingExtension = Path.GetExtension( _filePath );
			var defaultExtension = MimeTypeMap.GetExtension( downloadResponse.Content.Headers.ContentType.MediaType,
					downloadResponse.Content.Headers.ContentDisposition?.FileName );

			var extension = existingExtension + ( defaultExtension.StartsWith( "." ) ? defaultExtension : "." + defaultExtension );

			_fullFilePath = Path.ChangeExtension( _filePath, extension );

			if ( _fullFilePath != null )
			{
				_file = new FileInfo( _fullFilePath );
			}
		}

		/// <summary>
		/// Ensures the directory exists
		/// </summary>
		private void EnsureDirectoryExists()
		{
			// Directory.Exists returns false for null, so the null test is what keeps a root path
			// away from CreateDirectory.
			if ( !Directory.Exists( _file.DirectoryName ) && _file.DirectoryName != null )
			{
				Directory.CreateDirectory( _file.DirectoryName );
			}
		}

		private void RemoveFile()
		{
			_file?.Delete();
		}
	}
}
