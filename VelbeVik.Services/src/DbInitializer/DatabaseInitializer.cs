using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.CaseStudies;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.Events;
using VelbeVik.Services.Feature;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Image;
using VelbeVik.Services.Label;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.News;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.PriceList;
using VelbeVik.Services.Product;
using VelbeVik.Services.ProductComments;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.SvgIcons;
using VelbeVik.Services.Tools;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Services.Webinars;
using VelbeVik.SubViews.DashboardDynamicTiles;
using DRAVEVIO.DRASALIN.Common.Helper.Migrations;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.ContentItem;

namespace VelbeVik.Services.DbInitializer
{
    /// <summary>
    /// This class is responsible for initializing the entire shared database.
    /// </summary>
    public class DatabaseInitializer : IDatabaseInitializer
    {
        /// <summary>
        /// The branch name passed to Initialize is compared against these two constants,
        /// case-sensitively, to pick the stored server. Any other value, null included, selects
        /// Prod.
        /// </summary>
        const string TestBranchName = "development";
        const string AlphaBranchName = "alpha";

        readonly IUnitOfWorkFactory _unitOfWorkFactory;
        readonly IFileSystem _fileSystem;
        readonly ISQLiteConnectionProvider _connectionProvider;
        readonly IMigrationDbUpdater _migrationDbUpdater;
        /// <summary>
        /// Set only by ConfigureForTemporaryPath and read in Initialize, so the path must be
        /// configured before Initialize runs to take effect.
        /// </summary>
        bool _isAlternateTempPathSet;
        string _alternateTempPath;

        /// <summary>
        /// The platform string goes to the migration updater's Init at once, so the updater is
        /// ready before any Initialize call.
        /// </summary>
        public DatabaseInitializer(string currentPlatform)
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
            _fileSystem = Resolver.Resolve<IFileSystem>();
            _connectionProvider = Resolver.Resolve<ISQLiteConnectionProvider>();
            _migrationDbUpdater = Resolver.Resolve<IMigrationDbUpdater>();
            _migrationDbUpdater.Init(currentPlatform);
        }

