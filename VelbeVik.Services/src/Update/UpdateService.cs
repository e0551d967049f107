/*
 * Downloads server content into the app's local database, and also reports whether an update is
 * due and how large it would be. UpdateAsync, GetUpdateSizeAsync and IsUpdateRequiredAsync share
 * the _isDuringUpdate flag under _locker and hold back while it is set. ScheduleTablesUpdate
 * narrows an ordered set of per-table actions to the tables the server lists, and both the size
 * estimate and the update read that set. UpdateAsync writes changed tables into a database copy
 * through a dataflow pipeline: URL preparation, download, decompression, deserialization, then a
 * single-threaded save, with images split off to their own save block. Portfolio sync, index
 * builds, sub-products and the swap of the copy into the main database follow, and version
 * settings are finalized last.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.BusinessStream;
using VelbeVik.Services.Utilities.DataAccess;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.ConcurentTaskManager;
using DRAVEVIO.DRASALIN.Common.Utilities.DownloadStatistics;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.CommunicationModel;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.EFinder;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.CaseStudies;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.DbInitializer;
using VelbeVik.Services.Download;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Events;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Label;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.News;
using VelbeVik.Services.Network;
using VelbeVik.Services.Partner;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.PriceList;
using VelbeVik.Services.ProductComments;
using VelbeVik.Services.SvgIcons;
using VelbeVik.Services.Tools;
using VelbeVik.Services.Training;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.Webinars;
using VelbeVik.Services.Update.Interfaces;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Update.JobsSpecific;
using VelbeVik.Services.Update.Model;
using VelbeVik.SubViews.DashboardDynamicTiles;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using Xamarin.Forms;

namespace VelbeVik.Services.Update
{
    /// <summary>
    /// Per-run state lives in instance fields: the token, the byte reporter, the cached image list
    /// and the update flag. One instance therefore serves one update at a time, and the finally
    /// block of UpdateAsync resets that state for the next run.
    /// </summary>
    public class UpdateService : IUpdateService
    {
        /// <summary>
        /// Job-to-type lookup used by the default URL branch and by the default deserializer. A job
        /// missing from it fails in either place with KeyNotFoundException, which the URL stage
        /// wraps and rethrows.
        /// </summary>
        private static readonly Dictionary<UpdateJob, Type> UpdateJobToTypeMap = UpdateServiceDictionaries.UpdateJobToTypeMap;
        /// <summary>
        /// Each entry is a function, so the label text is produced each time a progress report
        /// calls it rather than once when the class loads.
        /// </summary>
        private static readonly Dictionary<UpdateJob, Func<string>> UpdateJobToLabelMap = UpdateServiceDictionaries.UpdateJobToLabelMap;
        /// <summary>
        /// Translates server table names into jobs. UpdateAsync logs and skips any table name that
        /// is not present here, so such a table is neither downloaded nor saved.
        /// </summary>
        private static readonly Dictionary<string, UpdateJob> TableNameToUpdateJobMap = UpdateServiceDictionaries.TableNameToUpdateJobMap;
        /// <summary>
        /// Static, so every instance shares the result. UpdateAsync writes it after the portfolio
        /// sync and reads it straight away to decide whether the importer runs.
        /// </summary>
        private static bool _isPortfolioUploadSuccessful = false;

        private readonly IAppConstantsService _appConstantsService;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IBusinessStreamService _businessStreamService;
        private readonly ICountryInfoService _countryInfoService;
        private readonly IDatabaseBackupManager _databaseBackupManager;
        private readonly IDataVersionInfoService _dataVersionInfoService;
        private readonly IDocumentService _documentService;
        private readonly IDownloadService _downloadService;
        private readonly IDownloadUpdateHelper _downloadUpdateHelper;
        private readonly IFileSystem _fileSystem;
        private readonly IImporter _importer;
        /// <summary>
        /// Jobs whose download may be partial. UpdateAsync asks only about Documents, and with the
        /// list built in the constructor that answer is false.
        /// </summary>
        private readonly List<UpdateJob> _jobsWithPartialDownloadEnabled;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IMessenger _messenger;
        private readonly INetworkManager _networkManager;
        private readonly IOfflineImagesService _offlineImagesService;
        /// <summary>
        /// Holds one action per table identifier in a fixed order. Its enabled set is the filter
        /// that GetUpdateSizeAsync applies and that UrlSpecificJob receives, and UpdateAsync
        /// re-enables every action when it ends.
        /// </summary>
        private readonly OrderedAsyncOperationsManager<string> _operationsManager;
        private readonly IPathManager _pathManager;
        private readonly IPopupManager _popupManager;
        private readonly ISubProductService _subProductService;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IUserCurrentSettings _userCurrentSettings;
        /// <summary>
        /// Created in the constructor; UpdateAsync blocks on it before choosing the tables to
        /// update.
        /// </summary>
        private readonly ManualResetEvent _versionCheckResetEvent;
        private readonly IWaitableDocumentDownloadManager _waitableDocumentDownloadManager;
        /// <summary>
        /// Guards _isDuringUpdate. The update, the size estimate and the version check all set and
        /// clear that flag.
        /// </summary>
        private readonly object _locker = new object();
        private readonly IUserProfileService _userProfileService;
        /// <summary>
        /// Token of the running update, shared with the pipeline stages and the helper jobs.
        /// Outside an update it is CancellationToken.None, which is what GetUpdateSizeAsync falls
        /// back to and what AcquireSeedDataAsync passes to its loads.
        /// </summary>
        private CancellationToken _currentCancellationToken;
        /// <summary>
        /// Set when the user forces a single-zip image download. It makes the old image files be
        /// removed after the swap, even though single-zip mode drops the per-image job, and it is
        /// reset at the end of a run that completes.
        /// </summary>
        private bool _forceCleanOldImages;
        /// <summary>
        /// Image list built by the URL fill or by the size estimate and reused by the Images job.
        /// GetUpdateSizeAsync fetches it again when its DataVersionId differs from the download
        /// version, and UpdateAsync clears it in finally.
        /// </summary>
        private UpdateImagesToDownloadDTO _imagesToDownload;
        /// <summary>
        /// True while an update, a size estimate or a version check is running; every write to it
        /// happens under _locker.
        /// </summary>
        private bool _isDuringUpdate;
        /// <summary>
        /// Byte-level progress sink for the running update, handed to the download, news, document
        /// and image helpers, and set to null in finally.
        /// </summary>
        private IProgress<DownloadBytesProgress> _progressReporter;

        /// <summary>
        /// Stores the injected services. The country info service is obtained from its factory
        /// once, here, and is not fetched again for each update.
        /// </summary>
        public UpdateService(IFileSystem fileSystem,
            IPathManager pathManager,
            IUnitOfWorkFactory unitOfWorkFactory,
            IUrlGenerator urlGenerator,
            IDownloadService downloadService,
            INetworkManager networkManager,
            IDatabaseBackupManager databaseBackupManager,
            IPopupManager popupManager,
            IUserCurrentSettings userCurrentSettings,
            IImporter importer,
            IMessenger messenger,
            IOfflineImagesService imagesService,
            ILocalDocumentService localDocumentService,
            ICountryInfoServiceFactory countryInfoServiceFactory,
            IDocumentService documentService,
            IDataVersionInfoService dataVersionInfoService,
            ISubProductService subProductService,
            IAppConstantsService appConstantsService,
            IBusinessStreamService businessStreamService, 
            IDownloadUpdateHelper downloadUpdateHelper,
            IWaitableDocumentDownloadManager waitableDocumentDownloadManager,
            IAuthenticationManager authenticationManager,
            IUserProfileService userProfileService)
        {
            _fileSystem = fileSystem;
            _pathManager = pathManager;
            _unitOfWorkFactory = unitOfWorkFactory;
            _urlGenerator = urlGenerator;
            _downloadService = downloadService;
            _networkManager = networkManager;
            _databaseBackupManager = databaseBackupManager;
            _popupManager = popupManager;
            _userCurrentSettings = userCurrentSettings;
            _userProfileService = userProfileService;
            _importer = importer;
            _messenger = messenger;
            _offlineImagesService = imagesService;
            _localDocumentService = localDocumentService;
            _documentService = documentService;
            _dataVersionInfoService = dataVersionInfoService;
            _subProductService = subProductService;
            _appConstantsService = appConstantsService;
            _businessStreamService = businessStreamService;
            _downloadUpdateHelper = downloadUpdateHelper;
            _waitableDocumentDownloadManager = waitableDocumentDownloadManager;
            _authenticationManager = authenticationManager;
            _countryInfoService = countryInfoServiceFactory.GetCountryInfoService();
            _versionCheckResetEvent = new ManualResetEvent(true);

            // ImagesSingleZip is the only entry, so IsPartialDownloadEnabled returns true for that
            // job alone.
            _jobsWithPartialDownloadEnabled = new List<UpdateJob>
            {
                UpdateJob.ImagesSingleZip
            };

            // Order of the operations manager's actions; each identifier is a table name matched
            // against TableSettings.TableName in ScheduleTablesUpdate and the size estimate. The
            // entry with a null identifier can never match a table name, so ScheduleTablesUpdate
            // always disables it.
            _operationsManager = new OrderedAsyncOperationsManager<string>(new[]
            {
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(CountryItem)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(AppConfiguration)), true, true),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(LanguageItem)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(ToolItem)), true, false),
                new ManagedAsyncAction<string>(null, true, true),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(ContentItem.ContentItem)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(OfflineImageSize)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(NavigationItem)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(LocalizedLabel)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(DocumentItem)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(NewsItem)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(EventItem)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(Portfolio.Portfolio)), true, true),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(PartnerData)), true, true),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(TrainingItem)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(TrainingProductMap)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(ContentItemIndustries)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(ContentItemIAServices)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(ContentItemRelationships)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(ProductComment)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(CaseStudy)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(Webinar)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(PriceItem)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(DashboardUrlTile)), true, false),
                new ManagedAsyncAction<string>(TableInfoRetriever.GetTableName(typeof(SvgIcon)), true, false)
            });
        }

        /// <summary>
        /// The size estimate and the version check also set the flag, so this reads true while
        /// either of them is running, not only during UpdateAsync.
        /// </summary>
        public bool IsDuringUpdate
        {
            get
            {
                lock (_locker)
                {
                    return _isDuringUpdate;
                }
            }
        }

        /// <summary>
        /// Replaced only when the parameterless RefreshContentAvailableDataAsync gets a non-null
        /// result. After a partial or forced update, UpdateAsync sets its ContentUpdateAvailable to
        /// false and stores its size setting.
        /// </summary>
        public ContentAvailableData ContentAvailableData { get; private set; }

        /// <summary>
        /// Returns true on every path that ends normally, including the early returns. A failure
        /// inside the main try leaves through an exception, after user settings have been restored
        /// from the in-memory backup.
        /// </summary>
        public async Task<bool> UpdateAsync(UpdateType updateType,
            IProgress<DownloadBytesProgress> userProgressReporter,
            IProgress<UpdateJobProgress> updateJobProgressReporter,
            CancellationToken ct,
            PartialUpdateConfig config = null,
            bool suppressErrorMessages = false)
        {
            // Only one update at a time. A second call returns true right away without doing
            // anything, so a return of true does not prove that an update ran.
            lock (_locker)
            {
                if (_isDuringUpdate)
                {
                    return true;
                }

                // The check and the set share one lock, so two concurrent callers cannot both get
                // past it.
                _isDuringUpdate = true;
            }

            LogHelper.UpdateSimpleLog("UpdateAsync called at " + DateTime.Now);

            // A forced update reloads the right-to-left property here and again in finally, so the
            // value is refreshed both before and after the new data is in place.
            if (updateType == UpdateType.ForceUpdate)
            {
                _appConstantsService.ReloadRightToLeftProperty(_userCurrentSettings);
            }

            // Stays true unless the document download step after the swap reports false. It is
            // read after finally to decide whether to show the missing-files popup.
            var continueToFinish = true;
            
            try
            {
                try
                {
                    // Runs inside the try, so the finally below clears _isDuringUpdate even if
                    // this throws.
                    await ActivateFallBackCdnIfNeeded(ct);

                    // Stored in a field so that the pipeline lambdas and the helper jobs use the
                    // same token; finally replaces it with an empty token.
                    _currentCancellationToken = ct;
                    List<TableSettings> tablesForUpdate;
                    var contentItems = new List<ContentItemModel>();
                    // Local counter captured by the save lambdas and advanced by the steps after
                    // the pipeline. Every progress report after the first takes its position from
                    // it.
                    var completedJobs = 0;
                    
                    // Listeners get this message after the flag is set, so IsDuringUpdate already
                    // reads true for them.
                    _messenger.Send(MessageKeys.UpdateStateChanged);
                    
                    _progressReporter = userProgressReporter;
                    
                    // Read before the database copy exists. A null value selects the full clear of
                    // the document and content tables below and is also passed to document URL
                    // preparation.
                    int? currentDocumentUpdateId = GetCurrentDocumentUpdateId(true);
                    // Local snapshot version; document URL preparation compares it with the server
                    // snapshot version fetched later.
                    var currentSnapshotVersion = SnapshotSpecificJob.GetCurrentSnapshotVersion();
                    
                    // Checked after the CDN probe. The NetworkException reaches the general catch,
                    // which restores settings and, unless messages are suppressed, queues the
                    // no-connection and failure popups.
                    if (!_networkManager.IsConnected)
                    {
                        throw new NetworkException(new NetworkExceptionReasonDesc(NetworkExceptionReason.NoInternetConnection, "Application must be connected to the network"));
                    }
                    
                    // Get data to update
                    userProgressReporter?.Report(new DownloadBytesProgress(string.Empty, 0, 0));

                    // A reporter with no handler replaces null, so the save stage can call Report
                    // without a null check.
                    if (updateJobProgressReporter == null)
                    {
                        updateJobProgressReporter = new Progress<UpdateJobProgress>();
                    }

                    // Blocks a pool thread until the version-check event is signalled. The event
                    // starts signalled, so this only waits if something resets it.
                    await Task.Run(() => _versionCheckResetEvent.WaitOne(), ct);

                    // Tables are chosen by update type. A portfolio upload uses the portfolio
                    // tables, and any type other than PartialUpdate uses all online content. A
                    // partial update that skips content but names documents, with a known update
                    // id, uses the document tables. Any other partial update uses the tables the
                    // server reports as changed.
                    if (updateType == UpdateType.UploadPersonalPortfolios)
                    {
                        tablesForUpdate = await PortfolioSpecificJob.GetTablesForPortfolioUpdateAsync();
                    }
                    else if (updateType != UpdateType.PartialUpdate)
                    {
                        tablesForUpdate = await ContentSpecificJob.SetUpAllOnlineContentToUpdateAsync(_currentCancellationToken);
                    }
                    else if (config != null && !config.UpdateContent && currentDocumentUpdateId != null &&
                             config.DocumentsForUpdate != null && config.DocumentsForUpdate.Any())
                    {
                        // Reached only for PartialUpdate with UpdateContent false, a current
                        // document update id and at least one listed document.
                        tablesForUpdate = await DocumentSpecificJob.GetTablesForDocumentsUpdateAsync();
                    }
                    else
                    {
                        // Returns both the changed tables and an image list. The list replaces the
                        // cached _imagesToDownload, so the Images job later works from it.
                        var (tables, imagesToDownload) =
                            await UrlSpecificJob.FillUrlsForUpdateAsync(true, _operationsManager, _currentCancellationToken,
                                _progressReporter, _imagesToDownload, true);
                        tablesForUpdate = tables;
                        _imagesToDownload = imagesToDownload;

                        // When no table has changed there is nothing to download, and the method
                        // returns before the database copy is made.
                        if (tablesForUpdate.Count == 0)
                        {
                            LogHelper.UpdateSimpleLog("Update: No tables to update, already at latest version");
                            // The finally block still runs on this return, but the UpdateCompleted
                            // message and DeactivateFallBackCdn that follow it do not.
                            return true;
                        }
                    }

                    // Every type except a portfolio upload cancels pending waitable document
                    // downloads, and this happens before the copy is taken.
                    if (updateType != UpdateType.UploadPersonalPortfolios)
                    {
                        _waitableDocumentDownloadManager.CancelAllDownloads();
                    }

                    // Fetched once and shared by document URL preparation and document
                    // deserialization, so both stages work against the same server snapshot.
                    var serverSnapshotVersion = SnapshotSpecificJob.GetServerSnapshotVersion(true, updateType.ToString());
                    // From here on all table writes go to this copy, and the main database stays
                    // untouched until the swap.
                    _databaseBackupManager.MakeDatabaseCopyForUpdate();

                    // The same value also goes to the news and image URL steps and to
                    // FinalizeUpdateProcessAsync, which records it as the current data version.
                    var dataVersionIdForDownload = VersionSpecificJob.GetDataVersionIdForDownload(false);
                    _urlGenerator.SetDataVersion(dataVersionIdForDownload);
                    // The data version is handed to the URL generator before the null check. A
                    // portfolio-only upload may go on without a data version.
                    if (dataVersionIdForDownload == null &&
                        updateType != UpdateType.UploadPersonalPortfolios)
                    {
                        LogHelper.UpdateSimpleLog("Update: Empty data version for download (dataVersionIdForDownload == null)");
                        throw new Exception("Update: Empty data version for download (dataVersionIdForDownload == null)");
                    }
                    
                    // An existing partial-download folder is only marked to skip backup here.
                    // FinalizeUpdateProcessAsync later passes the same path to
                    // CreateEmptyDirectory.
                    if (_fileSystem.DirectoryExists(_pathManager.GetPartialDownloadPath()))
                    {
                        _pathManager.SetSkipBackup(_pathManager.GetPartialDownloadPath());
                    }

                    // The folder is created and marked to skip backup only when it is missing, so
                    // an existing folder is left as it is.
                    if (!_fileSystem.DirectoryExists(_pathManager.GetOfflineImagesPath()))
                    {
                        _fileSystem.CreateEmptyDirectory(_pathManager.GetOfflineImagesPath());
                        _pathManager.SetSkipBackup(_pathManager.GetOfflineImagesPath());
                    }

                    // The cache is cleared here and again after the swap, so image entries cached
                    // before the update are not reused during or after it.
                    _offlineImagesService.ClearCache();

                    // Single-zip image download is used when no offline images exist locally or
                    // the user setting forces it. The forcing flag is reset at once so it applies
                    // to one update only.
                    var downloadImagesInSingleZip = !_offlineImagesService.GetAllLocalOfflineImages().Any();

                    if (_userCurrentSettings.ForceDownloadImagesInSingleZip)
                    {
                        downloadImagesInSingleZip = true;
                        _userCurrentSettings.ForceDownloadImagesInSingleZip = false;
                        // Makes the old-image cleanup after the swap run even though single-zip
                        // mode removes the Images job from the list.
                        _forceCleanOldImages = true;
                    }

                    // Narrows the operations manager to the listed tables for this run; finally
                    // calls EnableAllActions to undo it.
                    ScheduleTablesUpdate(tablesForUpdate);
                    
                    // A lazy projection, enumerated once by the loop below.
                    var tableNamesForUpdate = tablesForUpdate.Select(t => t.TableName);
                    var updateJobsForDownload = new List<UpdateJob>();
                    foreach (var tableName in tableNamesForUpdate)
                    {
                        // A null key would make the dictionary indexer throw
                        // ArgumentNullException, which the KeyNotFoundException catch below does
                        // not handle.
                        if (tableName != null)
                        {
                            try
                            {
                                // An unmapped table is logged and skipped, and the update goes on
                                // without a job for it.
                                updateJobsForDownload.Add(TableNameToUpdateJobMap[tableName]);
                            }
                            catch (KeyNotFoundException e)
                            {
                                LogHelper.UpdateSimpleLog("KeyNotFoundException: there is no such key in the TableNameToUpdateJobMap as in local db table SettingsTable. " +
                                                          e);
                            }
                        }
                    }
                    // Portfolio jobs are left out of the download pipeline because portfolios are
                    // synchronized separately after the pipeline completes.
                    var updateJobs = updateJobsForDownload.Where(j => j != UpdateJob.UploadPersonalPortfolios && j != UpdateJob.PredefinedPortfolios).ToList();
                    // Content is moved to the front and Documents to second place so they enter
                    // the pipeline first. Saving runs one job at a time, and the Navigation save
                    // below reads contentItems, which only the Content save fills.
                    if (updateJobs.Contains(UpdateJob.Content))
                    {
                        // Example of the reordering: [Labels, Content, Images, Documents, Tools]
                        // becomes [Content, Labels, Images, Documents, Tools] here. Moving
                        // Documents gives [Content, Documents, Labels, Images, Tools]. The moves
                        // to the end give [Content, Documents, Tools, Images, Labels], and
                        // DashboardDynamicTiles is then appended after Labels.
                        updateJobs.Remove(UpdateJob.Content);
                        updateJobs.Insert(0, UpdateJob.Content);
                    }

                    // The Count > 1 guard keeps Insert(1) inside the list; if Documents were the
                    // only job, removing it would leave an empty list and Insert(1) would throw.
                    if (updateJobs.Contains(UpdateJob.Documents) && updateJobs.Count > 1)
                    {
                        updateJobs.Remove(UpdateJob.Documents);
                        updateJobs.Insert(1, UpdateJob.Documents);
                    }

                    // Images, News and Labels are moved to the end in this order. Each Add appends
                    // after the previous move, so Labels is always last among the three.
                    if (updateJobs.Contains(UpdateJob.Images))
                    {
                        updateJobs.Remove(UpdateJob.Images);
                        updateJobs.Add(UpdateJob.Images);
                    }

                    if (updateJobs.Contains(UpdateJob.News))
                    {
                        updateJobs.Remove(UpdateJob.News);
                        updateJobs.Add(UpdateJob.News);
                    }

                    if (updateJobs.Contains(UpdateJob.Labels))
                    {
                        updateJobs.Remove(UpdateJob.Labels);
                        updateJobs.Add(UpdateJob.Labels);
                    }

                    // Dashboard tiles are always downloaded, even when the server lists no change
                    // for their table.
                    if (!updateJobs.Contains(UpdateJob.DashboardDynamicTiles))
                    {
                        // Added after the moves above, so the tiles job comes after Labels. It
                        // takes the default URL branch, so it relies on its UpdateJobToTypeMap
                        // entry.
                        updateJobs.Add(UpdateJob.DashboardDynamicTiles);
                    }

                    // In single-zip mode the per-image job is swapped for one ImagesSingleZip job,
                    // so both image jobs are never queued together.
                    if (downloadImagesInSingleZip)
                    {
                        if (updateJobs.Contains(UpdateJob.Images))
                        {
                            updateJobs.Remove(UpdateJob.Images);
                        }
                        // ImagesSingleZip is appended last, after the tiles job. After download it
                        // goes straight to the image save block and is not decompressed.
                        updateJobs.Add(UpdateJob.ImagesSingleZip);
                    }

                    // Five is added for the steps after the pipeline that each raise
                    // completedJobs: portfolio sync, document FTS build, sub-products, database
                    // swap and document download. For example, 8 pipeline jobs give a total of 13.
                    var totalJobsForProgressReporter = updateJobs.Count + 5;

                    // This first report uses updateJobs.Count as its total; every later report
                    // uses totalJobsForProgressReporter.
                    updateJobProgressReporter?.Report(new UpdateJobProgress(0, updateJobs.Count, "Update_Status_Starting".Localize()));

                    // With no current document update id the Document and Content tables in the
                    // copy are cleared in full. Otherwise only non-document contents are cleared,
                    // so existing document contents survive an incremental document update.
                    if (currentDocumentUpdateId == null)
                    {
                        // The clears run on the update copy before any job is posted, so the save
                        // stage later writes into tables that are already empty.
                        using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
                        {
                            if (tablesForUpdate.Any(tfu =>
                                    tfu.TableName == TableInfoRetriever.GetTableName(typeof(DocumentItem))))
                            {
                                await new DocumentItemRepository(uow).ClearTable();
                            }

                            if (tablesForUpdate.Any(tfu =>
                                    tfu.TableName == TableInfoRetriever.GetTableName(typeof(ContentItem.ContentItem))))
                            {
                                await new ContentItemRepository(uow).ClearTable();
                            }
                        }
                    }
                    else
                    {
                        if (tablesForUpdate.Any(tfu =>
                                tfu.TableName == TableInfoRetriever.GetTableName(typeof(ContentItem.ContentItem))))
                        {
                            using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
                            {
                                await new ContentItemRepository(uow).ClearNonDocumentContents();
                            }
                        }
                    }

                    // Pipeline: prepare URLs, then download, then decompress, then deserialize,
                    // then save. Image jobs branch off after download into their own save block.
                    // Every block uses the same token, so cancelling stops all stages.
                    var downloadWorkflow = new TransformManyBlock<UpdateJob, UpdateJobToDownload>(
                        async job =>
                        {
                            try
                            {
                                LogHelper.UpdateSimpleLog("PrepareUrl " + job);
                                // A job may turn into several download items or into none, as the
                                // News case shows. The TransformManyBlock passes each item on to
                                // the download stage separately.
                                switch (job)
                                {
                                    case UpdateJob.Documents:
                                        // Receives the local and server snapshot versions and the
                                        // current document update id that was read before the copy
                                        // was made.
                                        return await DocumentSpecificJob.PrepareDocumentsDownloadUrls(updateType, currentSnapshotVersion, serverSnapshotVersion,
                                            currentDocumentUpdateId, job,
                                            _currentCancellationToken);
                                    case UpdateJob.News:
                                        // PrepareNewsDownloadUrls can return null; in that case no
                                        // news job is passed on into the download stage.
                                        var newsJob = await PrepareNewsDownloadUrls(dataVersionIdForDownload, job);
                                        return newsJob == null ? Array.Empty<UpdateJobToDownload>() : new[] {newsJob};
                                    case UpdateJob.ImagesSingleZip:
                                        // A single URL for the whole image archive. After download
                                        // the item bypasses decompression and goes to the image
                                        // save block.
                                        var url = _urlGenerator.GetImagesSingleZipUrl();

                                        return new[]
                                        {
                                            new UpdateJobToDownload
                                            {
                                                UpdateJob = job,
                                                Url = url
                                            }
                                        };
                                    case UpdateJob.Images:
                                        // Works from the image list cached in _imagesToDownload by
                                        // the URL fill or by an earlier size estimate.
                                        return await ImagesSpecificJob.PrepareImageDownloadUrls(updateType, dataVersionIdForDownload, job,
                                            _imagesToDownload, _currentCancellationToken, _progressReporter);
                                    default:
                                        // Jobs without a case above, such as Content or Labels,
                                        // get one URL built from their table type.
                                        var urlDefault = _urlGenerator.GetUrl(UpdateJobToTypeMap[job]);
                                        return new[]
                                        {
                                            new UpdateJobToDownload
                                            {
                                                UpdateJob = job,
                                                Url = urlDefault
                                            }
                                        };
                                }
                            }
                            catch (Exception ex)
                            {
                                // Every failure is logged with this text, not only cancellation.
                                // The rethrow wraps the exception so the catch at the end of
                                // UpdateAsync can still detect a cancellation through
                                // InnerException.
                                LogHelper.UpdateSimpleLog("OperationCanceledException");
                                throw new Exception(ex.Message, ex);
                            }
                        }, new ExecutionDataflowBlockOptions
                        {
                            MaxDegreeOfParallelism = 2,
                            CancellationToken = _currentCancellationToken
                        });

                    // Up to two downloads run at once. ContentMediaType is always null in the
                    // items this block produces.
                    var downloadContentWorkflow = new TransformBlock<UpdateJobToDownload, DownloadedJobData>(
                        async jobData =>
                        {
                            // The download is given CancellationToken.None, so a request already
                            // started runs to the end. Cancellation acts only through the block's
                            // own token.
                            var content = await _downloadService.GetAsByteArrayAsync(jobData.Url,
                                UrlType.Absolute, CancellationToken.None, _progressReporter );

                            // ExtraJobData is passed on unchanged, so the news and document
                            // details from URL preparation reach the deserializer.
                            return new DownloadedJobData
                            {
                                UpdateJob = jobData.UpdateJob,
                                Content = content,
                                ContentMediaType = null,
                                ExtraJobData = jobData.ExtraJobData
                            };
                        },
                        new ExecutionDataflowBlockOptions
                        {
                            MaxDegreeOfParallelism = 2,
                            CancellationToken = _currentCancellationToken
                        });

                    // Only the five listed jobs are unzipped. Every other job reaches
                    // deserialization as downloaded, and the default branch there reads those
                    // bytes as JSON text.
                    var decompressDataWorflow = new TransformBlock<DownloadedJobData, DownloadedJobData>(
                        async downloadedData =>
                        {
                            switch (downloadedData.UpdateJob)
                            {
                                case UpdateJob.Content:
                                case UpdateJob.Documents:
                                case UpdateJob.Trainings:
                                case UpdateJob.TrainingsProductMaps:
                                case UpdateJob.Partners:
                                    LogHelper.UpdateSimpleLog("Unzipping " + downloadedData.UpdateJob);
                                    // The content bytes are replaced in place and the same object
                                    // is passed on.
                                    downloadedData.Content = await ContentSpecificJob.DecompressContentAsync(downloadedData.Content);
                                    return downloadedData;
                                default:
                                    return downloadedData;
                            }
                        },
                        new ExecutionDataflowBlockOptions
                        {
                            MaxDegreeOfParallelism = 2,
                            CancellationToken = _currentCancellationToken
                        });

                    var deserializeContentWorkflow = new TransformBlock<DownloadedJobData, DeserializedJobData>(
                        async downloadedData =>
                        {
                            var job = downloadedData.UpdateJob;

                            LogHelper.UpdateSimpleLog("Deserialize " + downloadedData.UpdateJob);

                            switch (job)
                            {
                                case UpdateJob.News:
                                    // News deserialization receives the whole downloaded item,
                                    // including the ExtraJobData set during URL preparation.
                                    return await NewsSpecificJob.DeserializeNews(downloadedData, job);
                                case UpdateJob.Partners:
                                    return PartnersSpecificJob.DeserializePartners(downloadedData, job);
                                case UpdateJob.Documents:
                                    // Documents get the partial-download flag and the server
                                    // snapshot version fetched before the copy.
                                    return await DocumentSpecificJob.DeserializeDocuments(updateType, downloadedData, job,
                                        _currentCancellationToken, _progressReporter,
                                        IsPartialDownloadEnabled(UpdateJob.Documents), serverSnapshotVersion);
                                default:
                                    // Example of the default path: bytes that hold a JSON array of
                                    // N objects of table type T come back as a T[] of length N,
                                    // with ItemType set to T for the save stage.
                                    using (var contentStream = new MemoryStream(downloadedData.Content))
                                    {
                                        using (var reader = new StreamReader(contentStream))
                                        {
                                            string jsonString = await reader.ReadToEndAsync();

                                            // Content rows are deserialized as ContentItemModel
                                            // rather than the table type ContentItem, which other
                                            // tables use directly. The JSON is read as an array of
                                            // that type.
                                            var deserializeType = UpdateJobToTypeMap[job] == typeof(ContentItem.ContentItem)
                                                ? typeof(ContentItemModel)
                                                : UpdateJobToTypeMap[job];

                                            // MakeArrayType turns T into T[]. An array implements
                                            // ICollection, so the cast below succeeds for any
                                            // non-null result.
                                            var data = JsonConvert.DeserializeObject(jsonString, deserializeType.MakeArrayType());

                                            // Table is left unset; the save stage works only from
                                            // Data and ItemType.
                                            return new DeserializedJobData
                                            {
                                                UpdateJob = job,
                                                Data = (System.Collections.ICollection) data,
                                                ItemType = deserializeType,
                                                ExtraJobData = downloadedData.ExtraJobData
                                            };
                                        }
                                    }
                            }
                        },
                        new ExecutionDataflowBlockOptions
                        {
                            MaxDegreeOfParallelism = 2,
                            CancellationToken = _currentCancellationToken
                        });

                    // Saving runs one job at a time (MaxDegreeOfParallelism = 1), so the Content
                    // save always finishes before later saves. The Navigation step that reads
                    // contentItems depends on this.
                    var saveToDbWorkflow = new ActionBlock<DeserializedJobData>(async deserializedData =>
                        {
                            var job = deserializedData.UpdateJob;

                            try
                            {
                                LogHelper.UpdateSimpleLog("SaveToDb " + job);

                                // The label comes from UpdateJobToLabelMap, so every job that
                                // reaches this block needs an entry there or the save fails with
                                // KeyNotFoundException.
                                updateJobProgressReporter.Report(new UpdateJobProgress(completedJobs, totalJobsForProgressReporter, UpdateJobToLabelMap[job]()));

                                switch (job)
                                {
                                    case UpdateJob.Content:
                                        // Saves Content into the copy and returns the models. The
                                        // Navigation save later uses them to fill parent names.
                                        var deserializedContents =
                                            await ContentSpecificJob.SaveContentToDb(deserializedData, _currentCancellationToken);
                                        // The captured local is reassigned, so the Navigation
                                        // check later sees the saved list rather than the empty
                                        // one created at the start.
                                        contentItems = deserializedContents;
                                        break;
                                    case UpdateJob.Documents:
                                        // The as cast gives null for any other payload, and in
                                        // that case a null UpdateId is passed to the save.
                                        var extraDocumentsData = deserializedData.ExtraJobData as ExtraDocumentsData;
                                        await DocumentSpecificJob.SaveDocumentsToDb(deserializedData, extraDocumentsData?.UpdateId);
                                        break;
                                    case UpdateJob.News:
                                        await NewsSpecificJob.SaveNewsToDb(deserializedData.Data);
                                        break;
                                    case UpdateJob.Labels:
                                        await LabelsTranslationsSpecificJob.SaveLabelsToDb(deserializedData.Data);
                                        break;
                                    case UpdateJob.Partners:
                                        await PartnersSpecificJob.SavePartnersToDb(deserializedData.Data);
                                        break;
                                    case UpdateJob.Trainings:
                                        // Trainings are saved first, and then the full-text table
                                        // is rebuilt from them inside the update copy.
                                        await DbHelper.SaveToClearedDatabaseTableNonGenericAsync(deserializedData.Data, deserializedData.ItemType,
                                            _userCurrentSettings, _unitOfWorkFactory);
                                        await BuildTrainingsItemsFtsTableAsync(_unitOfWorkFactory);
                                        break;
                                    case UpdateJob.Events:
                                        // The NewEventsContentAlreadyViewed setting is set to
                                        // false only when at least one event belongs to the user's
                                        // country, so the event view is marked as having new
                                        // content.
                                        if (deserializedData.Data is IEnumerable<EventItem> events)
                                        {
                                            var eventList = events.ToList();
                                            var hasNewEventsForView =
                                                eventList.Exists(e => e.Country == _userCurrentSettings.Country);
                                            // Written to the update copy, so the new setting
                                            // becomes visible only after the swap.
                                            using (var repository = _unitOfWorkFactory.CreateForUpdateCopy())
                                            {
                                                var sr = new ClientSettingsRepository(repository);
                                                await sr.InsertOrReplace(new ClientSetting
                                                {
                                                    Id = ClientSettingType.NewEventsContentAlreadyViewed,
                                                    Value = (!hasNewEventsForView).ToString()
                                                });
                                            }
                                        }
                                        await DbHelper.SaveToClearedDatabaseTableNonGenericAsync(deserializedData.Data, deserializedData.ItemType,
                                            _userCurrentSettings, _unitOfWorkFactory);
                                        break;
                                    default:
                                        await DbHelper.SaveToClearedDatabaseTableNonGenericAsync(deserializedData.Data, deserializedData.ItemType,
                                            _userCurrentSettings, _unitOfWorkFactory);
                                        break;
                                }

                                LogHelper.UpdateSimpleLog("SaveToDb " + job + " - done");

                                // Interlocked is used because the image save block runs alongside
                                // this one and also reads completedJobs.
                                Interlocked.Increment(ref completedJobs);
                                
                                // This second report for the same job has no label and only
                                // advances the count shown.
                                updateJobProgressReporter.Report(new UpdateJobProgress(completedJobs, totalJobsForProgressReporter, null));

                                // Parent names need both the content rows and the navigation table
                                // in the copy, so they are filled once Navigation is saved. This
                                // relies on Content having been saved earlier.
                                if (job == UpdateJob.Navigation && contentItems.Count > 0)
                                {
                                    await FillParentNames(contentItems, true);
                                }
                            }
                            catch (OperationCanceledException ex)
                            {
                                // Both catches log the error and wrap it in a new Exception; this
                                // branch differs only in its log text.
                                LogHelper.UpdateSimpleLog("OperationCanceledException");
                                throw new Exception(ex.Message, ex);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.UpdateSimpleLog("UpdateJob: {0}  {1}", deserializedData.UpdateJob, ex);
                                throw new Exception(ex.Message, ex);
                            }
                        },
                        new ExecutionDataflowBlockOptions
                        {
                            MaxDegreeOfParallelism = 1,
                            CancellationToken = _currentCancellationToken
                        });

                    // Up to five image items are saved at once, and ImagesSpecificJob.SaveImages
                    // reports progress for them.
                    var saveImagesToDbWorkflow = new ActionBlock<DownloadedJobData>(
                        async downloadedImageData =>
                        {
                            // completedJobs is passed by value here, so image saves report
                            // progress from the count at the time each one starts.
                            await ImagesSpecificJob.SaveImages(updateJobProgressReporter,
                                downloadedImageData, totalJobsForProgressReporter, completedJobs, _imagesToDownload,
                                _currentCancellationToken);
                        },
                        new ExecutionDataflowBlockOptions
                        {
                            MaxDegreeOfParallelism = 5,
                            CancellationToken = _currentCancellationToken
                        });

                    // Completion of the URL stage flows to the download stage and from there down
                    // both filtered branches.
                    downloadWorkflow.LinkTo(downloadContentWorkflow, new DataflowLinkOptions { PropagateCompletion = true });
                    // The two filtered links split the download output: image jobs go to the image
                    // saver and all other jobs to decompression. A job matching neither filter
                    // would stay in the download block and stop it from completing.
                    downloadContentWorkflow.LinkTo(decompressDataWorflow, new DataflowLinkOptions { PropagateCompletion = true }, jobData => jobData.UpdateJob != UpdateJob.Images && jobData.UpdateJob != UpdateJob.ImagesSingleZip);
                    downloadContentWorkflow.LinkTo(saveImagesToDbWorkflow, new DataflowLinkOptions { PropagateCompletion = true }, jobData => jobData.UpdateJob == UpdateJob.Images || jobData.UpdateJob == UpdateJob.ImagesSingleZip);
                    decompressDataWorflow.LinkTo(deserializeContentWorkflow, new DataflowLinkOptions { PropagateCompletion = true });

                    deserializeContentWorkflow.LinkTo(saveToDbWorkflow, new DataflowLinkOptions { PropagateCompletion = true });

                    //Download data and sort them to the tables
                    LogHelper.UpdateSimpleLog("Update: starting download");

                    // Dataflow blocks keep input order by default. The order in which jobs are
                    // posted here is therefore also the order in which non-image jobs reach the
                    // save block.
                    foreach (var updateJob in updateJobs)
                    {
                        LogHelper.UpdateSimpleLog("Scheduling " + updateJob);
                        downloadWorkflow.Post(updateJob);
                    }
                    // After Complete the URL stage accepts no more jobs, and each block finishes
                    // once the items already buffered have been processed.
                    downloadWorkflow.Complete();

                    // Both final blocks are awaited because completion spreads along two branches.
                    // With PropagateCompletion a fault in any stage reaches these tasks.
                    await Task.WhenAll(saveToDbWorkflow.Completion, saveImagesToDbWorkflow.Completion);
                    LogHelper.UpdateSimpleLog("Task.WhenAll finished");

                    // The portfolio label is reported before the sync, so the progress text names
                    // that step while it runs.
                    updateJobProgressReporter.Report(new UpdateJobProgress(completedJobs, totalJobsForProgressReporter, UpdateJobToLabelMap[UpdateJob.UploadPersonalPortfolios]()));
                    LogHelper.UpdateSimpleLog("SynchronizePersonalPortfoliosAsync");
                    // The result is kept in a static field. When the upload fails, the importer
                    // runs below.
                    _isPortfolioUploadSuccessful = await PortfolioSpecificJob.SynchronizePersonalPortfoliosAsync(_currentCancellationToken);
                    LogHelper.UpdateSimpleLog("SynchronizePersonalPortfoliosAsync - done");
                    // Counts the portfolio sync as the first of the five extra steps in the total.
                    Interlocked.Increment(ref completedJobs);
                    updateJobProgressReporter.Report(new UpdateJobProgress(completedJobs, totalJobsForProgressReporter, null));

                    var docTask = Task.Run(async () =>
                    {
                        // completedJobs is captured here before the increment, so the FTS build
                        // reports from the count after the portfolio sync.
                        await DocumentSpecificJob.BuildDocumentItemsFts(updateType, updateJobProgressReporter, ct, totalJobsForProgressReporter, completedJobs);
                        Interlocked.Increment(ref completedJobs);
                    }, ct);

                    LogHelper.UpdateSimpleLog("Waiting for BuildDocumentItemsFtsTable");
                    
                    // Awaits the single FTS task, so a fault or cancellation in it surfaces here.
                    await Task.WhenAll(docTask);

                    LogHelper.UpdateSimpleLog("Task.WhenAll (2) finished");
	
                    // When the portfolio upload failed, the importer runs with the current login
                    // state before portfolios are stored.
                    if (!_isPortfolioUploadSuccessful)
                    {
                        _importer.Import(_authenticationManager.IsUserLoggedIn);
                    }
                    // Runs after the importer, whether or not the upload succeeded.
                    await PortfolioSpecificJob.StorePortfoliosAsync(_currentCancellationToken);

                    // Documents without metadata are removed before the sub-product step and the
                    // swap.
                    await _localDocumentService.CleanupDocumentsWithoutMetadata(true);
                    // The reporter starts from the current count, and its EndReport adds one for
                    // the sub-product step.
                    var progressReporter = new ProgressReporter(updateJobProgressReporter, UpdateJob.SubProductUpdate, totalJobsForProgressReporter, completedJobs);
                    await UpdateSubProducts(progressReporter, _currentCancellationToken);
                    // ProgressReporter works on its own copy of the count, so the advanced value
                    // is copied back here.
                    completedJobs = progressReporter.CompletedJobs;

                    LogHelper.UpdateSimpleLog("DatabaseBackupManager.Update_SetupDatabase");
                    updateJobProgressReporter.Report(new UpdateJobProgress(completedJobs, totalJobsForProgressReporter,
                        "Update_SetupDatabase".Localize()));
                    // Checked just before the swap: once the update copy becomes the main
                    // database, cancellation can no longer undo it.
                    _currentCancellationToken.ThrowIfCancellationRequested();

                    // All earlier writes went to the update copy. This call makes it the live
                    // database, so anything that has to be in the new data must be written before
                    // this point.
                    await _databaseBackupManager.SetUpdateCopyAsMainDatabase();

                    LogHelper.UpdateSimpleLog("DatabaseBackupManager.SetUpdateCopyAsMainDatabase - Done");

                    // Counts the swap as one of the five extra steps.
                    Interlocked.Increment(ref completedJobs);
                    updateJobProgressReporter.Report(new UpdateJobProgress(completedJobs, totalJobsForProgressReporter, null));
         
                    // These run only after the swap has completed, and only for a forced update.
                    if (updateType == UpdateType.ForceUpdate)
                    {
                        _countryInfoService.InvalidateData();
                        await _userCurrentSettings.SaveAsync(true);
                        await _businessStreamService.ChangeBusinessStreamAsync(_userCurrentSettings.BusinessStream);
                    }
                    
                    updateJobProgressReporter.Report(new UpdateJobProgress(completedJobs, totalJobsForProgressReporter, "Update_DownloadDocuments".Localize()));
                    // A partial update with UpdateDocuments set downloads the chosen documents. A
                    // false result later triggers the missing-files popup unless messages are
                    // suppressed.
                    if (updateType == UpdateType.PartialUpdate && config != null && config.UpdateDocuments)
                    {
                        continueToFinish =
                            await DocumentSpecificJob.TryDownloadSelectedDocumentsAsync(config.DocumentsForUpdate, _progressReporter, _currentCancellationToken);
                    }
                    else if (updateType == UpdateType.ForceUpdate)
                    {
                        // A forced update downloads the portfolio documents instead, and its
                        // result is used the same way.
                        continueToFinish = await PortfolioDocumentsSpecificJob.TryDownloadPortfolioDocumentsAsync(_currentCancellationToken, _progressReporter);
                    }
                    else
                    {
                        continueToFinish = true;
                    }

                    // Counts the document step, the last of the five extra steps.
                    Interlocked.Increment(ref completedJobs);
                    updateJobProgressReporter.Report(new UpdateJobProgress(completedJobs, totalJobsForProgressReporter, "Update_Finalize".Localize()));

                    if (updateType != UpdateType.UploadPersonalPortfolios)
                    {
                        // FinalizeUpdateProcessAsync and the setting written below use Create()
                        // and not CreateForUpdateCopy(), because the copy is now the main
                        // database.
                        await FinalizeUpdateProcessAsync(dataVersionIdForDownload);
                        // The finalize step wrote settings straight to the database, so the
                        // settings cache is reloaded to pick them up.
                        _userCurrentSettings.ReloadSettingsCache();
                        
                        // Checks the version that the finalize step has just recorded as current.
                        VersionSpecificJob.CheckDataVersionAfterUpdate(dataVersionIdForDownload);
                    }

                    // Caches built from the old data are cleared, so later reads go to the new
                    // main database.
                    _offlineImagesService.ClearCache();
                    _appConstantsService.ClearContentItemIconsCache();
                    _dataVersionInfoService.ClearContentLengthCache();

                    // Reached only when an update completes, so a first run that fails leaves
                    // IsApplicationFirstRun true.
                    if (_userCurrentSettings.IsApplicationFirstRun)
                    {
                        await _userProfileService.SetAutomaticUpdateType(AutomaticUpdateType.ContentAndDocuments);
                        _userCurrentSettings.IsApplicationFirstRun = false;
                    }

                    // The stored ContentUpdateSize is refreshed in the main database from the last
                    // refreshed data.
                    if ((updateType == UpdateType.PartialUpdate || updateType == UpdateType.ForceUpdate) && 
                        ContentAvailableData != null)
                    {
                        ContentAvailableData.ContentUpdateAvailable = false;
                        using (var uow = _unitOfWorkFactory.Create())
                        {
                            var sSettings = new ClientSettingsRepository(uow);
                            await sSettings.InsertOrReplace(new ClientSetting(ClientSettingType.ContentUpdateSize,
                                ContentAvailableData.ContentUpdateSize.ToString()));
                        }
                    }

                    // In single-zip mode the Images job was removed from updateJobs, so the
                    // cleanup then runs only through _forceCleanOldImages.
                    if (_imagesToDownload != null)
                    {
                        if (updateJobs.Contains(UpdateJob.Images) || _forceCleanOldImages)
                        {
                            ImagesSpecificJob.RemoveOldImageFiles(_imagesToDownload);
                        }
                    }

                    // Writes the eFinder flag to the main database after the swap. A null config
                    // leaves the flag as it was.
                    await SetEFinderAvailableForCountry(_currentCancellationToken);
                    _forceCleanOldImages = false;
                    
                    LogHelper.UpdateSimpleLog("Update: Done");
                }
                catch (AggregateException ae)
                {
                    // Catches aggregates raised inside the update. The exception rethrown here
                    // then passes through the outer catches, which log it again and restore
                    // settings.
                    var inners = ae.Flatten();
                    LogHelper.UpdateSimpleLog("Catch {0} exceptions ({1})", inners.InnerExceptions.Count, string.Join(",", inners.InnerExceptions.Select(e => e.Message).ToArray()));
                    foreach (var ex in inners.InnerExceptions)
                    {
                        LogHelper.UpdateSimpleLog(ex);
                        LogHelper.UpdateSimpleLog(Environment.NewLine + "-----" + Environment.NewLine);
                    }
                    // Only the first inner exception is rethrown; the others are only logged
                    // above.
                    throw inners.InnerExceptions.First();
                }
            }
            catch (TaskCanceledException)
            {
                // A task cancellation restores settings and is rethrown without the error report
                // or any popup.
                await _userCurrentSettings.RestoreFromInMemoryBackup(false);
                throw;
            }
            catch (Exception e)
            {
                // Any other failure is logged first, and settings are restored before the popup
                // decision.
                LogHelper.UpdateSimpleLog(e);
                await _userCurrentSettings.RestoreFromInMemoryBackup(false);
                // Wrapped cancellations from the pipeline are unwrapped and rethrown without
                // showing the failure popup.
                if (e.InnerException is OperationCanceledException)
                {
                    throw e.InnerException;
                }

                // When suppressErrorMessages is set, no error report is sent and no popup is
                // shown, but the exception is still rethrown.
                if (!suppressErrorMessages)
                {
                    var translatedUpdateMessageBody = "UpdateFailedMessageBody".Localize();
                    var messageTitle = "UpdateFailedMessageTitle".Localize();
                    // The error report carries the full exception text together with app, device
                    // and locale details.
                    ErrorSenderGateway.Send(new ErrorTrackData(
                        NetworkManagerGateway.GetVersion(),
                        NetworkManagerGateway.GetApplicationId(),
                        $"{nameof(UpdateService)}: {e}",
                        NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(),
                        NetworkManagerGateway.GetOsVersion(),
                        NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer()));

                    try
                    {
                        // When offline, a no-connection alert is queued first and the general
                        // failure alert after it, both on the main thread.
                        if (!_networkManager.IsConnected)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                                await _popupManager.DisplayAlert(
                                    "Search_ProductsShowAll_NoConnection_PopupTitle".Localize(),
                                    "Update_Failed_RetryClose_Text".Localize(),
                                    "OK"));
                        }

                        Device.BeginInvokeOnMainThread(async () =>
                            await _popupManager.DisplayAlert(messageTitle, translatedUpdateMessageBody, "OK"));
                    }
                    catch (Exception exception)
                    {
                        LogHelper.UpdateSimpleLog(exception);
                        // If showing the error popup fails, both the update error and the popup
                        // error are thrown together.
                        throw new AggregateException(e, exception);
                    }
                }

                // Rethrows the original exception once reporting is done.
                throw;
            }
            finally
            {
                // The copy is removed only when no database copy is in progress, so a copy still
                // being made is not deleted while it is written.
                if (!DataAccessSettings.IsDatabaseBeingCopied)
                {
                    await _databaseBackupManager.RemoveDatabaseCopyIfExists();
                }
                // The per-run image list and byte reporter are dropped, so the next run starts
                // without them.
                _imagesToDownload = null;
                _progressReporter = null;
                // The flag is cleared in finally so that a failed or cancelled update does not
                // block later calls to UpdateAsync, GetUpdateSize or IsUpdateRequired.
                lock (_locker)
                {
                    _isDuringUpdate = false;
                }
                
                // Runs whether or not the update failed, after the flag has been cleared.
                await LabelTranslationsLoader.EnsureLabelsForLanguageAreLoadedIntoDb(_unitOfWorkFactory, _userCurrentSettings.Language);
                
                // Resets the base server from settings after each run.
                _urlGenerator.UpdateBaseServerFromSettings();

                if (updateType == UpdateType.ForceUpdate)
                {
                    _appConstantsService.ReloadRightToLeftProperty(_userCurrentSettings);
                }

                // A new default token equals CancellationToken.None, so later calls that fall back
                // to this field cannot be cancelled through it.
                _currentCancellationToken = new CancellationToken();
                // All actions are enabled again so the next size estimate or update starts without
                // the filter set by this run.
                _operationsManager.EnableAllActions();

                // News-list and update-state listeners are told in every case, including failures.
                _messenger.Send(MessageKeys.NewsListChanged);
                _messenger.Send(MessageKeys.UpdateStateChanged);
            }

            // Only forced and partial updates announce completion; other update types do not.
            if (updateType == UpdateType.ForceUpdate || updateType == UpdateType.PartialUpdate)
            {
                _messenger.Send(MessageKeys.UpdateCompleted);
            }

            // The missing-files popup is shown only after the update has completed and the update
            // flag has been cleared.
            if (!continueToFinish && !suppressErrorMessages)
            {
                await _popupManager.DisplayAlert("Update_FilesMissing_Title".Localize(),
                    "Update_FilesMissing_Body".Localize(), "OK");
            }

            // Returns the URL generator to its normal CDN. This line runs only when the update
            // ends without an exception and without an early return.
            DeactivateFallBackCdn();

            return true;
        }

        /// <summary>
        /// Fetches the eFinder config with the given token. A null config leaves the stored flag as
        /// it was; otherwise IsEnabled is written to the main database as True or False.
        /// </summary>
        private async Task SetEFinderAvailableForCountry(CancellationToken cancellationToken)
        {
            var eFinderConfigUrl = _urlGenerator.GetEFinderConfigUrl();
            var eFinderConfig = await _downloadService.GetAsync<EFinderConfig>(eFinderConfigUrl, UrlType.Absolute, cancellationToken);
            if (eFinderConfig != null)
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    await new ClientSettingsRepository(uow).InsertOrReplace(new ClientSetting
                    {
                        Value = eFinderConfig.IsEnabled.ToString(),
                        Id = ClientSettingType.EFinderEnabled
                    });
                }
            }
        }

        /// <summary>
        /// Uses the stored update token, which is CancellationToken.None outside an update. A null
        /// result, which comes back when offline, keeps the previous data.
        /// </summary>
        public async Task RefreshContentAvailableDataAsync()
        {
            var result = await RefreshContentAvailableDataAsync(_currentCancellationToken);
            if (result != null)
            {
                ContentAvailableData = result;
            }
        }

        /// <summary>
        /// Each document size comes from a size lookup on its download URL, done without
        /// cancellation. A result of 0 or less falls back to the document's own Size. Example: a
        /// lookup that returns 0 for a document with Size 5000 stores 5000.
        /// </summary>
        public async Task FillContentSizeAsync(ContentAvailableData data, IDownloadUpdateHelper downloadUpdateHelper,
            IUrlGenerator urlGenerator, CancellationToken currentCancellationToken)
        {
            if (data.ContentUpdateAvailable)
            {
                data.ContentUpdateSize = await GetUpdateSizeAsync(false, currentCancellationToken);
            }

            foreach (var documentUpdate in data.DocumentUpdates)
            {
                var updatedDoc = documentUpdate.UpdatedDocument;
                var docSize = await downloadUpdateHelper.GetDocumentsDownloadContentSizeAsync(new[]{urlGenerator.GetDocumentDownloadUrl(updatedDoc)}, CancellationToken.None);
                documentUpdate.Size = docSize > 0 ? docSize : documentUpdate.UpdatedDocument.Size;
            }
        }

        /// <summary>
        /// Returns null when offline. It returns a filled object when content or document updates
        /// exist, and otherwise an object with an empty document list and ContentUpdateAvailable
        /// false.
        /// </summary>
        public async Task<ContentAvailableData> RefreshContentAvailableDataAsync(CancellationToken currentCancellationToken)
        {
            if (!_networkManager.IsConnected)
            {
                return null;
            }

            // IsUpdateRequiredAsync returns false while another operation holds the flag, so a
            // refresh made during an update reports no content update.
            var contentAvailable = await IsUpdateRequiredAsync(true);

            // Document updates are fetched whether or not the content check found changes.
            var updatedDocs = await _documentService.GetUpdatesAsync();
            LogHelper.UpdateSimpleLog("UpdateService.ContentAvailable (contentAvailable: {0}, updatedDocs: {1})", contentAvailable, updatedDocs.Any());

            if (contentAvailable || updatedDocs.Any())
            {
                var updateWaitingData = new ContentAvailableData
                {
                    DocumentUpdates =
                        updatedDocs
                            .Select(e => new DocumentUpdate
                            {
                                UpdatedDocument = e
                            })
                            .ToList(),
                    ContentUpdateAvailable = contentAvailable
                };

                if (updateWaitingData.ContentUpdateAvailable)
                {
                    updateWaitingData.ContentUpdateSize = await GetUpdateSizeAsync(false, currentCancellationToken);
                }

                await FillContentSizeAsync(updateWaitingData, _downloadUpdateHelper, _urlGenerator, currentCancellationToken);

                return updateWaitingData;
            }

            return new ContentAvailableData {DocumentUpdates = Enumerable.Empty<DocumentUpdate>()};
        }

        /// <summary>
        /// Estimates the bytes an update would download. Table packages are sized through one
        /// combined lookup, news and images through their own sizes, and portfolios and a fixed
        /// config amount are added. Any cancellation check that fires returns 0.
        /// </summary>
        public async Task<int> GetUpdateSizeAsync(bool updateAllTables, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Wait in case already during update
            while (_isDuringUpdate)
            {
                // Polls every 200 ms. A cancellation during this wait makes Task.Delay throw
                // TaskCanceledException before the try below is entered, so it reaches the caller
                // instead of giving 0.
                await Task.Delay(200, cancellationToken);
            }

            // Returns 0 before the flag is taken, so there is nothing to undo.
            if (cancellationToken.IsCancellationRequested)
            {
                return 0;
            }

            lock (_locker)
            {
                // Just to inform about update
                _isDuringUpdate = true;
            }

            try
            {
                // A default token falls back to the current update's token, so an estimate running
                // during an update can be cancelled with it.
                cancellationToken = cancellationToken == CancellationToken.None
                    ? _currentCancellationToken
                    : cancellationToken;

                // The base server is taken from settings before the CDN probe, which may then
                // switch to the fallback. This method does not switch back.
                _urlGenerator.UpdateBaseServerFromSettings();
                await ActivateFallBackCdnIfNeeded(cancellationToken);

                var urlsForUpdate = new List<string>();
                List<TableSettings> tablesForUpdate;

                if (updateAllTables)
                {
                    // With updateAllTables every online table is counted, and the cached image
                    // list is not replaced on this path.
                    tablesForUpdate = await ContentSpecificJob.SetUpAllOnlineContentToUpdateAsync(cancellationToken);
                }
                else
                {
                    var (tables, imagesToDownload) =
                        await UrlSpecificJob.FillUrlsForUpdateAsync(true, _operationsManager, cancellationToken,
                            _progressReporter, _imagesToDownload, false);
                    tablesForUpdate = tables;
                    // The image list is cached so that a later update or estimate can reuse it.
                    _imagesToDownload = imagesToDownload;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return 0;
                }

                ScheduleTablesUpdate(tablesForUpdate);
                
                // Sets the URL generator's data version; the setting remains after the estimate
                // returns.
                _urlGenerator.SetDataVersion(VersionSpecificJob.GetDataVersionIdForDownload(true));

                var contentSize = 0;
                var serverSnapshotVersion = SnapshotSpecificJob.GetServerSnapshotVersion(true, string.Format("GetUpdateSize({0})", updateAllTables));
                // The same single-zip rule as UpdateAsync, but here the force setting is only
                // read, not reset.
                var downloadImagesInSingleZip = !_offlineImagesService.GetAllLocalOfflineImages().Any() || _userCurrentSettings.ForceDownloadImagesInSingleZip;

                if (cancellationToken.IsCancellationRequested)
                {
                    return 0;
                }

                using (var uow = _unitOfWorkFactory.Create())
                {
                    var settingsRepository = new ClientSettingsRepository(uow);
                    // Both values come back as strings, empty when not stored, and they decide
                    // which document URL is sized below.
                    var snapshotVersion = settingsRepository.GetString(ClientSettingType.DocumentSnapshotVersion, string.Empty);
                    var documentsVersion = settingsRepository.GetString(ClientSettingType.DocumentUpdateId, string.Empty);

                    var newsTableName = TableInfoRetriever.GetTableName(typeof(NewsItem));

                    var documentsTableName = TableInfoRetriever.GetTableName(typeof(DocumentItem));

                    // Only tables whose operations-manager action is still enabled count toward
                    // the size, so this must run after ScheduleTablesUpdate above.
                    var tablesForUpdateAfterFiltering = tablesForUpdate
                        .Where(m => _operationsManager.GetEnabledActionIdentifiers().Any(tableName => tableName == m.TableName));

                    foreach (var tableForUpdate in tablesForUpdateAfterFiltering)
                    {
                        // The news size comes from the news info itself, not from the combined
                        // size lookup.
                        if (tableForUpdate.TableName == newsTableName)
                        {
                            var newsResult = await NewsSpecificJob.GetNewsDownloadInfoAsync(true, cancellationToken,
                                _progressReporter, null);
                            // A null result is logged and adds nothing, and the estimate
                            // continues.
                            if (newsResult == null)
                            {
                                LogHelper.UpdateSimpleLog("Error - cannot update News. Check API news endpoint.");
                            }
                            else if (newsResult.NewsToDownload.Any())
                            {
                                contentSize += newsResult.DownloadSize;
                                LogHelper.UpdateSimpleLog("GetUpdateSize: " + tableForUpdate.TableName + " newsToDownload: " +
                                                          newsResult.NewsToDownload.Count + " newsDownloadSize: " + newsResult.DownloadSize);
                            }
                        }
                        else if (tableForUpdate.TableName == documentsTableName)
                        {
                            string url;
                            // The full document list is sized when no snapshot is stored, when the
                            // server snapshot differs or when all tables are requested. Otherwise
                            // only the cached change list is sized. int.Parse throws if a stored
                            // value is not numeric.
                            if (snapshotVersion == string.Empty ||
                                int.Parse(snapshotVersion) != serverSnapshotVersion || updateAllTables)
                            {
                                url = _urlGenerator.GetUrl(typeof(DocumentItem));
                            }
                            else
                            {
                                // Reached only with a numeric stored snapshot. An empty or
                                // non-numeric documentsVersion makes int.Parse throw, and since
                                // that is not a TaskCanceledException the catch below rethrows it.
                                url = await DocumentSpecificJob.PrepareAndGetCachedDocumentChangesUrl(int.Parse(documentsVersion), cancellationToken);
                            }

                            urlsForUpdate.Add(url);
                        }
                        else
                        {
                            // All other tables add their content URL to the combined size lookup.
                            urlsForUpdate.Add(_urlGenerator.GetContentUrl(tableForUpdate.UrlEndpoint));

                            LogHelper.UpdateSimpleLog("GetUpdateSize: " + tableForUpdate.TableName + " added url " + _urlGenerator.GetContentUrl(tableForUpdate.UrlEndpoint) + " for head request");
                        }

                        if (cancellationToken.IsCancellationRequested)
                        {
                            return 0;
                        }
                    }
                }

                if (downloadImagesInSingleZip)
                {
                    urlsForUpdate.Add(_urlGenerator.GetImagesSingleZipUrl());
                }
                
                // One call sizes every collected URL together.
                var headRequestsSize = await _downloadService.GetDownloadContentSizeAsync(urlsForUpdate.ToArray(), cancellationToken);
                contentSize += headRequestsSize;

                LogHelper.UpdateSimpleLog("Content size from head requests: " + headRequestsSize);

                if (cancellationToken.IsCancellationRequested)
                {
                    return 0;
                }

                // Example: three pending images of 100, 250 and 50 bytes add 400 to the total.
                if (!downloadImagesInSingleZip)
                {
                    var imagesSize = 0;
                    // The image list is fetched again when none is cached or it was built for
                    // another data version, so the image size always matches the version being
                    // downloaded.
                    if (_imagesToDownload == null || _imagesToDownload?.DataVersionId != VersionSpecificJob.GetDataVersionIdForDownload(true))
                    {
                        _imagesToDownload = await ImagesSpecificJob.GetImagesToDownloadAsync(null, cancellationToken,
                            _progressReporter);
                    }

                    if (_imagesToDownload.ImagesToDownload.Any())
                    {
                        imagesSize += _imagesToDownload.ImagesToDownload.Sum(img => img.ImageSize);
                    }

                    contentSize += imagesSize;
                    LogHelper.UpdateSimpleLog("Images size: " + imagesSize);
                }

                // Portfolio documents are counted only when all tables are requested.
                if (updateAllTables)
                {
                    var portfolioDocumentsSize = await PortfolioDocumentsSpecificJob.GetPortfolioDocumentsSize(
                        PortfolioDocumentsSpecificJob.GetPortfolioDocuments(), cancellationToken);
                    contentSize += portfolioDocumentsSize;
                }

                LogHelper.UpdateSimpleLog("GetUpdateSize total content size for download: " + contentSize);

                if (cancellationToken.IsCancellationRequested)
                {
                    return 0;
                }
				
                // The user portfolio size is counted only when a sync is needed.
                if (await PortfolioSpecificJob.IsPortfolioSyncNeeded())
                {
                    contentSize += PortfolioSpecificJob.GetUserPortfoliosSize();
                }
				
                // GetConfigSize adds a fixed 1024 bytes for configuration.
                contentSize += GetConfigSize();

                // A cancellation that arrives after the last check still yields 0.
                return cancellationToken.IsCancellationRequested ? 0 : contentSize;
            }
            catch (Exception e)
            {
                // Only TaskCanceledException turns into a size of 0; every other error is logged
                // and rethrown to the caller.
                if (e.GetType() != typeof(TaskCanceledException))
                {
                    LogHelper.UpdateSimpleLog("Error while getting Update Size!");
                    LogHelper.UpdateSimpleLog(e.ToString());
                    throw;
                }

                return 0;
            }
            finally
            {
                // Clears the flag that this call set after its wait.
                lock (_locker)
                {
                    _isDuringUpdate = false;
                }
            }
        }

        /// <summary>
        /// Returns false when offline, when an update is already running or on any error. The flag
        /// is cleared only if this call set it.
        /// </summary>
        public async Task<bool> IsUpdateRequiredAsync(bool inCurrent)
        {
            // Records whether this call took the flag, so finally does not clear a flag held by a
            // running update.
            var updateFlagSet = false;
            try
            {
                // Offline returns before the flag is taken.
                if (!_networkManager.IsConnected)
                {
                    return false;
                }

                // Wait for updates
                lock (_locker)
                {
                    if (_isDuringUpdate)
                    {
                        return false;
                    }

                    _isDuringUpdate = true;
                    updateFlagSet = true;
                }

                // Stays null when no version is stored, and the server is then asked with null.
                int? currentVersion = null;

                // check current version
                using (var repository = _unitOfWorkFactory.Create())
                {
                    var rep = new ClientSettingsRepository(repository);
                    var current = rep.GetString(ClientSettingType.CurrentVersionId);
                    LogHelper.UpdateSimpleLog("IsUpdateRequired: current data version: " + current);
                    if (!string.IsNullOrEmpty(current))
                    {
                        // int.Parse throws on a non-numeric stored value; the catch below turns
                        // that into a result of false.
                        currentVersion = int.Parse(current);
                    }
                }

                // Get version information from server
                LogHelper.UpdateSimpleLog("IsUpdateRequired: before GetVersionInformationFromServer");
                var versionInfoFromServer = await _dataVersionInfoService.GetVersionInformationFromServer(currentVersion);
                LogHelper.UpdateSimpleLog("IsUpdateRequired: after GetVersionInformationFromServer");

                // A null answer stands for no connection or a server error, and gives false.
                if (versionInfoFromServer == null)
                {
                    LogHelper.UpdateSimpleLog("IsUpdateRequired: not connected or server error (versionInfoFromServer == null)");
                    LogHelper.UpdateSimpleLog("IsUpdateRequired: false");
                    return false;
                }

                // This check and the two below it throw, and the catch at the end turns each of
                // them into false after logging.
                if (versionInfoFromServer.Id == null)
                {
                    LogHelper.UpdateSimpleLog("IsUpdateRequired: no version id returned from server (versionInfoFromServer.Id == null)");
                    throw new Exception("Error while checking for update, no version id returned from server");
                }

                if (versionInfoFromServer.Id <= 0)
                {
                    LogHelper.UpdateSimpleLog("IsUpdateRequired: invalid version id returned from server (" + versionInfoFromServer.Id + ")");
                    throw new Exception("Error while checking for update, invalid version id returned from server (" + versionInfoFromServer.Id + ")");
                }

                if (versionInfoFromServer.ChangesForClientUrls == null)
                {
                    LogHelper.UpdateSimpleLog("IsUpdateRequired: no changes object returned from server (versionInfoFromServer.ChangesForClientUrls == null)");
                    throw new Exception("Error while checking for update, no changes object returned from server");
                }
				
                string userPortfolioEtag;
                string predefinedPortfolioEtag;
                // The stored etags are read from the main database, and the same unit of work
                // fills missing parent names.
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var repository = new ClientSettingsRepository(uow);
                    userPortfolioEtag = repository.GetString(ClientSettingType.UserPortfolioEtag);
                    predefinedPortfolioEtag = repository.GetString(ClientSettingType.PredefiniedPortfolioEtag);
                    var contentRepo = new ContentItemRepository(uow);
                    var contentsWithoutParent =
                        contentRepo.GetProducts(true).Where(contentItem => string.IsNullOrEmpty(contentItem.ParentName)).ToList();

                    // Products without a parent name get it filled in the main database as a side
                    // effect of the version check.
                    if (contentsWithoutParent.Any())
                    {
                        // Runs on the main database, since inCurrent is false, before the etag
                        // checks, on every version check that gets this far.
                        await FillParentNames(contentsWithoutParent, false);
                    }
                }

                // A predefined-portfolio etag or a personal-portfolio hash that differs from the
                // stored one requires an update even when no table changed. A null value from the
                // server is ignored.
                if (versionInfoFromServer.PredefinedPortfolioEtag != null &&
                    versionInfoFromServer.PredefinedPortfolioEtag != predefinedPortfolioEtag)
                {
                    LogHelper.UpdateSimpleLog("User predefined etag is different from server etag local: {0}, server: {1}", predefinedPortfolioEtag, versionInfoFromServer.PredefinedPortfolioEtag);
                    LogHelper.UpdateSimpleLog("IsUpdateRequired: true");
                    return true;
                }

                if (versionInfoFromServer.PortfolioHash != null &&
                    versionInfoFromServer.PortfolioHash != userPortfolioEtag)
                {
                    LogHelper.UpdateSimpleLog("User portfolio etag is different from server etag local: {0}, server: {1}", userPortfolioEtag, versionInfoFromServer.PortfolioHash);
                    LogHelper.UpdateSimpleLog("IsUpdateRequired: true");
                    return true;
                }
                
                // Any changed URL means an update is needed; an empty list gives false.
                var newUpdateRequired = versionInfoFromServer.ChangesForClientUrls.Any();

                LogHelper.UpdateSimpleLog("IsUpdateRequired: " + newUpdateRequired);

                return newUpdateRequired;
            }
            catch (Exception e)
            {
                LogHelper.UpdateSimpleLog("Exception while checking for latest changes. " + e);
                return false;
            }
            finally
            {
                if (updateFlagSet)
                {
                    lock (_locker)
                    {
                        _isDuringUpdate = false;
                    }
                }
            }
        }

        /// <summary>
        /// BeginReport shows the sub-product label and EndReport advances the count. If UpdateAll
        /// throws, EndReport is skipped and the exception propagates.
        /// </summary>
        private async Task UpdateSubProducts(ProgressReporter progressReporter, CancellationToken ctx)
        {
            progressReporter?.BeginReport();
            LogHelper.UpdateSimpleLog("UpdateSubProducts");
            await _subProductService.UpdateAll(ctx);
            LogHelper.UpdateSimpleLog("UpdateSubProducts - done");
            progressReporter?.EndReport();
        }

        /// <summary>
        /// Rebuilds the trainings full-text table from the training rows in the chosen database.
        /// </summary>
        private static async Task BuildTrainingsItemsFtsTableAsync(IUnitOfWorkFactory unitOfWorkFactory,
            bool useCurrentDb = false)
        {
            // By default this writes to the update copy; useCurrentDb switches to the main
            // database.
            using (var uow = useCurrentDb ? unitOfWorkFactory.Create() : unitOfWorkFactory.CreateForUpdateCopy())
            {
                var trainingRepository = new TrainingItemRepository(uow);
                var trainingFtsRepo = new Repository<TrainingsFts>(uow);

                var trainingItems = await trainingRepository.GetAll();

                foreach (var x in trainingItems)
                {
                    // Titles are cleaned in memory only, for the index; the training rows
                    // themselves are not written back.
                    x.Title = LanguageExtensions.RemoveSoftHyphens(x.Title);
                    x.Title = StringGuidStreamAndJsonHelper.TokenizeContent(StringGuidStreamAndJsonHelper.StripBreaks(x.Title), " ", "aa");
                }

                // A lazy projection, enumerated by InsertAll after the table has been cleared.
                var trainingsFts = trainingItems.Select((x) => new TrainingsFts(x.ConnectTrainingId, x.Title));

                // The FTS table is cleared and refilled completely on each run, so rows for
                // removed trainings never remain.
                await trainingFtsRepo.ClearTable();
                await trainingFtsRepo.InsertAll(trainingsFts);

                // Optimizes the FTS table after the bulk insert.
                await uow.OptimizeFtsTable<TrainingsFts, string>();
            }
        }

        /// <summary>
        /// Example: a list holding only the country and news tables leaves just those two actions
        /// enabled, and every other action is disabled.
        /// </summary>
        private void ScheduleTablesUpdate(IEnumerable<TableSettings> tablesForUpdate)
        {
            // Enables every action first and then disables those whose table is not listed, so
            // actions disabled by an earlier call do not stay off. With an empty list every action
            // ends up disabled.
            var tableNames = new HashSet<string>(tablesForUpdate.Select(ts => ts.TableName));
            _operationsManager.EnableAllActions();
            _operationsManager.DisableActionsWhere(action => !tableNames.Contains(action.Key));
        }

        /// <summary>
        /// Writes the last-update time and the version settings into the main database, after the
        /// copy has been swapped in.
        /// </summary>
        private async Task FinalizeUpdateProcessAsync(int? currentDataVersionId)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var settingsRepository = new ClientSettingsRepository(uow);
                var lastUpdatePerformed = settingsRepository.Get(ClientSettingType.LastUpdatePerformed);
                // Read before SetDataVersionIdForDownload resets the pending date, so it still
                // holds the server date that is copied below.
                var serverDataVersionForDownloadDate = settingsRepository.Get(ClientSettingType.ServerDataVersionForDownloadDate);
                // The round-trip format O keeps the full date, time and offset in the stored
                // string.
                var now = DateTime.Now.ToString("O");

                // Inserted the first time, and updated on every later run.
                if (lastUpdatePerformed == null)
                {
                    lastUpdatePerformed = new ClientSetting(ClientSettingType.LastUpdatePerformed, now);
                    await settingsRepository.Insert(lastUpdatePerformed);
                }
                else
                {
                    lastUpdatePerformed.Value = now;
                    await settingsRepository.Update(lastUpdatePerformed);
                }

                // Clears the pending download version (DateTime.MinValue), then records it as the
                // current version. ServerDataVersionDate is copied from the pending date, and this
                // throws if that setting is missing.
                await VersionSpecificJob.SetDataVersionIdForDownload(settingsRepository, currentDataVersionId, DateTime.MinValue);
                // The partial-download path is passed to CreateEmptyDirectory once the pending
                // version has been cleared.
                _fileSystem.CreateEmptyDirectory(_pathManager.GetPartialDownloadPath());

                await settingsRepository.InsertOrReplace(new ClientSetting(ClientSettingType.CurrentVersionId,
                    currentDataVersionId?.ToString()));
                await settingsRepository.InsertOrReplace(new ClientSetting(ClientSettingType.ServerDataVersionDate,
                    serverDataVersionForDownloadDate.Value));
            }
        }

        /// <summary>
        /// Advances its own copy of the completed count; callers read CompletedJobs afterwards to
        /// continue counting.
        /// </summary>
        public class ProgressReporter
        {
            private readonly int _totalJobsForProgressReporter;
            private readonly IProgress<UpdateJobProgress> _updateJobProgressReporter;
            private readonly UpdateJob _job;

            /// <summary>
            /// Starts from the count passed in; later calls change only this object's copy, never
            /// the caller's variable.
            /// </summary>
            public ProgressReporter(IProgress<UpdateJobProgress> updateJobProgressReporter, UpdateJob job, int totalJobsForProgressReporter, int compleatedJobs)
            {
                _updateJobProgressReporter = updateJobProgressReporter;
                _totalJobsForProgressReporter = totalJobsForProgressReporter;
                CompletedJobs = compleatedJobs;
                _job = job;
            }

            public void BeginReport()
            {
                // Looks up the label on each call, so _job needs an entry in UpdateJobToLabelMap.
                _updateJobProgressReporter.Report(new UpdateJobProgress(CompletedJobs, _totalJobsForProgressReporter, UpdateJobToLabelMap[_job]()));
            }

            public void EndReport()
            {
                // Advances the local count by one and reports it without a label.
                CompletedJobs++;
                _updateJobProgressReporter.Report(new UpdateJobProgress(CompletedJobs, _totalJobsForProgressReporter, null));
            }

            public int CompletedJobs { get; private set; }

        }

        /// <summary>
        /// News info is read from the update copy, and null means no news download. The info
        /// travels on as ExtraJobData.
        /// </summary>
        private async Task<UpdateJobToDownload> PrepareNewsDownloadUrls(int? dataVersionIdForDownload, UpdateJob job)
        {
            using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var newsInfo = await NewsSpecificJob.GetNewsDownloadInfoAsync(uow, _currentCancellationToken,
                    _progressReporter, dataVersionIdForDownload);
                if (newsInfo == null)
                {
                    return null;
                }

                // A missing news data version falls back to 0 in the package URL.
                var dataVersionIdForNews = newsInfo.DataVersionId ?? 0;

                return new UpdateJobToDownload
                {
                    UpdateJob = job,
                    Url = _urlGenerator.GetNewsPackageUrl(dataVersionIdForNews),
                    ExtraJobData = newsInfo
                };
            }
        }

        /// <summary>
        /// Passes the argument straight through to DocumentSpecificJob.
        /// </summary>
        private static int? GetCurrentDocumentUpdateId(bool inCurrent = true)
        {
            return DocumentSpecificJob.GetCurrentDocumentUpdateId(inCurrent);
        }

        /// <summary>
        /// inCurrent true targets the update copy and false targets the main database. Each item is
        /// written with its own InsertOrReplace.
        /// </summary>
        private async Task FillParentNames(IEnumerable<ContentItem.ContentItem> contentItems, bool inCurrent)
        {
            // An incoming List is used as it is; any other sequence is copied once.
            var ci = contentItems as List<ContentItem.ContentItem> ?? contentItems.ToList();
            
            using (var uow = inCurrent ? _unitOfWorkFactory.CreateForUpdateCopy() : _unitOfWorkFactory.Create())
            {
                var repo = new ContentItemRepository(uow);
                foreach (var content in ci)
                {
                    var parentContent = repo.GetParent(content.Key);
                    // Items without a parent get two spaces instead of an empty string, so the
                    // empty-name check above does not select them again.
                    content.ParentName = parentContent != null ? parentContent.Title : "  ";
                    await repo.InsertOrReplace(content);
                }
            }
        }

        /// <summary>
        /// Output of the deserialization stage and input of the save stage. ItemType is the element
        /// type that the non-generic save uses.
        /// </summary>
        public class DeserializedJobData
        {
            public UpdateJob UpdateJob { get; set; }
            public TableSettings Table { get; set; }
            public System.Collections.ICollection Data { get; set; }
            public Type ItemType { get; set; }
            public object ExtraJobData { get; set; }
        }

        /// <summary>
        /// Carries raw or decompressed bytes from download either to deserialization or to the
        /// image save.
        /// </summary>
        public class DownloadedJobData
        {
            public UpdateJob UpdateJob { get; set; }
            public byte[] Content { get; set; }
            public string ContentMediaType { get; set; }
            public object ExtraJobData { get; set; }
        }

        /// <summary>
        /// The numeric values are explicit. The enum also keys progress labels for steps outside
        /// the pipeline, such as SubProductUpdate and UploadPersonalPortfolios.
        /// </summary>
        public enum UpdateJob
        {
            AppConfiguration = 1,
            Countries = 2,
            Languages = 3,
            UploadPersonalPortfolios = 4,
            Content = 5,
            Navigation = 6,
            Documents = 7,
            Labels = 8,
            News = 9,
            Events = 10,
            Tools = 11,
            Images = 12,
            PredefinedPortfolios = 13,
            ImagesSingleZip = 14,
            ContentDocumentsMap = 15,
            SubProductUpdate = 16,
            Trainings = 17,
            TrainingsProductMaps = 18,
            Partners = 19,
            ContentItemIndustries = 20,
            ContentItemIAServices = 21,
            ContentItemRelationships = 22,
            ProductComments = 23,
            CaseStudy = 24,
            Webinar = 25,
            PriceList = 26,
            DashboardDynamicTiles = 27,
            SvgIcon = 28
        }

        /// <summary>
        /// Document details carried as ExtraJobData; the save stage reads UpdateId.
        /// </summary>
        public class ExtraDocumentsData
        {
            public bool FreshSnapshot { get; set; }

            public int UpdateId { get; set; }

            public IEnumerable<MinifiedDocumentContentId> DocumentContentIds { get; set; }

            public int[] RemovedDocuments { get; set; }
        }

        /// <summary>
        /// Image work list. GetUpdateSizeAsync compares DataVersionId with the download version
        /// before reusing it.
        /// </summary>
        public class UpdateImagesToDownloadDTO
        {
            public List<ImageUpdateData> ImagesToDownload { get; set; }
            public List<string> FilesToRemove { get; set; }
            public int DataVersionId { get; set; }
        }

        /// <summary>
        /// The fallback CDN stays active until DeactivateFallBackCdn, which is called only at the
        /// end of a completed UpdateAsync.
        /// </summary>
        private async Task ActivateFallBackCdnIfNeeded(CancellationToken cancellationToken)
        {
            var cdnAvailable = await CheckCdnAvailability(cancellationToken);

            if (!cdnAvailable)
            {
                LogHelper.UpdateSimpleLog(_urlGenerator.CdnTestUrl + " unreachable");
                _urlGenerator.ActivateFallBackCdn();
                LogHelper.UpdateSimpleLog(_urlGenerator.BaseUrl + " fallback activated");
            }
        }

        private void DeactivateFallBackCdn()
        {
            _urlGenerator.DeactivateFallBackCdn();
        }

        /// <summary>
        /// Probes the CDN test URL with the caller's token.
        /// </summary>
        private async Task<bool> CheckCdnAvailability(CancellationToken cancellationToken)
        {
            return await _downloadUpdateHelper.CheckIfUrlIsReachable(_urlGenerator.CdnTestUrl, cancellationToken);
        }

        /// <summary>
        /// Membership test on the list of partial-download jobs.
        /// </summary>
        private bool IsPartialDownloadEnabled(UpdateJob updateJob)
        {
            return _jobsWithPartialDownloadEnabled.Contains(updateJob);
        }

        private static int GetConfigSize()
        {
            return 1024;
        }

        /// <summary>
        /// Carries one download URL from URL preparation to the download stage; ExtraJobData holds
        /// news info or document data.
        /// </summary>
        public class UpdateJobToDownload
        {
            public UpdateJob UpdateJob { get; set; }
            public string Url { get; set; }
            public object ExtraJobData { get; set; }
        }

        /// <summary>
        /// The row counts are read synchronously from the main database.
        /// </summary>
        public bool IsSeedDataLoaded()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var countries = new Repository<CountryItem>(uow);
                var languages = new Repository<LanguageItem>(uow);
                var appConfigRepository = new AppConfigRepository(uow);

                // Seed data counts as loaded only when the countries, languages and app
                // configuration tables all have rows.
                return countries.Count() != 0 && languages.Count() != 0 && appConfigRepository.Count() != 0;
            }
        }

        /// <summary>
        /// Loads countries, languages and app configuration into the main database, in that order.
        /// Failures are logged and rethrown.
        /// </summary>
        public async Task AcquireSeedDataAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Any fallback CDN activated here stays active after the method returns.
                await ActivateFallBackCdnIfNeeded(cancellationToken);

                // Update URL Generator with the data version as this will update URLs used later in the flow.
                var versionInfoFromServer = await _dataVersionInfoService.GetVersionInformationFromServer(null, cancellationToken);
                // Throws if the server returns no version information.
                _urlGenerator.SetDataVersion(versionInfoFromServer.Id);
                _urlGenerator.SetSnapshotVersion(versionInfoFromServer.DocumentSnapshotVersion);
                // The three table loads below receive the stored update token, not the
                // cancellationToken parameter.
                _urlGenerator.SetLabelsVersion(versionInfoFromServer.LabelsVersion);

                // Countries
                await ContentSpecificJob.UpdateDatabaseContentNormalDbAsync<CountryItem>(false,
                    _currentCancellationToken, _progressReporter);

                // Language
                await ContentSpecificJob.UpdateDatabaseContentNormalDbAsync<LanguageItem>(false,
                    _currentCancellationToken, _progressReporter);

                // AppConfiguration
                await ContentSpecificJob.UpdateDatabaseContentNormalDbAsync<AppConfiguration>(false,
                    _currentCancellationToken, _progressReporter);

            }
            catch (Exception e)
            {
                // Logs the error and rethrows it with its original stack trace.
                LogHelper.UpdateSimpleLog("Unable to acquire seed data");
                LogHelper.UpdateSimpleLog(e);
                throw;
            }
        }
    }
}
