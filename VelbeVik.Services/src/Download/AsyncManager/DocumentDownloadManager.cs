/*
 * Lets callers drive file downloads by document id and receive document-level events, on top of an
 * IFileDownloadManager that works with download Guids. Starting a document builds its URL and a
 * path in the offline documents folder, hands both to the file manager, then pairs the document id
 * with the resulting download Guid in two maps. Status and completion events from the file manager
 * are translated through these maps into DocumentDownloadInfo, and downloads with no mapped
 * document are dropped. Completion removes both map entries before the completed event is raised.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelbeVik.Services.Document;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.Services.Download.AsyncManager
{
    /// <summary>
    /// Download manager for downloading documents.
    /// </summary>
    /// <seealso cref="VelbeVik.Services.Download.AsyncManager.IDocumentDownloadManager" />
    public class DocumentDownloadManager : IDocumentDownloadManager
    {
        private readonly IFileDownloadManager _fileDownloadManager;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IPathManager _pathManager;
        private readonly IUrlGenerator _urlGenerator;

        /// <summary>
        /// Keyed by download Guid so that incoming file events can be matched to their document;
        /// AddMapping and RemoveMapping keep it paired with _downloadsMap.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, DocumentItem> _documentsMap;
        /// <summary>
        /// Keyed by DocumentId so that Cancel, Pause and Resume can find the download Guid for a
        /// document.
        /// </summary>
        private readonly ConcurrentDictionary<int, Guid> _downloadsMap;

        public DocumentDownloadManager(
            IFileDownloadManager fileDownloadManager,
            ILocalDocumentService localDocumentService,
            IPathManager pathManager,
            IUrlGenerator urlGenerator)
        {
            _fileDownloadManager = fileDownloadManager;
            _localDocumentService = localDocumentService;
            _pathManager = pathManager;
            _urlGenerator = urlGenerator;

            // The handlers receive events for every download the file manager reports, including
            // ones not started here; GetDocumentDownloadInfo filters those out.
            _fileDownloadManager.DownloadStatusChanged += FileDownloadManagerOnDownloadStatusChanged;
            _fileDownloadManager.DownloadCompeted += FileDownloadManagerOnDownloadCompleted;
            _documentsMap = new ConcurrentDictionary<Guid, DocumentItem>();
            _downloadsMap = new ConcurrentDictionary<int, Guid>();
        }

        /// <summary>
        /// Occurs when download has been complete.
        /// </summary>
        public event EventHandler<DocumentDownloadInfo> DownloadCompeted;

        /// <summary>
        /// Occurs when file download status changed.
        /// </summary>
        public event EventHandler<DocumentDownloadInfo> DownloadStatusChanged;

        /// <summary>
        /// Gets the collection of download information.
        /// </summary>
        public IEnumerable<DocumentDownloadInfo> Items =>
            _fileDownloadManager.Items.Select(GetDocumentDownloadInfo).Where(x => x != null);

        /// <summary>
        /// Determines whether any downloads are running.
        /// </summary>
        /// <returns><c>true</c> if any file download is running; otherwise, <c>false</c>.</returns>
        public bool IsAnyDownloadRunning => _fileDownloadManager.IsAnyDownloadRunning;

        /// <summary>
        /// Gets the count of running downloads.
        /// </summary>
        /// <returns>Count of running downloads</returns>
        public int RunningItemsCount => _fileDownloadManager.RunningItemsCount;

        /// <summary>
        /// Downloads item by url.
        /// </summary>
        /// <param name="item">The document.</param>
        /// <param name="progress">The progress.</param>
        public void StartDownload(DocumentItem item, IProgress<DownloadBytesProgress> progress = null)
        {
            var url = _urlGenerator.GetDocumentDownloadUrl(item);
            // The Uri constructor throws if the generated URL is not a valid absolute URI, so
            // nothing is started or mapped in that case.
            var uri = new Uri(url);
            StartDownload(uri, item, progress);
        }

        /// <summary>
        /// Downloads the document file. Also have ability to track progress.
        /// </summary>
        /// <param name="uri">The file uri.</param>
        /// <param name="item">Document item object</param>
        /// <param name="progress">The progress.</param>
        public void StartDownload(Uri uri, DocumentItem item, IProgress<DownloadBytesProgress> progress = null)
        {
            var filePath = GetLocalFilePath(item);
            _fileDownloadManager.StartDownload(uri, filePath, progress);
            // LastStartedDownloadId is read straight after the start call; the file manager also
            // sets it when it reuses an existing item with the same URI, so the document is
            // attached to that existing download.
            AddMapping(_fileDownloadManager.LastStartedDownloadId, item);
        }

        /// <summary>
        /// Cancels the download.
        /// </summary>
        /// <param name="id">The Document id.</param>
        public void CancelDownload(int id)
        {
            // An unknown document id resolves to Guid.Empty, which matches no download item, so
            // the call does nothing.
            _fileDownloadManager.CancelDownload(GetDownloadId(id));
        }

        /// <summary>
        /// Cancels the all downloads.
        /// </summary>
        public void CancelAllDownloads()
        {
            // This affects every file download, mapped or not; mappings are cleared later, when
            // the file manager reports each download as finished.
            _fileDownloadManager.CancelAllDownloads();
        }

        /// <summary>
        /// Pauses the download.
        /// </summary>
        /// <param name="id">The Document id.</param>
        public void PauseDownload(int id)
        {
            _fileDownloadManager.PauseDownload(GetDownloadId(id));
        }

        /// <summary>
        /// Resumes the download.
        /// </summary>
        /// <param name="id">The Document id.</param>
        public void ResumeDownload(int id)
        {
            _fileDownloadManager.ResumeDownload(GetDownloadId(id));
        }

        private string GetLocalFilePath(DocumentItem document)
        {
            // Both ids pass through the same encoder before they become parts of the file name.
            var encodedDocumentId = _localDocumentService.EncodeDravevioDocumentName(document.DravevioDocumentId);

            var encodedPartId = _localDocumentService.EncodeDravevioDocumentName(document.DravevioDocumentPartId);

            // With encoded ids "doc" and "p1" and ChangedDate ticks of 1000, the file is "<offline
            // path>/doc.p1.1000", so a document with a different change date gets a different
            // file.
            return Path
                .Combine(_pathManager.GetOfflineDocumentsPath(), $"{encodedDocumentId}.{encodedPartId}.{document.ChangedDate.Ticks}");
        }

        /// <summary>
        /// When the document already has a download mapped, the existing pair is kept unchanged.
        /// When the Guid is already taken, the first add is undone so that the two maps never hold
        /// half a pair.
        /// </summary>
        private void AddMapping(Guid downloadId, DocumentItem document)
        {
            if (!_downloadsMap.TryAdd(document.DocumentId, downloadId))
                return;
            if (!_documentsMap.TryAdd(downloadId, document))
            {
                _downloadsMap.TryRemove(document.DocumentId, out var _);
            }
        }

        /// <summary>
        /// This is the inverse of AddMapping. When the id entry cannot be removed, the Guid entry
        /// is put back so that both maps stay paired.
        /// </summary>
        private void RemoveMapping(Guid downloadId)
        {
            if (!_documentsMap.TryRemove(downloadId, out var document))
                return;
            if (!_downloadsMap.TryRemove(document.DocumentId, out var _))
            {
                _documentsMap.TryAdd(downloadId, document);
            }
        }

        /// <summary>
        /// Returns Guid.Empty when the document has no running mapping.
        /// </summary>
        private Guid GetDownloadId(int documentId)
        {
            if (_downloadsMap.TryGetValue(documentId, out var downloadId))
                return downloadId;
            return _downloadsMap.TryGetValue(documentId, out downloadId) ? downloadId : Guid.Empty;
        }

        /// <summary>
        /// Returns null for a null input or for a download that is not mapped to a document.
        /// Otherwise the base constructor copies id, status, path, progress and percent, and the
        /// document's ids are added.
        /// </summary>
        private DocumentDownloadInfo GetDocumentDownloadInfo(FileDownloadInfo fileDownloadInfo)
        {
            if (fileDownloadInfo == null)
            {
                return null;
            }
            if (!_documentsMap.TryGetValue(fileDownloadInfo.DownloadId, out var item))
                return null;
            return new DocumentDownloadInfo(fileDownloadInfo)
            {
                DravevioDocumentId = item.DravevioDocumentId,
                DravevioDocumentPartId = item.DravevioDocumentPartId,
                DocumentId = item.DocumentId,
                Progress = fileDownloadInfo.Progress
            };
        }

        private void FileDownloadManagerOnDownloadStatusChanged(object sender, FileDownloadInfo fileDownloadInfo)
        {
            var documentDownloadInfo = GetDocumentDownloadInfo(fileDownloadInfo);
            if (documentDownloadInfo != null)
            {
                // Status events are forwarded only for downloads that belong to documents.
                DownloadStatusChanged?.Invoke(this, documentDownloadInfo);
            }
        }

        private void FileDownloadManagerOnDownloadCompleted(object sender, FileDownloadInfo fileDownloadInfo)
        {
            var documentDownloadInfo = GetDocumentDownloadInfo(fileDownloadInfo);
            if (documentDownloadInfo != null)
            {
                // The mapping is removed before handlers run, so a handler that starts the same
                // document again gets a new mapping instead of finding the old pair.
                RemoveMapping(fileDownloadInfo.DownloadId);
                DownloadCompeted?.Invoke(this, documentDownloadInfo);
            }
        }
    }
}
