namespace VelbeVik.Services.Document
{
    using Authentication;
    using Base.UnitOfWork;
    using Download;
    using Download.AsyncManager;
    using FileSystem;
    using Interfaces;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Utilities.Messaging;

    /// <summary>
    /// Documents of the content (the DocumentItem rows, seen as the signed-in user may see them:
    /// internal ones only for an internal user) and their offline copies, which the local document
    /// service keeps.
    /// </summary>
    public class DocumentService : IDocumentService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IDownloadService _downloadService;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IPathManager _pathManager;
        private readonly IWaitableDocumentDownloadManager _documentDownloadManager;
        private readonly IMessenger _messenger;

        public DocumentService(IUnitOfWorkFactory unitOfWorkFactory, ILocalDocumentService localDocumentService, IDownloadService downloadService,
            IAuthenticationManager authenticationManager, IUserCurrentSettings userCurrentSettings, IPathManager pathManager,
            IWaitableDocumentDownloadManager documentDownloadManager, IMessenger messenger)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
            _localDocumentService = localDocumentService;
            _downloadService = downloadService;
            _authenticationManager = authenticationManager;
            _userCurrentSettings = userCurrentSettings;
            _pathManager = pathManager;
            _documentDownloadManager = documentDownloadManager;
            _messenger = messenger;
            _documentDownloadManager.DownloadCompeted += OnDownloadCompleted;
        }

        private DocumentAvailabilityType Availability => _authenticationManager.IsInternalUserLoggedIn ? DocumentAvailabilityType.All : DocumentAvailabilityType.External;

        private IUnitOfWork Open(bool useBackupDb) => useBackupDb ? _unitOfWorkFactory.CreateForUpdateCopy() : _unitOfWorkFactory.Create();

        private T Query<T>(Func<DocumentItemRepository, T> query, bool useBackupDb = false)
        {
            using (var uow = Open(useBackupDb))
            {
                return query(new DocumentItemRepository(uow));
            }
        }

        public IEnumerable<DocumentItem> GetAllRecursive(string parentId, bool updateInProgress = false)
        {
            return Query(r => r.GetAllRecursive(parentId, Availability, _userCurrentSettings.Language).ToList(), updateInProgress);
        }

        public async Task<bool> StartUpdateDocumentOfflineAsync(string dravevioDocumentId, string dravevioDocumentPartId, IProgress<DownloadBytesProgress> progressReporter)
        {
            var item = Query(r => r.Get(dravevioDocumentId, dravevioDocumentPartId));
            return item != null && await StartDownloadDocumentOfflineAsync(item, progressReporter) == DocumentDownloadResult.Success;
        }

        /// <summary>
        /// Starts the download in place of an older copy: the document download manager queues it,
        /// shows it while it runs (pause, resume, cancel) and stores the file as "&lt;id&gt;.&lt;part
        /// id&gt;.&lt;changed date ticks&gt;" (the names that DocumentStorageService reads);
        /// OnDownloadCompleted registers it as a local document. Success means started.
        /// </summary>
        public async Task<DocumentDownloadResult> StartDownloadDocumentOfflineAsync(DocumentItem documentItem, IProgress<DownloadBytesProgress> progressReporter, CancellationToken cancellationToken = default)
        {
            var old = _localDocumentService.GetDocument(documentItem.DravevioDocumentId, documentItem.DravevioDocumentPartId);
            if (old != null)
            {
                await _localDocumentService.DeleteDocument(old);
            }

            _documentDownloadManager.StartDownload(documentItem, progressReporter);
            return DocumentDownloadResult.Success;
        }

        /// <summary>
        /// A completed download is the document's offline copy, named as the document is; a
        /// cancelled or failed one (the server refuses an internal document to another user) leaves
        /// none.
        /// </summary>
        private async void OnDownloadCompleted(object sender, DocumentDownloadInfo info)
        {
            if (info.Status != DownloadStatus.Completed)
            {
                return;
            }

            // Reading the local documents loads their cache, which CreateDocument adds to.
            _localDocumentService.LocalDocuments();
            await _localDocumentService.CreateDocument(new LocalDocumentBO
            {
                DravevioDocumentId = info.DravevioDocumentId,
                DravevioDocumentPartId = info.DravevioDocumentPartId,
                Name = GetContentItemCorrespondingDocument(info.DravevioDocumentId, info.DravevioDocumentPartId)?.Title
            });
        }

        public bool IsDocumentDownloadedOffline(DocumentItem documentItem)
        {
            return _localDocumentService.IsOfflineAvailable(documentItem.DravevioDocumentId, documentItem.DravevioDocumentPartId);
        }

        public DocumentItem GetContentItemCorrespondingDocument(string dravevioDocumentId, string dravevioDocumentPartId, bool afterLogout = false)
        {
            return Query(r => r.Get(dravevioDocumentId, dravevioDocumentPartId));
        }

        /// <summary>
        /// Flags as updated the documents whose offline copy is older than their row.
        /// </summary>
        public async Task UpdateIsUpdatedStatusAsync(bool useBackupDb = false)
        {
            var ids = _localDocumentService.DocumentUpdates(useBackupDb).Select(d => d.DravevioDocumentId).ToList();
            using (var uow = Open(useBackupDb))
            {
                await new DocumentItemRepository(uow).UpdateIsUpdatedStatus(ids);
            }
        }

        public async Task SetUpdateIsUpdatedStatusToFalseAsync(string dravevioDocumentId, string dravevioDocumentPartId, bool useBackupDb = false)
        {
            using (var uow = Open(useBackupDb))
            {
                await new DocumentItemRepository(uow).SetIsUpdateStatusToFalse(dravevioDocumentId, dravevioDocumentPartId);
            }
        }

        public Task<IReadOnlyList<DocumentItem>> GetUpdatesAsync()
        {
            IReadOnlyList<DocumentItem> updates = _localDocumentService.DocumentUpdates()
                .Select(d => GetContentItemCorrespondingDocument(d.DravevioDocumentId, d.DravevioDocumentPartId))
                .Where(d => d != null).ToList();
            return Task.FromResult(updates);
        }

        /// <summary>
        /// The count of the content's documents in the language and the first few of them.
        /// </summary>
        public DocumentsSummary GetDocumentsSummaryForContent(ContentItem.ContentItem contentItem, string language)
        {
            return Query(r => new DocumentsSummary
            {
                DocumentsCount = r.GetDocuments(contentItem.Key, Availability, language).Count(),
                HighlightedDocuments = r.GetSummary(contentItem.Key, Availability, language).ToList()
            });
        }

        public DocumentsSummary GetDocumentsSummaryForProductContent(ContentItem.ContentItem contentItem, string language)
        {
            return GetDocumentsSummaryForContent(contentItem, language);
        }

        /// <summary>
        /// Copies the file into the imported documents folder under a new id and registers it as
        /// the user's document, named as the file was; then runs the caller's follow-up.
        /// </summary>
        public async Task ImportExternalFile(string filePath, Func<Task> navigateToTask = null)
        {
            var gid = Guid.NewGuid();
            var folder = _pathManager.GetImportedDocumentsPath();
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, gid.ToString("N") + Path.GetExtension(filePath));
            File.Copy(filePath, path);

            // Reading the local documents loads their cache, which CreateDocument adds to.
            _localDocumentService.LocalDocuments();
            await _localDocumentService.CreateDocument(new LocalDocumentBO
            {
                Gid = gid,
                Name = Path.GetFileNameWithoutExtension(filePath),
                IsCreatedByUser = true,
                ImportedDocument = true,
                LocalPath = path,
                Size = new FileInfo(path).Length,
                ChangedDate = DateTime.UtcNow.Ticks
            });
            _messenger.Send(MessageKeys.DocumentListChanged);

            if (navigateToTask != null)
            {
                await navigateToTask();
            }
        }

        public IEnumerable<LocalDocumentBO> GetAllImportedFiles()
        {
            return _localDocumentService.LocalDocuments().Where(d => d.ImportedDocument).ToList();
        }

        /// <summary>
        /// The categories that the documents have, each with its localization key.
        /// </summary>
        public IEnumerable<Tuple<string, DocumentCategory>> GetCategoryFilterList()
        {
            return GetCategoryByFileFormats(null);
        }

        public IEnumerable<Tuple<string, DocumentCategory>> GetCategoryByFileFormats(string fileFormat)
        {
            return Query(r => r.GetCategoryByFileFormats(fileFormat, Availability)
                .Where(d => !string.IsNullOrEmpty(d.DocumentKind))
                .Select(d => Tuple.Create(DocumentCategoryNameFixer.FixCategoryName(d.DocumentKind), d.Category))
                .GroupBy(t => t.Item2).Select(g => g.First()).ToList());
        }

        public IEnumerable<string> GetFormatFilterList(DocumentCategory? categoryKind = null)
        {
            return Query(r => r.GetDocumentsFileFormats(Availability, categoryKind).Select(d => d.FileExtension)
                .Where(f => !string.IsNullOrEmpty(f)).Distinct().ToList());
        }

        public IEnumerable<DocumentItem> GetDocuments(string contentItemKey, string language)
        {
            return Query(r => r.GetDocuments(contentItemKey, Availability, language).ToList());
        }

        /// <summary>
        /// The offline copies of internal documents; their local rows stay.
        /// </summary>
        public void DeleteAllInternalDocumentsFromDisk()
        {
            foreach (var document in _localDocumentService.Documents().ToList())
            {
                var item = GetContentItemCorrespondingDocument(document.DravevioDocumentId, document.DravevioDocumentPartId);
                if (item != null && item.IsInternal && File.Exists(document.LocalPath))
                {
                    File.Delete(document.LocalPath);
                }
            }
        }
    }
}