        /// <summary>
        ///     Creates all tables, views and indexes, which are necessary for the app functionality.
        ///     Also it adds data, which can be predefined.
        ///     Warning: Every default data values is modifiable 
        ///              and has to be added only if it doesn't exist yet.
        /// </summary>
        public async Task Initialize(string branchName)
        {
            bool isNewDatabase;
            using (var uow = _unitOfWorkFactory.Create()) // isolate the uow
            {
                var connection = uow.AsyncConnection;

                await connection.ExecuteAsync("PRAGMA encoding = \"UTF-8\"");
                connection.GetConnection().Commit();

                if (_isAlternateTempPathSet)
                {
                    // Single quotes are doubled to keep the path inside the SQL literal; for
                    // example, a path with the text a'b becomes 'a''b'. A null path gives ''.
                    var pragma = $"PRAGMA temp_store_directory='{_alternateTempPath?.Replace("'", "''")}'";
                    await connection.ExecuteAsync(pragma);
                    connection.GetConnection().Commit();
                }

                // Must run before any CreateTableAsync. HasDbAnyTables counts existing tables, so
                // after the tables below exist, every store would look old and the migration
                // history would never be recorded.
                isNewDatabase = await SetMigrationHistory(connection);

                // sqlite-net creates the table from the mapped type when it is missing, and adds
                // columns that are new on the type, so rerunning this on an existing store keeps
                // its rows.
                await connection.CreateTableAsync<AppConfiguration>();

                await connection.CreateTableAsync<ClientSetting>();

                await connection.CreateTableAsync<CountryItem>();

                await connection.CreateTableAsync<EventItem>();

                await connection.CreateTableAsync<Feature.Feature>();

                await connection.CreateTableAsync<HierarchyItem>();

                await connection.CreateTableAsync<LanguageItem>();

                await connection.CreateTableAsync<OfflineImageSize>();

                // Full-text tables are created with raw SQL because they are FTS3 virtual tables.
                // IF NOT EXISTS makes a rerun harmless, and ContentsFts keys its SourceId as text
                // while the other two use integers.
                await connection.ExecuteAsync(@"CREATE VIRTUAL TABLE IF NOT EXISTS ContentsFts USING FTS3 (
														Content TEXT, 
														SourceId VARCHAR
														);");

                await connection.ExecuteAsync(@"CREATE VIRTUAL TABLE IF NOT EXISTS DocumentsFts USING FTS3 (
														Content TEXT, 
														SourceId INT
														);");

                await connection.ExecuteAsync(@"CREATE VIRTUAL TABLE IF NOT EXISTS TrainingFts USING FTS3 (
														Content TEXT, 
														SourceId INT
														);");

                // Tables with a two-column primary key are written as raw SQL. Their definitions
                // are left unchanged once the table exists.
                await connection.ExecuteAsync(@"CREATE TABLE IF NOT EXISTS Localizations (Key TEXT, 
														Language TEXT, 
														Value TEXT, 
														PRIMARY KEY(Key, Language)
														);");

                await connection.ExecuteAsync(@"CREATE TABLE  IF NOT EXISTS Navigation (
														ParentKey VARCHAR,
														ContentKey VARCHAR,
														PRIMARY KEY(ParentKey, ContentKey)
														);");

                await connection.CreateTableAsync<NewsItem>();

                await connection.CreateTableAsync<PortfolioContent>();

                await connection.CreateTableAsync<VelbeVik.Services.Portfolio.Portfolio>();

                await connection.CreateTableAsync<VelbeVik.Services.ContentItem.ContentItem>();

                await connection.CreateTableAsync<LocalDocument>();

                await connection.CreateTableAsync<DocumentItem>();

                await connection.CreateTableAsync<ContentDocumentsMap>();
  
                await connection.CreateTableAsync<ProductStatistics>();

                await connection.CreateTableAsync<SubProductData>();
                
                await connection.CreateTableAsync<PartnerData>();

                await connection.ExecuteAsync(@"CREATE TABLE  IF NOT EXISTS PartnerProducts (
														PartnerId VARCHAR,
														ProductCid VARCHAR,
														PRIMARY KEY(PartnerId, ProductCid)
														);");

                await connection.CreateTableAsync<ToolItem>();

                await connection.CreateTableAsync<TableSettings>();

                await connection.CreateTableAsync<TrainingItem>();

                await connection.CreateTableAsync<TrainingProductMap>();

                await connection.CreateTableAsync<AhEventData>();
                await connection.CreateTableAsync<HighlightCategoryData>();
                await connection.CreateTableAsync<HighlightData>();
                await connection.CreateTableAsync<ProductData>();
                await connection.CreateTableAsync<ContentItemIndustries>();
                await connection.CreateTableAsync<ContentItemIAServices>();
                await connection.CreateTableAsync<ContentItemRelationships>();
                await connection.CreateTableAsync<ProductComment>();

                await connection.CreateTableAsync<CaseStudy>();
                await connection.CreateTableAsync<Webinar>();

                await connection.CreateTableAsync<PriceItem>();

                await connection.CreateTableAsync<DashboardUrlTile>();

                await connection.CreateTableAsync<SvgIcon>();

                // Commits the schema work before the unit of work is disposed, and before the
                // seeders below open units of work of their own.
                connection.GetConnection().Commit();

            }

            // The seeders must follow the schema block because they write into TableSettings,
            // ClientSetting and ProductStatistics.
            await InsertDefaultTableSettings();

            await InsertDefaultClientSettings(branchName);

            await InsertPredefinedProductsStatistics();

            // The first run's country step reads the countries and languages that migration 1 stores, which a new
            // store does not replay.
            if (isNewDatabase)
            {
                // Runs only for a store found empty at the start of this call, so an existing
                // store never reloads countries and languages here.
                await _migrationDbUpdater.InitializeCountriesAndLanguages();
            }
        }

