/*
 * Keeps a list of the app's document files on disk, matched with their rows in the local database.
 * GetDocuments joins the storage service's file list with those rows into a concurrent dictionary
 * keyed by document id plus part id. GetCache builds that dictionary on first use, and lookups and
 * most writes go through it. Writes change the dictionary first and touch the database only when
 * that step succeeds. Creates and deletes then raise LocalDocumentsChanged. Bulk cleanups call
 * ClearCache, so the next read rebuilds the dictionary from disk and database. Portfolio side
 * effects run on Task.Run tasks that callers do not await.
 */
using PortfolioContent = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Download;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities.Url;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Document
{
    /// <summary>
    /// Keeps an in-memory cache of downloaded documents, keyed by DravevioDocumentId +
    /// DravevioDocumentPartId, and writes changes to the local database. The cache is built lazily from
    /// document storage and set to null after bulk cleanups, so the next read rebuilds it.
    /// </summary>
    public class LocalDocumentService : ILocalDocumentService
    {
        /// <summary>
        /// Raised only by CreateDocument and DeleteDocument, after the database write, with the
        /// document id as Item1 and the part id as Item2.
        /// </summary>
        public event EventHandler<Tuple<string, string>> LocalDocumentsChanged;
        /// <summary>
        /// Null until GetCache first runs and again after ClearCache. Keys are a plain
        /// concatenation: id "A1" with part "x" and id "A" with part "1x" both give "A1x".
        /// </summary>
        private ConcurrentDictionary<string, LocalDocumentBO> _cache;
        /// <summary>
        /// Ids of documents reported as changed by CreateDocumentsUpdatesCache. It stays null until
        /// then. DocumentUpdates treats any id listed here as needing an update, whatever the dates
        /// say.
        /// </summary>
        public IReadOnlyList<int> DocumentsUpdateCache { get; private set; }
        private readonly IDocumentStorageService _documentStorageService;
        private readonly IFileSystem _fileSystem;
        private readonly IPathManager _pathManager;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IDownloadService _downloadService;
        private readonly IUserCurrentSettings _userCurrentSettings;

        public LocalDocumentService(
            IDocumentStorageService documentStorageService,
            IPathManager pathManager, 
            IFileSystem fileSystem, 
            IUnitOfWorkFactory unitOfWorkFactory,
            IAuthenticationManager authenticationManager, 
            IUrlGenerator urlGenerator, 
            IDownloadService downloadService,
            IUserCurrentSettings userCurrentSettings)
        {
            _documentStorageService = documentStorageService;
            _unitOfWorkFactory = unitOfWorkFactory;
            _pathManager = pathManager;
            _fileSystem = fileSystem;
            _authenticationManager = authenticationManager;
            _urlGenerator = urlGenerator;
            _downloadService = downloadService;
            _userCurrentSettings = userCurrentSettings;
        }

        /// <summary>
        /// Reads every downloaded document item from the main database, or from the update copy
        /// when useBackupDb is set. It returns the cached local document for each item that is
        /// flagged or stale. Items with no local document are skipped.
        /// </summary>
        public IReadOnlyList<LocalDocumentBO> DocumentUpdates(bool useBackupDb = false)
        {
            var list = new List<LocalDocumentBO>();
            using (var uow = useBackupDb ? _unitOfWorkFactory.CreateForUpdateCopy() : _unitOfWorkFactory.Create())
            {
                var documentItemRepository = new DocumentItemRepository(uow);
                foreach (var item in documentItemRepository.GetDownloadedDocumentItems())
                {
                    var doc = GetDocument(item.DravevioDocumentId, item.DravevioDocumentPartId);
                    // A null DocumentsUpdateCache makes the first test false through "?. == true".
                    // ChangedDate is compared as ticks: a local value of 100 against an item value
                    // of 200 ticks means the item is newer, so the document is listed.
                    if (doc != null && (DocumentsUpdateCache?.Contains(item.DocumentId) == true || doc.ChangedDate < item.ChangedDate.Ticks))
                    {
                        list.Add(doc);
                    }
                }
            }
            return list;
        }

        public IEnumerable<LocalDocumentBO> Documents()
        {
            // The dictionary is fetched now, but filtering is deferred until the caller enumerates
            // the result. A ClearCache in between empties that same instance first.
            return GetCache().Where(x => x.Value.IsCreatedByUser == false).Select(element => element.Value);
        }

        public IEnumerable<LocalDocumentBO> LocalDocuments()
        {
            return GetCache().Where(x => x.Value.IsCreatedByUser).Select(element => element.Value);
        }

        public LocalDocumentBO GetDocumentByGuid(Guid guid)
        {
            // When no entry matches, FirstOrDefault yields a default pair, so the result is null.
            return GetCache().FirstOrDefault(x => x.Value.Gid == guid).Value;
        }

        public LocalDocumentBO GetDocument(string dravevioDocumentId, string dravevioDocumentPartId)
        {
            // Scans every cached entry. A document matches when its combined id equals any of the
            // variations the generator returns for the requested combined id, so the match is
            // looser than the exact key. The result is null when none match.
            var dravevioDocumentIdentifierVariations = DravevioDocumentIdVariationGenerator.Generate(dravevioDocumentId + dravevioDocumentPartId);
            return GetCache().FirstOrDefault(x => dravevioDocumentIdentifierVariations.Contains(x.Value.DravevioDocumentId + x.Value.DravevioDocumentPartId)).Value;
        }

        public bool IsOfflineAvailable(string dravevioDocumentId, string dravevioDocumentPartId)
        {
            var dravevioDocumentIdentifierVariations = DravevioDocumentIdVariationGenerator.Generate(dravevioDocumentId + dravevioDocumentPartId);
            // Uses the same variation rule as GetDocument, but returns only whether a match
            // exists.
            return GetCache().Any(x => dravevioDocumentIdentifierVariations.Contains(x.Value.DravevioDocumentId + x.Value.DravevioDocumentPartId));
        }

        /// <summary>
        /// Deletes each document in turn through DeleteDocument, then starts the portfolio cleanup.
        /// </summary>
        public async Task DeleteFromLocalAndFromDownloadedPortfolio(IList<LocalDocumentBO> items, IList<PortfolioContent> downloaded)
        {
            foreach (var item in items)
            {
                await DeleteDocument(item);
            }
            // The portfolio cleanup is started on the thread pool and not awaited, so this method
            // returns before portfolio entries are removed.
            Task.Run(() => SynchronizeDocuments(items, downloaded));
        }

        /// <summary>
        /// Uses one unit of work per document. It deletes each matching downloaded portfolio entry
        /// locally and then posts a delete request for it. An exception ends the work for the
        /// current document only, and the loop goes on with the next one.
        /// </summary>
        private async void SynchronizeDocuments(IEnumerable<LocalDocumentBO> items, IList<PortfolioContent> downloaded)
        {
            foreach (var item in items)
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var contentsRepository = new PortfolioContentIsolatedRepository(uow);
                    try
                    {
                        // A portfolio entry matches by ContentKey, and also by part id when the
                        // local document has one.
                        List<PortfolioContent> contents = downloaded.Where(portfolioContentDto => portfolioContentDto.ContentKey.Equals(item.DravevioDocumentId, StringComparison.OrdinalIgnoreCase)
                         && (string.IsNullOrEmpty(item.DravevioDocumentPartId) || item.DravevioDocumentPartId.Equals(portfolioContentDto.DravevioDocumentPartId, StringComparison.OrdinalIgnoreCase))).ToList();

                        if (contents.Any())
                        {
                            foreach (var content in contents)
                            {
                                int id = content.Id;
                                // The local row goes first. If the following request throws, the
                                // remaining entries for this document are not processed.
                                await contentsRepository.DeletePortfolioContentById(id);

                                var url = _urlGenerator.GetPortfoliosDeleteDocumentUrl(content.PortfolioGid, item.DravevioDocumentId, item.DravevioDocumentPartId);
                                await _downloadService.PostAsync<bool>(url);
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Only a document that is actually removed from the dictionary has its file and database
        /// row deleted and the event raised. An unknown key does nothing.
        /// </summary>
        public async Task DeleteDocument(LocalDocumentBO dto)
        {
            bool found = false;
            LocalDocumentBO toRemove = null;
            try
            {
                if (_cache == null)
                {
                    GetCache();
                }

                if (_cache != null)
                {
                    // Removal uses the exact concatenated key, with no id variations as in
                    // GetDocument. The removed instance, not dto, supplies the LocalPath for
                    // deleting the file.
                    found = _cache.TryRemove(dto.DravevioDocumentId + dto.DravevioDocumentPartId, out toRemove);
                }
            }
            catch (Exception) { }

            if (found)
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var documentRepository = new LocalDocumentIsolatedRepository(uow);
                    await DeleteDocumentInternal(documentRepository, toRemove);
                }
                LocalDocumentsChanged?.Invoke(this, new Tuple<string, string>(dto.DravevioDocumentId, dto.DravevioDocumentPartId));
            }
        }

        /// <summary>
        /// If no DravevioDocumentId is given, a new one is generated and the cache is rebuilt after
        /// insert. Otherwise file details are copied from storage when a matching file exists.
        /// </summary>
        public async Task CreateDocument(LocalDocumentBO dto)
        {
            // Set only for ids generated here, so that the entry just added under the new Guid is
            // dropped after the insert.
            bool shouldReloadCache = false;
            if (string.IsNullOrEmpty(dto.DravevioDocumentId))
            {
                // Generate DravevioDocumentId for internally created documents
                dto.DravevioDocumentId = Guid.NewGuid().ToString();
                shouldReloadCache = true;
            }
            else
            {
                // File details come only from a storage file whose id and part id match exactly.
                // Without one, the caller's values are kept.
                DocumentFile documentFile = _documentStorageService.GetAll().FirstOrDefault(document => document.DravevioDocumentId == dto.DravevioDocumentId
                                                        && document.DravevioDocumentPartId == dto.DravevioDocumentPartId);
                if (documentFile != null)
                {
                    dto.IsCreatedByUser = documentFile.IsUserCreated;
                    dto.LocalPath = documentFile.Path;
                    dto.ChangedDate = documentFile.ChangedDate;
                    dto.Size = documentFile.Size;
                    dto.ImportedDocument = documentFile.IsImportedDocument;
                }
            }

            // The cache is loaded first if nothing has read it yet. A duplicate key means no
            // insert and no event.
            if(GetCache().TryAdd(dto.DravevioDocumentId + dto.DravevioDocumentPartId, dto ))
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    // Assigns the next LocalIndex in the document's group, created by the user or
                    // downloaded, before inserting.
                    await CreateDocumentInternal(new LocalDocumentIsolatedRepository(uow), dto);
                    if (shouldReloadCache)
                    {
                        ClearCache();
                    }
                }
                // For an internally created document, the event carries the newly generated Guid
                // string as its id.
                LocalDocumentsChanged?.Invoke(this, new Tuple<string, string>(dto.DravevioDocumentId, dto.DravevioDocumentPartId));
            }
        }

        /// <summary>
        /// Returns silently when the key is not cached. If another writer replaces the cached
        /// instance between the read and TryUpdate, the compare fails and an exception is thrown,
        /// with nothing written.
        /// </summary>
        public async Task UpdateDocument(LocalDocumentBO dto)
        {
            if(!GetCache().TryGetValue(dto.DravevioDocumentId + dto.DravevioDocumentPartId, out LocalDocumentBO docFromCache))
            {
                return;
            }

            if (_cache.TryUpdate(dto.DravevioDocumentId + dto.DravevioDocumentPartId, dto, docFromCache))
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var localDocumentRepository = new LocalDocumentIsolatedRepository(uow);
                    var dtoFromDb = localDocumentRepository.GetByDravevioDocumentId(dto.DravevioDocumentId, dto.DravevioDocumentPartId);
                    if (dtoFromDb != null)
                    {
                        // The stored Id and Gid replace the caller's values, so the row written
                        // keeps its database identity.
                        dto.Id = dtoFromDb.Id;
                        dto.Gid = dtoFromDb.Gid;
                    }

                    await localDocumentRepository.InsertOrReplace(dto);
                }
            }
            else
            {
                throw new Exception("LocalDocumentService - method UpdateDocument: Unable to update local document.");
            }
        }

        /// <summary>
        /// Returns false when no row has this Gid, when the row's key is not cached, or when
        /// anything throws. If TryUpdate fails, nothing is written and true is still returned.
        /// </summary>
        public async Task<bool> RenameDocument(Guid documentGid, string name)
        {
            try
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var localDocumentRepository = new LocalDocumentIsolatedRepository(uow);
                    var existingDocument = localDocumentRepository.GetByGuid(documentGid);
                    if (existingDocument != null && GetCache().TryGetValue(existingDocument.DravevioDocumentId + existingDocument.DravevioDocumentPartId, out LocalDocumentBO docFromCache))
                    {
                        // The database row takes the new name, while every other listed field is
                        // copied from the cached document. The row then replaces that cached
                        // instance.
                        existingDocument.Name = name;
                        existingDocument.Size = docFromCache.Size;
                        existingDocument.DravevioDocumentId = docFromCache.DravevioDocumentId;
                        existingDocument.DravevioDocumentPartId = docFromCache.DravevioDocumentPartId;
                        existingDocument.ChangedDate = docFromCache.ChangedDate;
                        existingDocument.ImportedDocument = docFromCache.ImportedDocument;
                        existingDocument.IsCreatedByUser = docFromCache.IsCreatedByUser;
                        existingDocument.IsPersistent = docFromCache.IsPersistent;
                        existingDocument.LocalIndex = docFromCache.LocalIndex;
                        existingDocument.LocalPath = docFromCache.LocalPath;

                        if (_cache.TryUpdate(existingDocument.DravevioDocumentId + existingDocument.DravevioDocumentPartId, existingDocument, docFromCache))
                        {
                            await localDocumentRepository.Update(existingDocument);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes cached downloaded documents that are not persistent and either belong to no
        /// portfolio or still carry their id as their name. It then empties the PDF thumbnail
        /// folder and drops the dictionary.
        /// </summary>
        public async Task CleanupTemporaryFiles()
        {
            IEnumerable<LocalDocumentBO> documents = Documents();

            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioContentRepository = new PortfolioContentIsolatedRepository(uow);
                foreach (LocalDocumentBO item in documents.Where(doc => !doc.IsCreatedByUser && !doc.IsPersistent))
                {
                    if (!portfolioContentRepository.IsAddedToAnyPortfolio(item.DravevioDocumentId, item.DravevioDocumentPartId) ||
                        item.DravevioDocumentId == item.Name)
                    {
                        // DeleteDocument opens its own unit of work and raises
                        // LocalDocumentsChanged for each deletion.
                        await DeleteDocument(item);
                    }
                }

                _fileSystem.CreateEmptyDirectory(_pathManager.GetPdfThumbnailsPath());
                ClearCache();
            }
        }

        /// <summary>
        /// Makes the part id usable in a file name. For example, "a/b.c d" becomes
        /// "a_slash_b_dot_c&amp;nbsp;d". DecodeDravevioDocumentName reverses it, unless the input
        /// already contains one of the replacement tokens.
        /// </summary>
        public string EncodeDravevioDocumentName(string dravevioDocumentName)
        {
            return dravevioDocumentName?.Replace("/", "_slash_").Replace(".", "_dot_").Replace(" ", "&nbsp;");
        }

        public string DecodeDravevioDocumentName(string dravevioDocumentName)
        {
            // Example: "a_slash_b_dot_c&nbsp;d" becomes "a/b.c d".
            return dravevioDocumentName?.Replace("_slash_", "/").Replace("_dot_", ".").Replace("&nbsp;", " ");
        }

        /// <summary>
        /// Removes the file and local document row of each cached downloaded document that has no
        /// document item in the chosen database. Unlike DeleteDocument, it raises no event and
        /// leaves cache entries alone until ClearCache drops them all.
        /// </summary>
        public async Task CleanupDocumentsWithoutMetadata(bool inBackup = false)
        {
            IEnumerable<LocalDocumentBO> documents = Documents();

            using (var uow = inBackup == false ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var documentRepository = new DocumentItemRepository(uow);
                foreach (LocalDocumentBO document in documents.Where(doc => !doc.IsCreatedByUser))
                {
                    if (documentRepository.Get(document.DravevioDocumentId, document.DravevioDocumentPartId) == null)
                    {
                        var localDocumentRepository = new LocalDocumentIsolatedRepository(uow);
                        await DeleteDocumentInternal(localDocumentRepository, document);
                    }
                }
                
                ClearCache();
            }
        }

        public void CreateDocumentsUpdatesCache(DocumentUpdates changedDocuments)
        {
            IEnumerable<int> documentIds = changedDocuments.ChangedDocuments.Select(e => e.DocumentId);
            // Replaces any earlier set, so only the latest batch of changed ids counts.
            DocumentsUpdateCache = new List<int>(documentIds);
        }

        public void UpdateDocumentsUpdatesCache(int updatedDocumentId)
        {
            // Removes every occurrence of the id. A null set stays null.
            DocumentsUpdateCache = DocumentsUpdateCache?.Where(e => e != updatedDocumentId).ToList();
        }

        /// <summary>
        /// Acts only when both a database row and a cache entry exist. It refreshes file details
        /// from storage and sets IsPersistent on the database instance, which then replaces the
        /// cached one.
        /// </summary>
        public async Task MakeDocumentPersistent(string dravevioDocumentId, string dravevioDocumentPartId)
        {
            LocalDocumentBO document;

            using (var uow = _unitOfWorkFactory.Create())
            {
                var localDocumentRepository = new LocalDocumentIsolatedRepository(uow);
                document = localDocumentRepository.GetByDravevioDocumentId(dravevioDocumentId, dravevioDocumentPartId);
                if (document != null && GetCache().TryGetValue(dravevioDocumentId + dravevioDocumentPartId, out LocalDocumentBO docFromCache))
                {
                    DocumentFile documentFile = _documentStorageService.GetAll().FirstOrDefault(docFile => docFile.DravevioDocumentId == document.DravevioDocumentId
                                                            && docFile.DravevioDocumentPartId == document.DravevioDocumentPartId);
                    if (documentFile != null)
                    {
                        document.IsCreatedByUser = documentFile.IsUserCreated;
                        document.LocalPath = documentFile.Path;
                        document.ChangedDate = documentFile.ChangedDate;
                        document.Size = documentFile.Size;
                        document.ImportedDocument = documentFile.IsImportedDocument;
                    }

                    document.IsPersistent = true;
                    if (_cache.TryUpdate(dravevioDocumentId + dravevioDocumentPartId, document, docFromCache))
                    {
                        // The flag is written, and the portfolio synchronized, only when the
                        // cached instance was replaced.
                        await localDocumentRepository.SetIsPersistent(dravevioDocumentId, dravevioDocumentPartId);

                        if (_authenticationManager.IsUserLoggedIn)
                        {
                            // Runs only for a logged-in user, on the thread pool. This method does
                            // not wait for it.
                            Task.Run(() => SynchronizePortfolio(document));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Started with Task.Run and not awaited, so an exception outside the try block ends the
        /// returned task and is not observed by any caller.
        /// </summary>
        private async Task SynchronizePortfolio(LocalDocumentBO document)
        {
            // Declared outside the using block because the portfolio service needs them after the
            // unit of work is disposed.
            string documentId;
            Guid downloadedGuid;
            string partId;

            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new PortfolioIsolatedRepository(uow);
                repo.SetDownloadedToHidden();

                // The portfolio Gid becomes the target for both the server request and the local
                // content entry.
                PortfolioMeta hiddenPortfolio = await repo.GetDownloaded(_urlGenerator.GetPortfoliosGetUrl(), _downloadService);

                downloadedGuid = hiddenPortfolio.Gid;
                partId = document.DravevioDocumentPartId;
                documentId = document.DravevioDocumentId;

                var url =_urlGenerator.GetPortfoliosAddDocumentUrl(hiddenPortfolio.Gid.ToString("N"), documentId, _userCurrentSettings.Country, _userCurrentSettings.Language, ((int)_userCurrentSettings.BusinessStream).ToString(), partId);

                try
                {
                    // A false reply is retried once, and the second result is ignored. Exceptions
                    // from either request are only logged, and the method goes on.
                    if (!await _downloadService.PostAsync<bool>(url, urlType: UrlType.Relative))
                    {
                        await _downloadService.PostAsync<bool>(url, urlType: UrlType.Relative);
                    }
                }
                catch (Exception exc)
                {
                    LogHelper.UpdateSimpleLog("LocalDocumentService synchronize portfolio fails, exception: " + exc.Message);
                }
            }
            // The portfolio service is resolved at call time rather than through the constructor.
            IPortfolioService portfolioService = Resolver.Resolve<IPortfolioService>();
            // Adds a local content entry only when no hidden downloaded entry has this ContentKey.
            // The part id plays no part in this check.
            if ((await portfolioService.GetHiddenPortfolioDownloaded()).All(d => d.ContentKey != documentId))
            {
                await portfolioService.AddContentToPortfolioAsync(new PortfolioContentBO()
                    {
                        ContentType = ContentType.Pdf,
                        PortfolioGid = downloadedGuid,
                        IsVisibleInFavoritesForNonLogged = false,
                        DravevioDocumentPartId = partId,
                        ContentKey = documentId
                    }, downloadedGuid);
            }
        }

        /// <summary>
        /// Example: downloaded id "123", part "a/b" and an empty LocalPath give
        /// "123.a_slash_b.pdf". A null part gives "123..pdf". A user-created document uses its Gid
        /// as 32 hex digits plus the extension of LocalPath.
        /// </summary>
        public string GetFilename(LocalDocumentBO document)
        {
            string partId = EncodeDravevioDocumentName(document.DravevioDocumentPartId);
            string extension = string.IsNullOrEmpty(document.LocalPath) ? ".pdf" : Path.GetExtension(document.LocalPath);
            return document.IsCreatedByUser == false ? $"{document.DravevioDocumentId}.{partId}{extension}" : $"{document.Gid:N}{extension}";
        }

        /// <summary>
        /// A null dto is ignored. An IOException while deleting the file is ignored, so the
        /// database row is still removed.
        /// </summary>
        private async Task DeleteDocumentInternal(LocalDocumentIsolatedRepository documentRepository, LocalDocumentBO dto)
        {
            if (dto == null)
            {
                return;
            }

            try
            {
                if (_fileSystem.FileExists(dto.LocalPath))
                {
                    _fileSystem.DeleteFile(dto.LocalPath);
                }
            }
            catch (IOException) { }

            await documentRepository.Delete(dto.DravevioDocumentId, dto.DravevioDocumentPartId);
        }

        private static async Task CreateDocumentInternal(LocalDocumentIsolatedRepository documentRepository, LocalDocumentBO dto)
        {
            int newIndex = documentRepository.GetMaxLocalIndex(dto.IsCreatedByUser);

            // For example, a maximum of 4 among documents of the same IsCreatedByUser group gives
            // 5.
            dto.LocalIndex = newIndex + 1;
            await documentRepository.Insert(dto);
        }

        /// <summary>
        /// Clears the shared instance before dropping it, so any pending enumeration holding it
        /// sees it empty. GetCache then rebuilds on the next call.
        /// </summary>
        private void ClearCache()
        {
            if (_cache == null)
            {
                return;
            }

            _cache.Clear();
            _cache = null;
        }

        /// <summary>
        /// Builds the dictionary on first use and reuses it until ClearCache.
        /// </summary>
        private ConcurrentDictionary<string, LocalDocumentBO> GetCache()
        {
            if (_cache != null)
            {
                return _cache;
            }

            _cache = GetDocuments();

            return _cache;
        }

        /// <summary>
        /// The key is DravevioDocumentId + DravevioDocumentPartId, so when two files produce the same key,
        /// only the first is kept.
        /// </summary>
        private ConcurrentDictionary<string, LocalDocumentBO> GetDocuments()
        {
            IEnumerable<DocumentFile> localDocuments = _documentStorageService.GetAll();
            List<LocalDocumentBO> documents = new List<LocalDocumentBO>();

            foreach (DocumentFile local in localDocuments)
            {
                documents.Add(new LocalDocumentBO
                {
                    Gid = local.Guid,
                    DravevioDocumentId = local.DravevioDocumentId,
                    DravevioDocumentPartId = local.DravevioDocumentPartId,
                    IsCreatedByUser = local.IsUserCreated,
                    LocalPath = local.Path,
                    ChangedDate = local.ChangedDate,
                    Size = local.Size,
                    ImportedDocument = local.IsImportedDocument
                });
            }

            // fill the rest of data from extra table
            documents = FillAdditionalDocumentData(documents);

            var tempCache = new ConcurrentDictionary<string, LocalDocumentBO>();
            foreach (LocalDocumentBO doc in documents)
            {
                tempCache.TryAdd(doc.DravevioDocumentId + doc.DravevioDocumentPartId, doc);
            }
            return tempCache;
        }

        /// <summary>
        /// Matches each file to its local document row, by Gid for user-created documents and by id
        /// plus part for downloaded ones. Values from a matching row overwrite the ids, Gid, name,
        /// LocalIndex and IsPersistent taken from the file.
        /// </summary>
        private List<LocalDocumentBO> FillAdditionalDocumentData(List<LocalDocumentBO> documents)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var localDocumentRepository = new LocalDocumentIsolatedRepository(uow);
                foreach (LocalDocumentBO document in documents)
                {
                    LocalDocumentBO dto =
                        document.IsCreatedByUser
                            ? localDocumentRepository.GetByGuid(document.Gid)
                            : localDocumentRepository
                                .GetByDravevioDocumentId(document.DravevioDocumentId, document.DravevioDocumentPartId);

                    if (dto == null)
                    {
                        // fill default metadata for the document
                        document.Name = document.IsCreatedByUser ? document.Gid.ToString("N") : document.DravevioDocumentId;
                        // Only downloaded documents can recover a title and a fresh Gid from their
                        // document item.
                        if (document.IsCreatedByUser == false)
                        {
                            TryRestoreDravevioDocumentMetadata(document, uow);
                        }
                    }
                    else
                    {
                        document.DravevioDocumentId = dto.DravevioDocumentId;
                        document.DravevioDocumentPartId = dto.DravevioDocumentPartId;
                        document.Gid = dto.Gid;
                        document.Name = dto.Name;
                        document.LocalIndex = dto.LocalIndex;
                        document.IsPersistent = dto.IsPersistent;
                    }

                    // This id is not written back here, so each rebuild assigns a different one.
                    if (string.IsNullOrEmpty(document.DravevioDocumentId))
                    {
                        // Generate DravevioDocumentId for internally created documents
                        string dravevioDocumentId = Guid.NewGuid().ToString();
                        document.DravevioDocumentId = dravevioDocumentId;
                    }
                }
            }

            return documents;
        }

        /// <summary>
        /// With no document item, the document keeps the default name. Otherwise it takes the
        /// item's title and a new Gid, which is different on each rebuild.
        /// </summary>
        private static void TryRestoreDravevioDocumentMetadata(LocalDocumentBO document, IUnitOfWork uow)
        {
            var documentRepository = new DocumentItemRepository(uow);
            DocumentItem documentItem = documentRepository.Get(document.DravevioDocumentId, document.DravevioDocumentPartId);

            if (documentItem == null)
            {
                return;
            }
            
            document.Name = documentItem.Title;
            document.Gid = Guid.NewGuid();
        }
    }
}
