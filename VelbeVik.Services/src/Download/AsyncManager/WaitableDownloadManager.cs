using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelbeVik.Services.Download.AsyncManager
{
	/// <summary>
	/// Decorator class, which wraps the basic download manager and queues the download requests
	/// until the previous request is complete. This implementation is useful when one needs
	/// to download large sets of files.
	/// </summary>
	/// <typeparam name="TItem"> Type of Item to download </typeparam>
	/// <typeparam name="TResult"> Type of result of download </typeparam>
	/// <typeparam name="TId"> Type of the file identification </typeparam>
	public class WaitableDownloadManager<TItem, TId, TResult> : IWaitableDownloadManager<TItem, TId, TResult> where TResult : DownloadInfo where TItem : class
	{
		private readonly IDownloadManager<TItem, TId, TResult> _innerManager;
		private ConcurrentQueue<WaitingDownloadInfo<TItem>> _waitingQueue;
		private readonly object _startLock = new object();

		private const int DefaultDownloadLimit = 10;

		/// <summary>
		/// Creates a new instance of <see cref="WaitableDownloadManager{TItem,TId,TResult}"/> decorator
		/// wrapping a base download manager and using default download limit.
		/// </summary>
		/// <param name="innerManager"> Inner download manager to wrap </param>
		public WaitableDownloadManager( IDownloadManager<TItem, TId, TResult> innerManager )
			: this( innerManager, DefaultDownloadLimit )
		{
		}

		/// <summary>
		///  Creates a new instance of <see cref="WaitableDownloadManager{TItem,TId,TResult}"/> decorator
		///  wrapping a base download manager using the specified
		///  concurrent download limit.
		/// </summary>
		/// <param name="innerManager"> Inner download manager to wrap </param>
		/// <param name="downloadLimit"> Limit of simultaneous downloads </param>
		public WaitableDownloadManager( IDownloadManager<TItem, TId, TResult> innerManager, int downloadLimit )
		{
			_innerManager = innerManager ?? throw new ArgumentNullException( nameof( innerManager ) );
			_innerManager.DownloadStatusChanged += InnerManagerOnDownloadStatusChanged;
			_innerManager.DownloadCompeted += InnerManagerOnDownloadCompleted;

			_waitingQueue = new ConcurrentQueue<WaitingDownloadInfo<TItem>>();

			DownloadLimit = downloadLimit;
		}

		/// <inheritdoc />
		public event EventHandler<TResult> DownloadCompeted;

		/// <inheritdoc />
		public event EventHandler<TResult> DownloadStatusChanged;

		/// <inheritdoc />
		public event EventHandler<WaitingDownloadInfo<TItem>> DownloadAwaited;

		public event EventHandler<WaitingDownloadInfo<TItem>> WaitingFinished;

		/// <summary>
		/// Maximum number of simultaneous downloads
		/// </summary>
		private int DownloadLimit { get; }

		/// <summary>
		/// Counts only downloads the inner manager reports as running; queued requests are not
		/// included.
		/// </summary>
		private bool IsLimitReached => _innerManager.RunningItemsCount >= DownloadLimit;

		/// <inheritdoc />
		public void StartDownload( Uri uri, TItem item, IProgress<DownloadBytesProgress> progress = null )
		{
			// A request under the limit starts at once; otherwise it waits until some download
			// completes.
			lock ( _startLock )
			{
				if ( !IsLimitReached )
				{
					_innerManager.StartDownload( uri, item, progress );
				}
				else
				{
					EnqueueDownload( uri, item, progress );
				}
			}
		}

		/// <inheritdoc />
		public void CancelDownload( TId id )
		{
			_innerManager.CancelDownload( id );
		}

		/// <inheritdoc />
		public void CancelAllDownloads()
		{
			// Swapping in a new queue drops every waiting request without raising WaitingFinished
			// for any of them.
			_waitingQueue = new ConcurrentQueue<WaitingDownloadInfo<TItem>>();
			_innerManager.CancelAllDownloads();
		}

		/// <inheritdoc />
		public void PauseDownload( TId id )
		{
			_innerManager.PauseDownload( id );
		}

		/// <inheritdoc />
		public void ResumeDownload( TId id )
		{
			_innerManager.ResumeDownload( id );
		}

		/// <inheritdoc />
		public IEnumerable<TResult> Items => _innerManager.Items;

		/// <inheritdoc />
		public bool IsAnyDownloadRunning => _innerManager.IsAnyDownloadRunning;

		/// <inheritdoc />
		public int RunningItemsCount => _innerManager.RunningItemsCount;

		/// <inheritdoc />
		public IEnumerable<WaitingDownloadInfo<TItem>> WaitingItems => GetWaitingItems();

		/// <summary>
		/// Gets a collection of <see cref="WaitingDownloadInfo{TItem}"/>,
		/// which is awaiting it's turn in execution
		/// </summary>
		/// <returns></returns>
		private IEnumerable<WaitingDownloadInfo<TItem>> GetWaitingItems() => new ReadOnlyCollection<WaitingDownloadInfo<TItem>>( _waitingQueue.ToList() );

		/// <summary>
		/// Enqueues the download request, as the maximum number of simultaneous downloads is reched
		/// </summary>
		/// <param name="uri"> Url of the resource to download </param>
		/// <param name="item"> Item to associate with the response result </param>
		/// <param name="progress">
		/// Progress object for the reporting of file loading progress
		/// </param>
		private void EnqueueDownload( Uri uri, TItem item, IProgress<DownloadBytesProgress> progress )
		{
			var awaitedItem = new WaitingDownloadInfo<TItem>
			{
				Uri = uri,
				Item = item,
				Progress = progress
			};
			_waitingQueue.Enqueue( awaitedItem );
			DownloadAwaited?.Invoke( this, awaitedItem );
		}

		private void InnerManagerOnDownloadStatusChanged( object sender, TResult downloadInfo )
		{
			if ( downloadInfo is null )
			{
				return;
			}
			DownloadStatusChanged?.Invoke( this, downloadInfo );
		}

		/// <summary>
		/// Each completion starts at most one queued request, keeping the number running at or
		/// under the limit.
		/// </summary>
		private void InnerManagerOnDownloadCompleted( object sender, TResult downloadInfo )
		{
			if ( downloadInfo is null )
			{
				return;
			}
			DownloadCompeted?.Invoke( this, downloadInfo );

			lock ( _startLock )
			{
				if ( _waitingQueue.IsEmpty )
				{
					return;
				}

				// Another thread may empty the queue between the IsEmpty check and this call, so a
				// failed dequeue just returns.
				if ( !_waitingQueue.TryDequeue( out var awaitedItem ) )
				{
					return;
				}
				// Raised before the start so listeners can move the item out of the waiting list
				// first.
				WaitingFinished?.Invoke( this, awaitedItem );
				_innerManager.StartDownload( awaitedItem.Uri, awaitedItem.Item, awaitedItem.Progress );
			}
		}
	}

	/// <summary>
	/// Download request waiting for its turn in execution
	/// </summary>
	/// <typeparam name="TItem"> Type of Item to download </typeparam>
	public class WaitingDownloadInfo<TItem> where TItem : class
	{
		public Uri Uri { get; set; }

		public TItem Item { get; set; }

		public IProgress<DownloadBytesProgress> Progress { get; set; }
	}
}