        /// <summary>
        /// Only the main database file is removed before Initialize rebuilds the schema and
        /// defaults.
        /// </summary>
        public async Task RestoreInitialState(string branchName)
        {
            var databaseFilePath = _connectionProvider.GetDatabaseFilePath();
            if (_fileSystem.FileExists(databaseFilePath))
            {
                _fileSystem.DeleteFile(databaseFilePath);
            }
            await Initialize(branchName);
        }

        #region Predefined Data

        async Task InsertDefaultTableSettings()
        {
            // Maps each table name to the endpoint template used to fetch its data, with braces
            // marking placeholders. The collection initializer calls Add, so two types with the
            // same table name would throw at this point.
            var tableNameToUrlEndpoint = new Dictionary<string, string>
            {
                { TableInfoRetriever.GetTableName(typeof(AppConfiguration)), "{version}/config3/{businessStream}" },
                { TableInfoRetriever.GetTableName(typeof(OfflineImageSize)), "rest/list/{version}/image/{language}-{country}" },
                { TableInfoRetriever.GetTableName(typeof(VelbeVik.Services.ContentItem.ContentItem)), "{version}/content5/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(NavigationItem)), "{version}/navigation2/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(LocalizedLabel)), "{version}/{labelsVersion}/labels2/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(NewsItem)), "{version}/{language}-{country}/news2" },
                { TableInfoRetriever.GetTableName(typeof(EventItem)), "{version}/events/{language}" },
                { TableInfoRetriever.GetTableName(typeof(VelbeVik.Services.Portfolio.Portfolio)), "manage/predefinedportfolio4/{country}-{language}/{businessStream}" },
                { TableInfoRetriever.GetTableName(typeof(CountryItem)), "{version}/countries" },
                { TableInfoRetriever.GetTableName(typeof(DocumentItem)), "documents3/{snapshotVersion}/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(LanguageItem)), "{version}/languages" },
                { TableInfoRetriever.GetTableName(typeof(ToolItem)), "{version}/tools2/{country}-{language}/{businessStream}" },
                { TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)), "{version}/documents_mapping/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(TrainingItem)), "{version}/trainings/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(TrainingProductMap)), "{version}/trainings/mapping/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(PartnerData)), "partner/{version}/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(ContentItemIndustries)), "{version}/industries_mapping" },
                { TableInfoRetriever.GetTableName(typeof(ContentItemIAServices)), "{version}/iaservices_mapping" },
                { TableInfoRetriever.GetTableName(typeof(ContentItemRelationships)), "{version}/relationships_mapping" },
                { TableInfoRetriever.GetTableName(typeof(ProductComment)), "{version}/productComments/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(CaseStudy)), "{version}/caseStudy/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(Webinar)), "{version}/webinar/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(PriceItem)), "{version}/productPrices/{country}-{language}" },
                { TableInfoRetriever.GetTableName(typeof(DashboardUrlTile)), "{version}/dashboardUrlTile/{country}-{language}/{businessStream}" },
                { TableInfoRetriever.GetTableName(typeof(SvgIcon)), "{version}/svgIcon" }
            };

            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new TableSettingsRepository(uow);
                // ClearTable is awaited before the loop, so the lookups below see the table as
                // ClearTable leaves it.
                await repo.ClearTable();
                foreach (var item in tableNameToUrlEndpoint)
                {
                    // A missing row is inserted, a row whose endpoint differs is updated, and a
                    // row that already matches is left as it is.
                    var existingSetting = repo.Get(item.Key);
                    if (existingSetting == null)
                    {
                        var newSetting = new TableSettings
                        {
                            TableName = item.Key,
                            UrlEndpoint = item.Value
                        };

                        await repo.Insert(newSetting);
                    }
                    else if (existingSetting.UrlEndpoint != item.Value)
                    {
                        existingSetting.UrlEndpoint = item.Value;
                        await repo.Update(existingSetting);
                    }
                }
            }
        }

        /// <summary>
        /// Each default is inserted only when no row with its Id exists, so values the user or
        /// later code changed survive reinitialization. For example, branch "alpha" stores Alpha,
        /// "development" stores Test, and any other name stores Prod.
        /// </summary>
        async Task InsertDefaultClientSettings(string branchName)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new ClientSettingsRepository(uow);
                var clientSettings = new List<ClientSetting>
                    {
                        new ClientSetting
                        {
                            Id = ClientSettingType.ApplicationCountry,
                            Value = "00"
                        },
                        new ClientSetting
                        {
                            Id = ClientSettingType.ApplicationLanguage,
                            Value = "en"
                        },
                        new ClientSetting
                        {
                            Id = ClientSettingType.PresentationMode,
                            Value = "Dashboard"
                        },
                        new ClientSetting
                        {
                            Id = ClientSettingType.PortfolioUserId,
                            Value = ""
                        },
                        new ClientSetting
                        {
                            Id = ClientSettingType.CurrentServer,
                            Value = (branchName == TestBranchName ? DRAVEVIO.DRASALIN.Common.Enums.ServerTypeEnum.Test
                                    : branchName == AlphaBranchName ? DRAVEVIO.DRASALIN.Common.Enums.ServerTypeEnum.Alpha
                                    : DRAVEVIO.DRASALIN.Common.Enums.ServerTypeEnum.Prod).ToString()
                        }
                    };

                // Lookups by Id run one at a time inside a single unit of work, and no existing
                // row is ever overwritten.
                foreach (var setting in clientSettings)
                {
                    if (repo.Get(setting.Id) == null)
                    {
                        await repo.Insert(setting);
                    }
                }
            }
        }

        /// <summary>
        /// Seeds ten product content keys, each with a visit count of 1, only into an empty
        /// statistics table.
        /// </summary>
        async Task InsertPredefinedProductsStatistics()
        {
            string[] productCids = {
                "9AAC100109C",
                "9AAC174111",
                "9AAC184337",
                "9AAC180411 ",
                "9AAC171195A",
                "9AAC164831 ",
                "9AAC100489",
                "9AAC100809",
                "9AAC100794",
                "9AAC100486",
            };
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new ProductStatisticsIsolatedRepository(uow);
                // Any row at all skips seeding, so a table that was partly seeded or later edited
                // is left untouched.
                if (repo.Count() > 0)
                {
                    return;
                }

                foreach (var productCid in productCids)
                {
                    await repo.Insert(
                        new ProductStatistics
                        {
                            ContentKey = productCid,
                            VisitCount = 1
                        });
                }
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Nothing is validated here; the value is quoted and applied only when Initialize runs
        /// next.
        /// </summary>
        public void ConfigureForTemporaryPath(string path)
        {
            _isAlternateTempPathSet = true;
            _alternateTempPath = path;
        }

        /// <summary>
        /// Migration history is recorded only for a brand-new database, so none of the migrations
        /// are replayed. True for a brand-new database.
        /// </summary>
        async Task<bool> SetMigrationHistory(SQLiteAsyncConnection connection)
        {
            // The check runs before schema creation in Initialize, so any table already present
            // means an existing store and returns false.
            if (HasDbAnyTables(connection))
            {
                return false;
            }

            await _migrationDbUpdater.SetMigrationHistory(); ;
            return true;
        }


        static bool HasDbAnyTables(SQLiteAsyncConnection connection)
        {
            // sqlite_sequence is excluded because SQLite creates it internally for AUTOINCREMENT
            // keys; a file that holds only that table still counts as empty.
            var query = "SELECT count(*) as Count FROM sqlite_master WHERE type = 'table' and name != 'sqlite_sequence'";
            var tableCount = connection.GetConnection().Query<CountResult>(query);
            // count(*) returns a single row, and the Any check guards the indexer should the
            // result list be empty. For example, a count of 0 gives false and a count of 3 gives
            // true.
            return tableCount.Any() && tableCount[0].Count > 0;
        }
        #endregion

    }
}
