/*
 * Static helpers for a data update: they save downloaded content items, rebuild the content
 * full-text search table, unzip downloaded content, strip breaks from string properties, reload
 * whole tables, and work out which tables to update. SaveContentToDb prepares the items and writes
 * them to the update copy of the database. It then rebuilds features, benefits and the FTS table,
 * and stores the content ETag last. Shared state comes from static fields inherited from
 * SpecificJobBase, such as the unit of work factory, URL generator and user settings.
 * SetUpAllOnlineContentToUpdateAsync sets the data, snapshot and labels versions on the URL
 * generator, so URLs built after it point at the server's current version.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using System.Threading;
using VelbeVik.Services.ContentItem;
using System;
using System.Collections.Generic;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Search;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Base.UnitOfWork;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VelbeVik.Services.Download;
using VelbeVik.Services.Utilities.DataAccess;
using Xamarin.Forms;
using VelbeVik.Services.ClientSettings;
namespace VelbeVik.Services.Update.JobsSpecific
{
    public class ContentSpecificJob : SpecificJobBase
    {
        /// <summary>
        /// Only ContentItemModel entries of the deserialized data are used; other types are
        /// ignored. The returned list holds the prepared models.
        /// </summary>
        public static async Task<List<ContentItemModel>> SaveContentToDb(UpdateService.DeserializedJobData deserializedData, CancellationToken currentCancellationToken)
        {
            var contentItems = deserializedData.Data.OfType<ContentItemModel>().ToList();

            foreach (var contentItemModel in contentItems)
            {
                // Pinyin is generated only when the user's country is CN and the title has none
                // yet, so an existing TitlePinyin is kept.
                if (LocalizationUtil.CompareToString(Countries.CN,_userCurrentSettings.Country) && string.IsNullOrEmpty(contentItemModel.TitlePinyin))
                { 
                    contentItemModel.TitlePinyin = _pinyinTranslatorService.Translate(contentItemModel.Title);
                }

                contentItemModel.TryUpdateContentType();
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Indexing gets these models before the zh break stripping below, which edits
                // these same objects in place.
                Resolver.Resolve<ICoreSpotlightService>().IndexContent(contentItems);
            }

            // Cast is lazy, and any model that is not a ContentItem.ContentItem throws
            // InvalidCastException when enumerated.
            IEnumerable<ContentItem.ContentItem> mappedContentItems = contentItems.Cast<ContentItem.ContentItem>();

            if (LocalizationUtil.CompareToString(Languages.zh, _userCurrentSettings.Language))
            {
                // T is ContentItem.ContentItem here, so only string properties of that type are
                // stripped, not any extra ones on ContentItemModel.
                mappedContentItems = RemoveBreaksInContent(mappedContentItems);
            }

            using (IUnitOfWork uow = _unitOfWorkFactory.CreateForUpdateCopy())
            {
                await new ContentItemRepository(uow).InsertOrReplaceAll(mappedContentItems);
            }

            // The order matters: features are cleared before they are reinserted from the models.
            // The FTS rebuild runs after the insert, so it reads the new rows from the update
            // copy.
            await FeatureSpecificJob.ClearFeaturesTableAsync();
            await FeatureSpecificJob.InsertFeaturesToDatabaseAsync(contentItems);
            await BenefitsSpecificJob.InsertBenefitsToDatabaseAsync(contentItems, _unitOfWorkFactory);
            await BuildContentItemsFtsTableAsync();

            // If any earlier step throws, this is never reached and the stored content ETag stays
            // unchanged.
            await EtagSpecificJob.UpdateETagAsync(_urlGenerator.GetUrl(typeof(ContentItem.ContentItem)),
                ClientSettingType.ContentETag, false, currentCancellationToken);

            return contentItems;
        }

        public static async Task BuildContentItemsFtsTableAsync(bool useCurrentDb = false)
        {
            // useCurrentDb picks the live database; the default rebuilds the index in the update
            // copy.
            using (IUnitOfWork uow = useCurrentDb ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var contentItemRepository = new ContentItemRepository(uow);
                var contentFtsRepo = new Base.Repository.Repository<ContentFts>(uow);

                // Document items are excluded from the search table.
                var allContentItems = contentItemRepository.GetAllNonDocuments().ToList();

                //we should remove soft hyphens before converting any strings to ids
                foreach (var item in allContentItems)
                {
                    if (item.Content != null)
                    {
                        item.Content = LanguageExtensions.RemoveSoftHyphens(item.Content);
                    }

                    // Content is cleaned in this order: XML tags are stripped, then breaks, then
                    // the text is tokenized. The edits are only used to build FTS rows; these
                    // items are not saved back through the repository.
                    item.Content = StringGuidStreamAndJsonHelper.TokenizeContent(StringGuidStreamAndJsonHelper.StripBreaks(
                        StringGuidStreamAndJsonHelper.StripXmlTags(item.Content)), " ", "aa");
                }

                var contentsFts = allContentItems.Select(x => new ContentFts(x.Key, x.Content));

                // The table is emptied and then refilled, keyed by each item's Key, so the index
                // is a full rebuild rather than a merge.
                await contentFtsRepo.ClearTable();
                await contentFtsRepo.InsertAll(contentsFts);

                await uow.OptimizeFtsTable<ContentFts, string>();
            }
        }

        /// <summary>
        /// Only the first zip entry is read. An archive with no entries throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static async Task<byte[]> DecompressContentAsync(byte[] compressedContent)
        {
            using (var contentStream = new MemoryStream(compressedContent))
            {
                using (var archive = new ZipArchive(contentStream))
                {
                    using (var zipEntry = archive.Entries[0].Open())
                    {
                        return await StringGuidStreamAndJsonHelper.StreamToArrayAsync(zipEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Entities are changed in place and returned; when the input is already an IList, that
        /// same list comes back.
        /// </summary>
        public static IEnumerable<T> RemoveBreaksInContent<T>(IEnumerable<T> entities) where T : class, new()
        {
            var properties = typeof(T).GetRuntimeProperties().Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite);

            // Materialising once means every property pass edits the same objects, and the
            // returned list carries all the edits. Re-enumerating a lazy projection could yield
            // fresh objects each time.
            var entityList = entities as IList<T> ?? entities.ToList();

            foreach (var property in properties)
            {
                foreach (var entity in entityList)
                {
                    // Null values and values of a non-string runtime type are skipped.
                    if (!(property.GetValue(entity) is string value))
                        continue;

                    if (string.IsNullOrEmpty(value))
                        continue;

                    property.SetValue(entity, StringGuidStreamAndJsonHelper.StripBreaks(value));
                }
            }

            return entityList;
        }

        /// <summary>
        /// Downloads all items of T, replaces the table contents, and then records an ETag only for
        /// the country, language and app configuration tables.
        /// </summary>
        public static async Task UpdateDatabaseContentNormalDbAsync<T>(bool partialDownload, CancellationToken currentCancellationToken, IProgress<DownloadBytesProgress> progressReporter) where T : class, new()
        {
            var url = _urlGenerator.GetUrl(typeof(T));

            var deserializedItems =
                await _downloadUpdateHelper.GetItemsFromDownloadedJsonAsync<T>(url, partialDownload, currentCancellationToken, progressReporter);

            await DbHelper.SaveToClearedDatabaseTableNormalDbAsync(deserializedItems, _unitOfWorkFactory);

            ClientSettingType? settingsType = null;

            var tableName = TableInfoRetriever.GetTableName(typeof(T));

            // Tables are matched by table name, not by type identity.
            if (tableName.Equals(TableInfoRetriever.GetTableName(typeof(CountryItem))))
                settingsType = ClientSettingType.CountryETag;
            else if (tableName.Equals(TableInfoRetriever.GetTableName(typeof(LanguageItem))))
                settingsType = ClientSettingType.LanguageETag;
            else if (tableName.Equals(TableInfoRetriever.GetTableName(typeof(AppConfiguration))))
                settingsType = ClientSettingType.AppConfigurationEtag;

            if (settingsType.HasValue) await EtagSpecificJob.UpdateETagAsync(url, settingsType.Value, true, currentCancellationToken);
        }

        public static async Task<List<TableSettings>> SetUpAllOnlineContentToUpdateAsync(CancellationToken token)
        {
            var tablesForUpdate = new List<TableSettings>();

            using (IUnitOfWork uow = _unitOfWorkFactory.Create())
            {
                ClientSettingsRepository settings = new ClientSettingsRepository(uow);

                try
                {
                    // Any failure inside this try block, including the id checks, is logged and
                    // rethrown wrapped in a new Exception.
                    var versionInfoFromServer =
                        await _dataVersionInfoService.GetVersionInformationFromServer(0, token);

                    if (versionInfoFromServer.Id != VersionSpecificJob.GetDataVersionIdForDownload(uow))
                    {
                        _fileSystem.CreateEmptyDirectory(_pathManager.GetPartialDownloadPath());
                    }

                    if (versionInfoFromServer.Id == null)
                        throw new Exception("No version id returned from server (versionInfoFromServer.Id == null)");

                    if (versionInfoFromServer.Id <= 0)
                        throw new Exception($"Invalid version id returned from server " +
                                            $"versionInfoFromServer.Id: {versionInfoFromServer.Id}");

                    _urlGenerator.SetDataVersion(versionInfoFromServer.Id);

                    // The "O" round-trip format keeps the full date and time, including its offset
                    // information.
                    await settings.InsertOrReplace(new ClientSetting(ClientSettingType.ServerDataVersionDate,
                        versionInfoFromServer.Date.ToString("O")));

                    await settings.InsertOrReplace(new ClientSetting(
                        ClientSettingType.ServerDocumentSnapshotVersion,
                        versionInfoFromServer.DocumentSnapshotVersion.ToString()));

                    LogHelper.UpdateSimpleLog(
                        $"Setting ClientSettingType.ServerDocumentSnapshotVersion to {versionInfoFromServer.DocumentSnapshotVersion.ToString()}");

                    _urlGenerator.SetSnapshotVersion(versionInfoFromServer.DocumentSnapshotVersion);

                    _urlGenerator.SetLabelsVersion(versionInfoFromServer.LabelsVersion);

                    await VersionSpecificJob.SetDataVersionIdForDownload(settings, versionInfoFromServer.Id, versionInfoFromServer.Date);
                }
                catch (Exception e)
                {
                    LogHelper.UpdateSimpleLog("Unable to fetch version information from server (exception)");
                    LogHelper.UpdateSimpleLog(e.ToString());
                    throw new Exception("Unable to fetch data version information from server", e);
                }

                var tableAccessRepository = new TableSettingsRepository(uow);

                var allTableSettingsAll = await tableAccessRepository.GetAll();

                tablesForUpdate.AddRange(await tableAccessRepository.GetAll());

                var documentsTableName = TableInfoRetriever.GetTableName(typeof(DocumentItem));

                // The documents table always ends up in the result. If it has no settings row, a
                // placeholder with UrlEndpoint "empty" is added.
                if (tablesForUpdate.All(tu => tu.TableName != documentsTableName))
                {
                    if (allTableSettingsAll.Any(ts => ts.TableName == documentsTableName))
                    {
                        tablesForUpdate.Add(allTableSettingsAll.First(ts => ts.TableName == documentsTableName));
                    }
                    else
                    {
                        var tableSettings = new TableSettings
                        {
                            TableName = documentsTableName,
                            UrlEndpoint = "empty"
                        };
                        tablesForUpdate.Add(tableSettings);
                    }
                }

                var portfolioTableName = TableInfoRetriever.GetTableName(typeof(Portfolio.Portfolio));

                if (tablesForUpdate.All(tu => tu.TableName != portfolioTableName))
                {
                    // First throws InvalidOperationException if the portfolio list has no entry
                    // with this table name.
                    tablesForUpdate.Add((await PortfolioSpecificJob.GetTablesForPortfolioUpdateAsync()).First(tu => tu.TableName == portfolioTableName));
                }

                return tablesForUpdate;
            }
        }
    }
}
