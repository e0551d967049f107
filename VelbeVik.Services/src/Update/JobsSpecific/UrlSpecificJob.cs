/*
 * Decides which local data tables an update run must download. It compares the client's stored
 * data version with the server's version info, then adds tables that are always or conditionally
 * refreshed. A base class resolves shared service instances once into static fields that the job
 * classes use. The URL job reads table settings and the current version from either the live store
 * or the update copy, asks the server what changed, records the server's document snapshot
 * version, and matches changed URL fragments against each table's content URL. It then consults
 * the news and image jobs. When anything is selected, it stores the target version and pushes
 * version numbers into the URL generator before returning the table list with the image plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.ConcurentTaskManager;
using DRAVEVIO.DRASALIN.CommunicationModel;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.News;
using VelbeVik.Services.Partner;
using VelbeVik.Services.SvgIcons;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.SubViews.DashboardDynamicTiles;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Image;

namespace VelbeVik.Services.Update.JobsSpecific
{
    /// <summary>
    /// Holds service instances fetched from the resolver when the type is first initialized.
    /// Because they are static, they are fetched once and shared by every derived job and across
    /// all calls.
    /// </summary>
    public class SpecificJobBase
    {

        protected static FileSystem.IFileSystem _fileSystem = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<FileSystem.IFileSystem>();

        protected static Utilities.Url.IUrlGenerator _urlGenerator = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Utilities.Url.IUrlGenerator>();

        protected static VelbeVik.Services.Interfaces.IUserCurrentSettings _userCurrentSettings = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<VelbeVik.Services.Interfaces.IUserCurrentSettings>();

        protected static Label.IPinyinTranslatorService _pinyinTranslatorService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Label.IPinyinTranslatorService>();

        protected static Document.IDocumentService _documentService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Document.IDocumentService>();

        protected static Image.IOfflineImagesService _offlineImagesService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Image.IOfflineImagesService>();

        protected static FileSystem.IPathManager _pathManager = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<FileSystem.IPathManager>();

        protected static Interfaces.IDownloadUpdateHelper _downloadUpdateHelper = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Interfaces.IDownloadUpdateHelper>();

        protected static Image.IOfflineImagesSizesService _offlineImagesSizesService =  DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Image.IOfflineImagesSizesService>();

        protected static Base.UnitOfWork.IUnitOfWorkFactory _unitOfWorkFactory = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Base.UnitOfWork.IUnitOfWorkFactory>();

        protected static Interfaces.IDataVersionInfoService _dataVersionInfoService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Interfaces.IDataVersionInfoService>();

        protected static IDownloadService _downloadService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IDownloadService>();
        protected static Pis.IPisService _pisService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Pis.IPisService>();
        protected static Network.INetworkManager _networkManager = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Network.INetworkManager>();
        protected static Pis.ISubProductService _subProductService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Pis.ISubProductService>();
        protected static Authentication.IAuthenticationManager _authenticationManager = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Authentication.IAuthenticationManager>();
        protected static Portfolio.IPredefinedPortfolioService _predefinedPortfolioService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Portfolio.IPredefinedPortfolioService>();
        protected static Notification.INotificationService _notificationsService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Notification.INotificationService>();
        protected static Language.ILanguageTranslationsService _languageTranslationsService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Language.ILanguageTranslationsService>();
        protected static UserProfile.IUserProfileService _userProfileSettings = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<UserProfile.IUserProfileService>();




    }

    public class UrlSpecificJob : SpecificJobBase
    {
        /// <summary>
        /// Returns the selected tables paired with the image download plan. The incoming
        /// imagesToDownload is passed through unchanged unless the offline image table was not
        /// already selected, in which case it is replaced by a fresh plan from the image job.
        /// inCurrent picks the live database (true) or the update copy (false) for every read and
        /// write here. forceAddDocuments puts the documents table in the result even when it is
        /// disabled or not stored.
        /// </summary>
        public static async Task<Tuple<List<TableSettings>, UpdateService.UpdateImagesToDownloadDTO>> FillUrlsForUpdateAsync(bool inCurrent, OrderedAsyncOperationsManager<string> operationsManager, CancellationToken currentCancellationToken, 
            IProgress<DownloadBytesProgress> progressReporter, UpdateService.UpdateImagesToDownloadDTO imagesToDownload, 
            bool forceAddDocuments = false)
        {
            try
            {
                List<TableSettings> tablesForUpdate = new List<TableSettings>();

                int? currentDataVersionId = null;

                List<TableSettings> allTableSettings;
                IList<TableSettings> allTableSettingsAll;

                // This first scope only reads, and it is disposed before the server call, so no
                // unit of work stays open while waiting on the network.
                using (var uow = inCurrent ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
                {

                    var repo = new TableSettingsRepository(uow);

                    allTableSettingsAll = await repo.GetAll();

                    // Keeps only tables whose names the operations manager reports as enabled,
                    // sorted by name; the manager's list is queried again for each row.
                    // allTableSettingsAll keeps the unfiltered set for the documents fallback
                    // below.
                    allTableSettings = allTableSettingsAll.Where(m => operationsManager.GetEnabledActionIdentifiers().Any(tn => tn == m.TableName)).OrderBy(m => m.TableName).ToList();


                    var clientSettingsRepository = new ClientSettingsRepository(uow);

                    string currentDataVersionString = clientSettingsRepository.GetString(ClientSettingType.CurrentVersionId);

                    LogHelper.UpdateSimpleLog("Current data version: " + currentDataVersionString);

                    // An empty or missing setting leaves the id null, and that null is sent to the
                    // server as-is. A non-numeric value makes int.Parse throw, which the catch
                    // below logs and rethrows.
                    if (!string.IsNullOrEmpty(currentDataVersionString))
                    {
                        currentDataVersionId = int.Parse(currentDataVersionString);
                    }
                    if (currentDataVersionId == null)
                    {
                        LogHelper.UpdateSimpleLog("FillUrlsForUpdate: Empty current data version id");
                    }
                }

                var versionInfoFromServer = await _dataVersionInfoService.GetVersionInformationFromServer(currentDataVersionId, currentCancellationToken);

                using (var uow = inCurrent ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
                {

                    var clientSettingsRepository = new ClientSettingsRepository(uow);
                    // The snapshot version is saved before the id checks below, so it is stored
                    // even when the server reply is then rejected.
                    await clientSettingsRepository.InsertOrReplace(new ClientSetting(ClientSettingType.ServerDocumentSnapshotVersion, versionInfoFromServer.DocumentSnapshotVersion.ToString()));
                    LogHelper.UpdateSimpleLog("Setting ClientSettingType.ServerDocumentSnapshotVersion to {0}", versionInfoFromServer.DocumentSnapshotVersion.ToString());
                }

                // Both null and non-positive ids abort the run. For example, an Id of 0 passes the
                // null check, reaches the second check and throws with the value in the message.
                if (versionInfoFromServer.Id == null)
                {
                    throw new Exception("No version id returned from server (versionInfoFromServer.Id == null)");
                }
                if (versionInfoFromServer.Id <= 0)
                {
                    throw new Exception("Invalid version id returned from server versionInfoFromServer.Id: " + versionInfoFromServer.Id);
                }

                LogHelper.UpdateSimpleLog("Version from server: " + versionInfoFromServer.Id);


                // A table is selected when any changed URL fragment from the server occurs as a
                // substring of its full content URL. One fragment can therefore select several
                // tables whose generated URLs all contain it.
                foreach (var tableSettings in allTableSettings)
                {
                    var fullUrl = _urlGenerator.GetContentUrl(tableSettings.UrlEndpoint);
                    if (versionInfoFromServer.ChangesForClientUrls.Any(urlPart => fullUrl.Contains(urlPart)))
                    {
                        tablesForUpdate.Add(tableSettings);
                    }
                }



                // News is checked only if the URL match did not already pick it. The news job then
                // reports whether items must be fetched or removed, and the table is added only in
                // that case; a null result adds nothing.
                string newsTableName = TableInfoRetriever.GetTableName(typeof(NewsItem));
                if (tablesForUpdate.All(tu => tu.TableName != newsTableName))
                {
                    NewsDownloadInfo newsDownloadInfo = await NewsSpecificJob.GetNewsDownloadInfoAsync(inCurrent, currentCancellationToken, progressReporter, versionInfoFromServer.Id);
                    if (newsDownloadInfo != null)
                    {
                        if (newsDownloadInfo.NewsToDownload.Count > 0 || newsDownloadInfo.NewsToRemove.Count > 0)
                        {
                            tablesForUpdate.Add(allTableSettings.First(ts => ts.TableName == newsTableName));
                        }
                    }
                }


                // Partners, SVG icons and dashboard URL tiles are added on every run, regardless
                // of server changes. Each lookup uses First, so each of these tables must be among
                // the enabled settings, or an InvalidOperationException is thrown.
                string partnersTableName = TableInfoRetriever.GetTableName(typeof(PartnerData));
                if (tablesForUpdate.All(tu => tu.TableName != partnersTableName))
                {
                    tablesForUpdate.Add(allTableSettings.First(ts => ts.TableName == partnersTableName));
                }

                string svgIconsTableName = TableInfoRetriever.GetTableName(typeof(SvgIcon));
                if (tablesForUpdate.All(tu => tu.TableName != svgIconsTableName))
                {
                    tablesForUpdate.Add(allTableSettings.First(ts => ts.TableName == svgIconsTableName));
                }


                string dashboardUrlTileTableName = TableInfoRetriever.GetTableName(typeof(DashboardUrlTile));
                if (tablesForUpdate.All(tu => tu.TableName != dashboardUrlTileTableName))
                {
                    tablesForUpdate.Add(allTableSettings.First(ts => ts.TableName == dashboardUrlTileTableName));
                }

                string imageTableName = TableInfoRetriever.GetTableName(typeof(OfflineImageSize));
                if (tablesForUpdate.All(tu => tu.TableName != imageTableName))
                {
                    // Only here is the image plan recomputed, and the table is added when the plan
                    // lists at least one image.
                    imagesToDownload = await ImagesSpecificJob.GetImagesToDownloadAsync(versionInfoFromServer.Id, currentCancellationToken, progressReporter);
                    if (imagesToDownload.ImagesToDownload.Any())
                    {
                        tablesForUpdate.Add(allTableSettings.First(ts => ts.TableName == imageTableName));
                    }
                }

                // The documents entry is taken from the enabled settings first, then from all
                // stored settings. If the table is not stored at all, a new entry is built with
                // only the table name and a fixed endpoint string.
                if (forceAddDocuments)
                {
                    var documentsTableName = TableInfoRetriever.GetTableName(typeof(DocumentItem));
                    if (tablesForUpdate.All(tu => tu.TableName != documentsTableName))
                    {
                        if (allTableSettings.Any(ts => ts.TableName == documentsTableName))
                            tablesForUpdate.Add(allTableSettings.First(ts => ts.TableName == documentsTableName));
                        else if (allTableSettingsAll.Any(ts => ts.TableName == documentsTableName))
                            tablesForUpdate.Add(allTableSettingsAll.First(ts => ts.TableName == documentsTableName));
                        else
                        {
                            var x = new TableSettings() { TableName = documentsTableName, UrlEndpoint = "aaaaaaaaaaaa" };
                            tablesForUpdate.Add(x);
                        }

                    }

                }

                // Portfolio is added only when some other table was selected, so it follows an
                // update rather than triggering one. It also requires the portfolio table to be
                // enabled, because of First.
                var portfolioTableName = TableInfoRetriever.GetTableName(typeof(Portfolio.Portfolio));
                if (tablesForUpdate.Any() && tablesForUpdate.Count(t => t.TableName == portfolioTableName) == 0)
                {
                    tablesForUpdate.Add(allTableSettings.First(ts => ts.TableName == portfolioTableName));
                }

                // The order matters here. The download version id is stored first and then read
                // back through VersionSpecificJob for the URL generator, so URLs generated
                // afterwards carry the new data, snapshot and labels versions. When no table was
                // selected, the stored download version and the generator are left untouched.
                if (tablesForUpdate.Any())
                {
                    // Id.Value cannot throw here, because null ids were rejected above.
                    await VersionSpecificJob.SetDataVersionIdForDownloadAsync(inCurrent, versionInfoFromServer.Id.Value, versionInfoFromServer.Date);
                    _urlGenerator.SetDataVersion(VersionSpecificJob.GetDataVersionIdForDownload(inCurrent));
                    _urlGenerator.SetSnapshotVersion(versionInfoFromServer.DocumentSnapshotVersion);
                    _urlGenerator.SetLabelsVersion(versionInfoFromServer.LabelsVersion);
                }

                // App configuration is appended last, after the version switch, and like portfolio
                // only when the list is non-empty.
                var configTable = TableInfoRetriever.GetTableName(typeof(AppConfiguration));
                if (tablesForUpdate.Any() && tablesForUpdate.Count(t => t.TableName == configTable) == 0)
                {
                    tablesForUpdate.Add(allTableSettings.First(ts => ts.TableName == configTable));
                }

                return new Tuple<List<TableSettings>, UpdateService.UpdateImagesToDownloadDTO>(tablesForUpdate, imagesToDownload);
            }
            catch (Exception ex)
            {
                // Any failure, including the version checks and parse errors, is logged and then
                // rethrown with its original stack, so callers still receive the exception.
                LogHelper.UpdateSimpleLog("Exception in FillUrlsForUpdate");
                LogHelper.UpdateSimpleLog(ex);

                throw;
            }
        }
    }
}
