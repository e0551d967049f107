/*
 * Document-only front for the queued downloader. It turns a DocumentItem into its download URL and
 * passes it to the inherited StartDownload, which starts it or queues it once the running limit is
 * reached.
 */
using VelbeVik.Services.Document;
using VelbeVik.Services.Utilities.Url;
using System;

namespace VelbeVik.Services.Download.AsyncManager
{
	/// <summary>
	/// Pre-configured waitable downloader for documents only
	/// </summary>
	public class WaitableDocumentDownloadManager : WaitableDownloadManager<DocumentItem, int, DocumentDownloadInfo>, IWaitableDocumentDownloadManager
	{
		private readonly IUrlGenerator _urlGenerator;

		/// <summary>
		/// Uses the base default limit of ten simultaneous downloads.
		/// </summary>
		public WaitableDocumentDownloadManager( IDocumentDownloadManager innerManager, IUrlGenerator urlGenerator )
			: base( innerManager )
		{
			_urlGenerator = urlGenerator;
		}

		public WaitableDocumentDownloadManager( IDownloadManager<DocumentItem, int, DocumentDownloadInfo> innerManager, IUrlGenerator urlGenerator, int downloadLimit )
			: base( innerManager, downloadLimit )
		{
			_urlGenerator = urlGenerator;
		}

		public void StartDownload( DocumentItem item, IProgress<DownloadBytesProgress> progress = null )
		{
			var documentUri = _urlGenerator.GetDocumentDownloadUrl( item );
			// new Uri throws if the generated string is null or not an absolute URI.
			StartDownload( new Uri( documentUri ), item, progress );
		}
	}
}
