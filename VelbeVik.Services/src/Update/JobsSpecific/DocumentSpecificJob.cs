/*
 * Builds and applies document metadata updates. PrepareDocumentsDownloadUrls chooses between a
 * full snapshot URL and an incremental changes URL. DeserializeDocuments turns the downloaded
 * payload, plus a second changes download, into DocumentItem objects and removal ids.
 * SaveDocumentsToDb merges them with the stored rows and rewrites the table. BuildDocumentItemsFts
 * then rebuilds the full-text index and records the document ETag.
 * GetTablesForDocumentsUpdateAsync must run before URLs are generated, because it pushes the
 * server snapshot and labels versions into the shared _urlGenerator.
 * TryDownloadSelectedDocumentsAsync separately downloads document files for offline use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Language;
using VelbeVik.Services.Search;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.DataAccess;
using Newtonsoft.Json;
using Xamarin.Forms;
using static VelbeVik.Services.Update.UpdateService;

namespace VelbeVik.Services.Update.JobsSpecific
{
    public class DocumentSpecificJob : SpecificJobBase
    {
        /// <summary>
        /// Returns exactly one download job. A full snapshot is chosen on a forced update, when no
        /// local snapshot version exists, or when it differs from the server's. For example, local
        /// 5 and server 6 gives the snapshot URL. Otherwise the changes URL is used. If no update
        /// id is stored, the URL stays empty.
        /// </summary>
        public static async Task<IEnumerable<UpdateJobToDownload>> PrepareDocumentsDownloadUrls(UpdateType updateType,
            int? currentSnapshotVersion, int serverSnapshotVersion, int? currentDocumentUpdateId, UpdateJob job,
            CancellationToken currentCancellationToken)
        {
            string url = string.Empty;
            bool freshSnapshot;

            // The null check is explicit, but a null currentSnapshotVersion would also make the
            // inequality true, so both tests select the snapshot.
            if (updateType == UpdateType.ForceUpdate || (currentSnapshotVersion == null ||
                serverSnapshotVersion != currentSnapshotVersion))
            {
                url = _urlGenerator.GetUrl(typeof(DocumentItem));
                freshSnapshot = true;
            }
            else
            {
                if (currentDocumentUpdateId != null)
                {
                    // This costs one server round trip, which fetches the cache id needed to build
                    // the changes URL.
                    url = await PrepareAndGetCachedDocumentChangesUrl((int) currentDocumentUpdateId,
                        currentCancellationToken);
                }

                // FreshSnapshot travels with the job as ExtraJobData. DeserializeDocuments and
                // MergeDocuments later read it to decide whether stored rows are discarded.
                freshSnapshot = false;
            }

            return new[]
            {
                new UpdateJobToDownload
                {
                    UpdateJob = job,
                    Url = url,
                    ExtraJobData = new ExtraDocumentsData {FreshSnapshot = freshSnapshot}
                }
            };
        }
        
        /// <summary>
        /// inCurrent selects the live database (true) or the update copy (false). A missing or
        /// empty setting yields null. A stored value that is not an integer makes Int32.Parse throw
        /// FormatException.
        /// </summary>
        public static int? GetCurrentDocumentUpdateId(bool inCurrent = true)
        {
            string stringVersionId;

            using (var uow = inCurrent ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var clientSettingsRepo = new ClientSettingsRepository(uow);
                stringVersionId = clientSettingsRepo.GetString(ClientSettingType.DocumentUpdateId, string.Empty);
            }

            if (string.IsNullOrEmpty(stringVersionId))
            {
                LogHelper.UpdateSimpleLog("GetCurrentDocumentUpdateId returns null");
                return null;
            }

            var intVersion = Int32.Parse(stringVersionId);
            LogHelper.UpdateSimpleLog("GetCurrentDocumentUpdateId returns {0}", intVersion);
            return intVersion;
        }

        /// <summary>
        /// Pinyin is generated only for the CN country setting, and only when the item has none
        /// yet, so existing values are never overwritten. IsUserLanguage is an exact,
        /// case-sensitive comparison after trimming, with null treated as empty. Any exception is
        /// logged and rethrown to the caller.
        /// </summary>
        public static void SetDocumentItemsTitleLanguageAndDescription(DocumentItem item)
        {
            try
            {
                if (LocalizationUtil.CompareToString
                        (Countries.CN, _userCurrentSettings.Country) && string.IsNullOrEmpty(item.TitlePinyin))
                {
                    item.TitlePinyin = _pinyinTranslatorService.Translate(item.Title);
                }

                item.IsUserLanguage =
                    (_userCurrentSettings.Language??"").Trim() == (item.Language??"").Trim();
            }
            catch (Exception ex)
            {
                LogHelper.UpdateSimpleLog(ex);
                throw;
            }
        }

        /// <summary>
        /// Defaults to the update copy database. Cancellation is checked at three points, and all
        /// of them come before ClearTable. A cancelled run therefore returns without touching the
        /// existing index rows.
        /// </summary>
        public static async Task BuildDocumentItemsFtsTableAsync(bool useCurrentDb = false, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            using (var uow = useCurrentDb ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var docFtsRepo = new Base.Repository.Repository<DocumentFts>(uow);
                var documentItemRepository = new DocumentItemRepository(uow);

                // The list is materialised because it is enumerated twice: once by Spotlight on
                // iOS and once for the FTS rows. Its Content values are also rewritten in place
                // below.
                var docs = documentItemRepository.GetAllForIndexing().ToList();

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Spotlight receives the same list object before its Content is rewritten by
                    // the loop below.
                    Resolver.Resolve<ICoreSpotlightService>().IndexDocuments(docs);
                }

                for (var i = 0; i < docs.Count; i++)
                {
                    var item = docs[i];

                    if (item.Content != null)
                    {
                        item.Content = item.Content.RemoveSoftHyphens();
                    }
                    // This runs for every document, including those whose Content was null. Soft
                    // hyphens are removed first, then line breaks are stripped, then the text is
                    // tokenized with the " " and "aa" arguments.
                    item.Content =
                        StringGuidStreamAndJsonHelper.TokenizeContent(StringGuidStreamAndJsonHelper.StripBreaks(item.Content), " ", "aa");
                }

                // The projection is lazy and is only enumerated inside InsertAll, after the table
                // has been cleared.
                var docFts = docs.Select(x => new DocumentFts(x.Id, x.Content));

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                await docFtsRepo.ClearTable();
                await docFtsRepo.InsertAll(docFts);
                // Optimisation runs after the full insert, against the same unit of work.
                await uow.OptimizeFtsTable<DocumentFts, int>();
            }
        }

        /// <summary>
        /// Downloads a dictionary from a relative URL and reads its "CurrentUpdateIdForCache"
        /// entry, which Convert.ToInt32 turns into an int. That id and currentDocumentUpdateId
        /// together form the changes URL. A response without that key throws KeyNotFoundException.
        /// </summary>
        public static async Task<string> PrepareAndGetCachedDocumentChangesUrl(int currentDocumentUpdateId,
            CancellationToken cancellationToken)
        {
            var resultDownloaded = await _downloadService.GetAsync<Dictionary<string, object>>
                (_urlGenerator.GetDocumentChangesParamsForCacheUrl(currentDocumentUpdateId, true),
                    Download.UrlType.Relative, cancellationToken);

            return _urlGenerator.GetDocumentChangesUrl(currentDocumentUpdateId,
                Convert.ToInt32(resultDownloaded["CurrentUpdateIdForCache"]));

        }

        /// <summary>
        /// Entries whose Fe (file extension) is null, empty, whitespace or exactly "rar" are
        /// dropped. The remaining short field names are copied one to one onto DocumentItem
        /// properties.
        /// </summary>
        public static List<DocumentItem> DeserializeDocuments(string source)
        {
            return StringGuidStreamAndJsonHelper.UnpackPackedJson<MinifiedDocument>(source)
                .Where(d => !string.IsNullOrEmpty(d.Fe) && !string.IsNullOrWhiteSpace(d.Fe) && d.Fe != "rar")
                .Select(x => new DocumentItem
                {
                    DocumentId = x.DId,
                    DravevioDocumentId = x.AId,
                    DravevioDocumentPartId = x.AdpId,
                    DravevioRevisionId = x.ArId,
                    ChangedDate = x.Cd,
                    DocumentKind = x.Dk,
                    IsInternal = x.I,
                    Title = x.T,
                    Description = x.D,
                    Summary = x.Sum,
                    Language = x.Lc,
                    Size = x.S,
                    FileExtension = x.Fe,
                    BusinessStream = x.Bs
                })
                .ToList();
        }

        /// <summary>
        /// Produces the full document list to be written. When freshSnapshot is true, stored rows
        /// are ignored. Stored rows with DocumentId 0 are dropped, and duplicate ids keep their
        /// first row. downloadedItems must have unique DocumentIds: ToDictionary and
        /// SingleOrDefault throw on duplicates.
        /// </summary>
        public static async Task<List<DocumentItem>> MergeDocuments(IUnitOfWork uow,
            IEnumerable<DocumentItem> downloadedItems,
            IEnumerable<int> documentsToRemoveEnumerable,
            bool freshSnapshot)
        {
            var downloadedDocs = downloadedItems.ToList();
            var documentItemRepository = new DocumentItemRepository(uow);

            var documentsToRemoveSet = new HashSet<int>(documentsToRemoveEnumerable);

            var existingDocs = freshSnapshot ?
                new List<DocumentItem>() :
                (await documentItemRepository.GetAll())
                .DistinctBy(e => e.DocumentId)
                .Where(e => e.DocumentId != 0)
                .ToList();

            List<DocumentItem> mergedDocs;

            // Removals are applied to downloaded docs in both branches. In the other branch they
            // also filter stored docs, so an id listed as removed is never kept.
            if (existingDocs.Count == 0)
            {
                mergedDocs = downloadedDocs
                    .Where(doc => !documentsToRemoveSet.Contains(doc.DocumentId))
                    .ToList();
            }
            else
            {
                // This dictionary tracks downloaded documents not yet matched to a stored one.
                // Whatever remains after the join is new.
                var downloadedItemsDictionary = downloadedDocs.ToDictionary(e => e.DocumentId, e => e);

                // Example: stored {1,2,3}, downloaded {2,4}, removed {3}. This gives 1 (stored), 2
                // (downloaded copy), then 4 appended. Stored order comes first and new documents
                // follow.
                mergedDocs = existingDocs
                    .Where(existingDoc => !documentsToRemoveSet.Contains(existingDoc.DocumentId))
                    .GroupJoin(downloadedDocs,
                        existing => existing.DocumentId,
                        downloaded => downloaded.DocumentId,
                        (existing, downloaded) =>
                        {
                            var dwn = downloaded.SingleOrDefault();
                            if (dwn == null)
                            {
                                return existing;
                            }
                            else
                            {
                                // Removing the matched entry during the join keeps a replaced
                                // document from being appended a second time by AddRange.
                                downloadedItemsDictionary.Remove(dwn.DocumentId);
                                return dwn;
                            }
                        })
                    .ToList();

                // Evaluated after ToList above, so the dictionary then holds only unmatched
                // downloads.
                mergedDocs.AddRange(downloadedItemsDictionary.Values
                    .Where(doc => !documentsToRemoveSet.Contains(doc.DocumentId)));
            }

            return mergedDocs;
        }

        public static async Task<List<TableSettings>> GetTablesForDocumentsUpdateAsync()
        {
            //clear update date to get snapshot
            var versionInfoFromServer = await _dataVersionInfoService.GetVersionInformationFromServer(0);

            // The snapshot version is written to client settings and pushed into _urlGenerator
            // before anything else builds document URLs.
            using (var uow = _unitOfWorkFactory.Create())
            {
                //update database with current update id and time to generate correct urls
                var clientSettingsRepo = new ClientSettingsRepository(uow);
                await clientSettingsRepo.InsertOrReplace(new ClientSetting(
                    ClientSettingType.ServerDocumentSnapshotVersion,
                    versionInfoFromServer.DocumentSnapshotVersion.ToString()));
                LogHelper.UpdateSimpleLog(
                    $"Setting ClientSettingType.ServerDocumentSnapshotVersion to {versionInfoFromServer.DocumentSnapshotVersion}");

                _urlGenerator.SetSnapshotVersion(versionInfoFromServer.DocumentSnapshotVersion);
                _urlGenerator.SetLabelsVersion(versionInfoFromServer.LabelsVersion);
            }
            // This runs between the two units of work, after the URL generator is updated.
            await VersionSpecificJob.SetDataVersionIdForDownloadAsync(true, versionInfoFromServer.Id, versionInfoFromServer.Date);

            // The returned list always holds the single TableSettings row for the DocumentItem
            // table.
            var downloadJobs = new List<TableSettings>();
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new TableSettingsRepository(uow);

                var tableContent = repo.Get(TableInfoRetriever.GetTableName(typeof(DocumentItem)));

                downloadJobs.Add(tableContent);

                return downloadJobs;
            }
        }

        /// <summary>
        /// Documents are downloaded one at a time. A failure does not stop the loop, so every
        /// document is attempted. An empty sequence returns true.
        /// </summary>
        public static async Task<bool> TryDownloadSelectedDocumentsAsync(IEnumerable<DocumentItem> documents,
            IProgress<DownloadBytesProgress> progressReporter, CancellationToken cancellationToken)
        {
            var allDocumentsDownloaded = true;
            foreach (var item in documents)
            {
                DocumentItem newDocument;
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var documentItemRepository = new DocumentItemRepository(uow);
                    // The stored row, looked up by document and part id, is preferred over the
                    // passed item. The passed item is used only when no row exists.
                    newDocument = documentItemRepository.Get(item.DravevioDocumentId, item.DravevioDocumentPartId);
                }

                if (newDocument == null)
                {
                    newDocument = item;
                }
	            LogHelper.UpdateSimpleLog("DownloadDocumentOffline started " + newDocument.DravevioDocumentId);
                var result = await _documentService.StartDownloadDocumentOfflineAsync(
                    newDocument, progressReporter, cancellationToken);
	            LogHelper.UpdateSimpleLog("DownloadDocumentOffline finished " + newDocument.DravevioDocumentId);
				// Any result other than Downloaded counts as a failure for the overall return
				// value.
				if (result != DocumentDownloadResult.Downloaded)
                {
                    allDocumentsDownloaded = false;
                }
            }
            return allDocumentsDownloaded;
        }

        /// <summary>
        /// Empty content that deserializes to nothing is an error only for a forced update or a
        /// fresh snapshot. Otherwise it means "no changes" and returns an empty list. Non-empty
        /// content that still parses to null falls through and returns the current empty
        /// dictionary, with extraData unchanged.
        /// </summary>
        public static async Task<DeserializedJobData> DeserializeDocuments(UpdateType updateType, DownloadedJobData downloadedData, UpdateJob job,
            CancellationToken cancellationToken, IProgress<DownloadBytesProgress> progressReporter,
            bool isDocumentUpdateEnabled, int serverSnapshotVersion)
        {
            using (var stream = new MemoryStream(downloadedData.Content))
            using (var reader = new StreamReader(stream))
            {
                var extraData = (ExtraDocumentsData) downloadedData.ExtraJobData;

                var minifiedDocumentUpdate = JsonConvert.DeserializeObject<MinifiedDocumentUpdate>(await reader.ReadToEndAsync());

                if (downloadedData.Content.Length == 0 && minifiedDocumentUpdate == null)
                {
                    if (updateType == UpdateType.ForceUpdate || extraData.FreshSnapshot)
                    {
                        LogHelper.UpdateSimpleLog("Unable to download documents snapshot");
                        throw new Exception("Unable to download documents snapshot");
                    }
                    
                    LogHelper.UpdateSimpleLog("Documents metadata: no changes made");

                    return new DeserializedJobData
                    {
                        UpdateJob = job,
                        Data = new List<DocumentItem>(),
                        ItemType = typeof(DocumentItem),
                        ExtraJobData = extraData
                    };
                }

                Dictionary<int, DocumentItem> docsItems = new Dictionary<int, DocumentItem>();
                if (minifiedDocumentUpdate != null)
                {
                    // These values may be overwritten further down if the changes download returns
                    // data.
                    extraData.UpdateId = minifiedDocumentUpdate.UId;
                    extraData.RemovedDocuments = minifiedDocumentUpdate.RemovedDocuments;

                    var items = DeserializeDocuments(minifiedDocumentUpdate.Data)
                        .DistinctBy(d => d.DocumentId);

                    // Keying by DocumentId after DistinctBy gives each id one item, which
                    // MergeDocuments relies on.
                    docsItems = items.ToDictionary(doc => doc.DocumentId, doc => doc);

                    var updateId = extraData.UpdateId;
                    if (updateType == UpdateType.ForceUpdate)
                    {
                        // On a forced update, the server snapshot version stands in as the
                        // starting update id for the changes request.
                        updateId = serverSnapshotVersion;
                    }

                    var url = await PrepareAndGetCachedDocumentChangesUrl(updateId, cancellationToken);
                    LogHelper.UpdateSimpleLog("Downloading {0}", url);

                    var changedDocsRaw =
                        await ContentSpecificJob.DecompressContentAsync(
                            await _downloadUpdateHelper.DownloadServerDataAsync(url,
                                isDocumentUpdateEnabled, cancellationToken, progressReporter));

                    // An empty decompressed payload means no changes. The snapshot items are
                    // returned as they are.
                    if (changedDocsRaw.Length != 0)
                    {
                        using (var changesStream = new MemoryStream(changedDocsRaw))
                        using (var changesReader = new StreamReader(changesStream))
                        {
                            var data = JsonConvert.DeserializeObject<MinifiedDocumentUpdate>(await changesReader.ReadToEndAsync());

                            if (data != null)
                            {
                                extraData.UpdateId = data.UId;
                                extraData.RemovedDocuments = data.RemovedDocuments;

                                foreach (var newItem in DeserializeDocuments(data.Data))
                                {
                                    if (docsItems.ContainsKey(newItem.DocumentId))
                                    {
                                        // A change replaces an existing item only when the
                                        // languages match. An item with the same id in another
                                        // language keeps the snapshot version. Unknown ids are
                                        // added.
                                        if (docsItems[newItem.DocumentId].Language == newItem.Language)
                                        {
                                            docsItems[newItem.DocumentId] = newItem;
                                        }
                                    }
                                    else
                                    {
                                        docsItems.Add(newItem.DocumentId, newItem);
                                    }
                                }
                            }
                        }
                    }
                }

                return new DeserializedJobData
                {
                    UpdateJob = job,
                    Data = docsItems.Select(e => e.Value).ToList(),
                    ItemType = typeof(DocumentItem),
                    ExtraJobData = extraData
                };
            }
        }

        /// <summary>
        /// ChangedDate is re-tagged as UTC without converting its value. Rows are merged against
        /// the live database and written to a cleared table. The snapshot version is stored only
        /// when one is given. If ExtraJobData is not ExtraDocumentsData, nothing is removed and the
        /// merge is treated as not fresh.
        /// </summary>
        public static async Task SaveDocumentsToDb(DeserializedJobData deserializedData, int? documentsSnapshotVersion)
        {
            var docs = deserializedData
                .Data.OfType<DocumentItem>()
                .ToList();
            var updatingData = deserializedData.ExtraJobData as ExtraDocumentsData;

            foreach (var documentItem in docs)
            {
                documentItem.ChangedDate = DateTime.SpecifyKind(documentItem.ChangedDate, DateTimeKind.Utc);
                SetDocumentItemsTitleLanguageAndDescription(documentItem);
            }

            using (var uow = _unitOfWorkFactory.Create())
            {
                await DbHelper.SaveToClearedDatabaseTableAsync(
                    await MergeDocuments(uow, docs, updatingData?.RemovedDocuments ?? new int[0], updatingData?.FreshSnapshot ?? false),
                    _unitOfWorkFactory);
            }

            // Runs only after the table write has completed.
            await _documentService.UpdateIsUpdatedStatusAsync(true);

            //save document snapshot version
            if (documentsSnapshotVersion != null)
            {
                await SnapshotSpecificJob.UpdateSnapshotVersionAsync((int)documentsSnapshotVersion);
            }
        }

        /// <summary>
        /// The FTS rebuild is skipped on the first update, but the document ETag is refreshed in
        /// every case. completedJobs is a by-value int, so incrementing it affects only the second
        /// progress report, not the caller's count.
        /// </summary>
        public static async Task BuildDocumentItemsFts(UpdateType updateType,
            IProgress<UpdateJobProgress> updateJobProgressReporter, CancellationToken ct, int totalJobsForProgressReporter, int completedJobs)
        {
            updateJobProgressReporter.Report(new UpdateJobProgress(in completedJobs, totalJobsForProgressReporter, "Update_IndexDocuments".Localize()));

            if (updateType != UpdateType.FirstUpdate)
            {
                await BuildDocumentItemsFtsTableAsync(false, ct);
            }
            // false targets the update copy database, so the ETag is stored next to the data just
            // indexed.
            await EtagSpecificJob.UpdateETagAsync(
                _urlGenerator.GetUrl(typeof(DocumentItem)),
                ClientSettingType.DocumentETag,
                false,
                ct);
            ++completedJobs;
            updateJobProgressReporter.Report(new UpdateJobProgress(in completedJobs, totalJobsForProgressReporter, null));
        }
    }
}
