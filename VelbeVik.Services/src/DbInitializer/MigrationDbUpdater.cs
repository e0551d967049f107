/*
 * Builds this app's ordered list of numbered database migrations and hands it to the injected
 * migration manager, which decides which of them run. Each public entry point first registers the
 * list through AddMigrations and then passes one operation to the manager: apply the needed ones,
 * force all, mark the history as current, or check whether any are pending. Every migration body
 * opens its own unit of work from the factory and either writes through a repository or runs raw
 * SQL built around a table name looked up at run time. Init must be called before migration 6
 * runs, because that migration reads the stored platform name.
 */
using System.IO;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.Common.Enums;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Language;
using VelbeVik.Services.News;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Tools;
using DRAVEVIO.DRASALIN.Common.Helper.Migrations;
using System.Collections.Generic;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;
using System.Linq;
using Newtonsoft.Json;

namespace VelbeVik.Services.DbInitializer
{
    public class MigrationDbUpdater: IMigrationDbUpdater
    {
        /// <summary>
        /// Manifest names of embedded resources opened through IFileSystem.GetResourceStream. The
        /// first two hold JSON arrays that are deserialized. The third is XML that is stored as
        /// text without being parsed.
        /// </summary>
        private const string _countriesResourceFileName = "VelbeVik.Resources.CountryLanguageMappingFiles.countries.json";
        private const string _languagesResourceFileName = "VelbeVik.Resources.CountryLanguageMappingFiles.languages.json";
        private const string _countryLanguageMappingResourceFileName = "VelbeVik.Resources.CountryLanguageMappingFiles.CountryLanguageMapping.xml";
        private readonly IFileSystem _fileSystem;
        private readonly IMigrationManager _migrationManager;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        /// <summary>
        /// Stays null until Init is called, and only migration 6 reads it.
        /// </summary>
        private string _currentPlatform;
        /// <summary>
        /// Only stores the dependencies. No database or manager work happens until one of the entry
        /// points is called.
        /// </summary>
        public MigrationDbUpdater(IMigrationManager migrationManager, IUnitOfWorkFactory unitOfWorkFactory, IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
            _migrationManager = migrationManager;
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Registers the migrations and then awaits the manager's choice of which ones to run, so
        /// both steps happen on every call.
        /// </summary>
        public async Task ApplyMigrations()
        {
            AddMigrations();
            await _migrationManager.ApplyNeeded();
        }

        /// <summary>
        /// Returns the manager's task without awaiting it, so the caller observes its completion
        /// and any fault.
        /// </summary>
        public Task ForceApplyAllMigrations()
        {
            AddMigrations();
            return _migrationManager.ForceApplyAllMigrations();
        }

        /// <summary>
        /// The migrations must be registered first so that the manager knows which migration was
        /// added last.
        /// </summary>
        public async Task SetMigrationHistory()
        {
            AddMigrations();
            await _migrationManager.UpdateMigrationHistoryToLastAddedMigration();
        }

        /// <summary>
        /// The list is registered before the check so that the manager compares the history against
        /// the current set of migrations.
        /// </summary>
        public async Task<bool> CheckIfMigrationNeeded()
        {
            AddMigrations();
            return await _migrationManager.CheckIfMigrationNeeded();
        }
        /// <summary>
        /// Call this before ApplyMigrations or ForceApplyAllMigrations. If it is never called,
        /// migration 6 writes '_app' for one content type because the platform name is missing.
        /// </summary>
        public void Init(string currentPlatform)
        {
            _currentPlatform = currentPlatform;
        }

        /// <summary>
        /// Migration 1: the countries, languages and their mapping that the app ships. A new store records every
        /// migration as done without running it, so the database initializer runs this one for it: the first run's
        /// country step offers what it stores.
        /// </summary>
        public async Task InitializeCountriesAndLanguages()
        {
            // Declared outside the using block and given the same instance, so all three
            // repositories below share one unit of work, which is disposed when the block ends.
            IUnitOfWork uow;
            using (var t = _unitOfWorkFactory.Create())
            {
                uow = t;
                var countryRepo = new Repository<CountryItem>(uow);
                // The countries are written first, then the languages, then the mapping, each
                // through InsertOrReplace with the keys taken from the resource files.
                using (var resourceStream = _fileSystem.GetResourceStream(_countriesResourceFileName))
                {
                    using (var reader = new StreamReader(resourceStream))
                    {
                        // If the resource holds the JSON literal null, DeserializeObject returns
                        // null and the foreach below throws a NullReferenceException.
                        var countries = JsonConvert.DeserializeObject<List<CountryItem>>(reader.ReadToEnd());
                        foreach (var item in countries)
                            await countryRepo.InsertOrReplace(item);
                    }
                }

                var languageRepo = new Repository<LanguageItem>(uow);
                using (var resourceStream = _fileSystem.GetResourceStream(_languagesResourceFileName))
                {
                    using (var reader = new StreamReader(resourceStream))
                    {
                        var languages = JsonConvert.DeserializeObject<List<LanguageItem>>(reader.ReadToEnd());
                        foreach (var item in languages)
                            await languageRepo.InsertOrReplace(item);
                    }
                }
                
                // The XML mapping is kept as a single configuration row with the key
                // CountryLanguageMapping and the whole file text as its Value.
                var mappingRepo =  new AppConfigRepository(uow);
                using (var resourceStream = _fileSystem.GetResourceStream(_countryLanguageMappingResourceFileName))
                {
                    using (var reader = new StreamReader(resourceStream))
                    {
                        var mapping = reader.ReadToEnd();
                        var appConfig =
                            new AppConfiguration {Id = AppConfigKey.CountryLanguageMapping, Key = "CountryLanguageMapping", Value = mapping};
                        await mappingRepo.InsertOrReplace(appConfig);
                    }
                }
            }
        }

        private void AddMigrations()
        {
            // Passes a freshly built array on every call. Whether registering it again adds
            // duplicates is up to the manager.
            _migrationManager.AddRange(MigrationsToApply);
        }

        /// <summary>
        /// Expression-bodied, so each access creates new Migration objects and new Task instances.
        /// The new Task constructor creates tasks that have not been started, so none of the
        /// lambdas run here. The manager decides when each one starts.
        /// </summary>
        private IEnumerable<Migration> MigrationsToApply => new[] {
            new Migration(1, "Initialize countries, languages and country language mapping.", new Task(async () => await InitializeCountriesAndLanguages())),
            new Migration(2, "Update content endpoint url to ver5", new Task(async () =>
            {
                // Migration 2 writes a single TableSettings row for the Contents table. The braces
                // in the endpoint template are kept literally, because this code fills in no
                // placeholders.
                using (var t = _unitOfWorkFactory.Create())
                {
                    var tableRepo = new TableSettingsRepository(t);
                    var updateStatement = new TableSettings()
                    {
                        TableName = "Contents", UrlEndpoint = "{version}/content5/{country}-{language}"
                    };

                    await tableRepo.InsertOrReplace(updateStatement);
                }
            })),
            new Migration(3, "Create xml content in Contents table", new Task(async () =>
            {
                // In the nested using blocks the creator is disposed before the unit of work it
                // was given.
                using (var t = _unitOfWorkFactory.Create())
                using (var creator = new XmlContentCreator(t))
                {
                    await creator.Execute();
                }
            })),
            new Migration(4, "Add default relationship data to Config table", new Task(async () =>
            {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var appConfigRepo = new AppConfigRepository(t);
                    // The guard makes the migration a no-op when the key already exists, so
                    // running it again does not insert a second row with the same key.
                    var md = appConfigRepo.GetByKey(AppConfigKey.EnhancedProfileMetadataRelationship);
                    //check if the setting is already present in the db
                    if (md != null)
                    {
                        return;
                    }
                    
                    // The table name is read from the AppConfiguration type rather than written
                    // out by hand.
                    var tableName = TableInfoRetriever.GetTableName(typeof(AppConfiguration));
                    // The VALUES list is positional: the numeric enum key, then one SQL string
                    // literal in double quotes. Inside that literal each doubled quote stands for
                    // one quote, so the stored text begins [{ "Key": "ChannelIntegrator", "Value":
                    // "Channel_Integrator" } and holds seven key/value pairs.
                    var query = new Query($"insert into {tableName} values " +
                                          $"({((int)AppConfigKey.EnhancedProfileMetadataRelationship)}, " +
                                          "\"[{ \"\"Key\"\": \"\"ChannelIntegrator\"\", " +
                                          "\"\"Value\"\": \"\"Channel_Integrator\"\" }, " +
                                          "{ \"\"Key\"\": \"\"ChannelDistributorAnixter\"\", " +
                                          "\"\"Value\"\": \"\"Channel_Distributor_Anixter\"\" }, " +
                                          "{ \"\"Key\"\": \"\"ChannelDistributor\"\", " +
                                          "\"\"Value\"\": \"\"Channel_Distributor\"\" }, " +
                                          "{ \"\"Key\"\": \"\"ChannelInstaller\"\", " +
                                          "\"\"Value\"\": \"\"Channel_Installer\"\" }, " +
                                          "{ \"\"Key\"\": \"\"ChannelOEM\"\", " +
                                          "\"\"Value\"\": \"\"Channel_OEM\"\" }, " +
                                          "{ \"\"Key\"\": \"\"ChannelConsultant\"\", " +
                                          "\"\"Value\"\": \"\"Channel_Consultant\"\" }, " +
                                          "{ \"\"Key\"\": \"\"ChannelPanelBuilder\"\", " +
                                          "\"\"Value\"\": \"\"Channel_Panel_Builder\"\" }]\")");
                    // Runs the raw statement directly on the unit of work, bypassing the
                    // repository.
                    await t.Execute(query);
                }
            })),
            new Migration(5, "Add default MyProfile Industries data to Config table", new Task(async () =>
            {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var appConfigRepo = new AppConfigRepository(t);
                    var appConfigId = AppConfigKey.ProfileSignInIndustries;
                    // This uses the same existence guard as migration 4, keyed on
                    // ProfileSignInIndustries.
                    if (appConfigRepo.GetByKey(appConfigId) != null)
                    {
                        return;
                    }
                    var tableName = TableInfoRetriever.GetTableName(typeof(AppConfiguration));
                    // Each entry carries an ID as well as Key and Value. The Other and None
                    // entries end with a quadrupled quote, which inside the SQL literal becomes an
                    // empty JSON string, so their ID is "".
                    var query = new Query($"insert into {tableName} values " +
                                          $"({(int)appConfigId}, " +
            "\"[{ \"\"Key\"\":\u00A0\"\"Buildings\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_Buildings\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"8\"\" }," +
                "{\"\"Key\"\":\u00A0\"\"DataCenters\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_DataCenters\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"7\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"OilAndGas\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_OilAndGas\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"0\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"FoodAndBeverage\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_FoodAndBeverage\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"5\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"Rail\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_Rail\"\",\u00A0\"\"ID\"\":\u00A0\"\"3\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"SolarPower\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_SolarPower\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"2\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"WindPower\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_WindPower\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"1\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"EVCharging\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_EVCharging\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"6\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"Marine\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_Marine\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"4\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"Mining\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_Mining\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"9\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"Pharma\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_Pharma\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"11\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"PowerGeneration\"\",\u00A0" +
                "\"\"Value\"\":\u00A0\"\"MyProfile_Industries_PowerGeneration\"\",\u00A0\"\"ID\"\":\u00A0\"\"12\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"PulpAndPaper\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_PulpAndPaper\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"13\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"Water\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_Water\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"14\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"Cement\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_Cement\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"10\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"IndustryInfra\"\",\u00A0\"\"Value\"\":\u00A0\"\"MyProfile_Industries_Infra\"\",\u00A0" +
                "\"\"ID\"\":\u00A0\"\"26\"\"}," +
                "{\"\"Key\"\":\u00A0\"\"Other\"\",\u00A0" +
                "\"\"Value\"\":\u00A0\"\"MyProfile_Industries_Other\"\",\u00A0\"\"ID\"\":\u00A0\"\"\"\"}," +
            "{\"\"Key\"\":\u00A0\"\"None\"\",\u00A0" +
                "\"\"Value\"\":\u00A0\"\"MyProfile_Industries_NoneOrNA\"\",\u00A0\"\"ID\"\":\u00A0\"\"\"\"}]\")");
                    await t.Execute(query);
                }
            })),
            new Migration(6, "Add default ContentName column configuration to Tools table", new Task(async () =>
            {
                using (var t = _unitOfWorkFactory.Create())
                {
                    // Migration 6 fills ContentName only on tool rows where it is NULL or empty,
                    // so values that are already set are kept.
                    var tableName = TableInfoRetriever.GetTableName(typeof(ToolItem));

                    // The correlated subquery picks a name from ContentType. The platform name has
                    // its single quotes doubled so that it stays inside the SQL literal. For
                    // example, the platform abc gives 'abc_app'. A null platform gives an empty
                    // interpolation and therefore '_app'.
                    var query = new Query($"update {tableName} set ContentName = " +
                                          $"(select CASE ContentType WHEN '512' THEN 'web' " +
                                          $"WHEN '8192' THEN 'training' " +
                                          $"WHEN '1024' THEN '{_currentPlatform?.Replace("'", "''")}_app'" +
                                          $"END MyType from {tableName} as Q2 where tools.Id = Q2.Id) " +
                                          $"Where ContentName is NULL or ContentName = ''");
                    await t.Execute(query);
                }
            })),
            new Migration(7, "Mark documents metadata for reDownload on next update", new Task(async () =>
            {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var settings = new ClientSettingsRepository(t);
                    // Stores "0" as the DocumentSnapshotVersion client setting through
                    // InsertOrReplace, replacing any earlier value.
                    var setting = new ClientSetting(ClientSettingType.DocumentSnapshotVersion, "0");
                    await settings.InsertOrReplace(setting);
                }
            })),
            new Migration(8, "Force update in order to download trainings data", new Task(async () => {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var settings = new ClientSettingsRepository(t);
                    // Stores "0" as the CurrentVersionId setting. The news ETags are then reset
                    // within the same unit of work.
                    var setting = new ClientSetting(ClientSettingType.CurrentVersionId, "0");
                    await settings.InsertOrReplace(setting);
                    
                    var newsItemRepository = new NewsItemRepository(t);
                    await newsItemRepository.ResetAllNewsEtag();
                }
            })),
            
            new Migration(9,"Add default product groups data to Config table", new Task(async () => {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var appConfigRepo = new AppConfigRepository(t);
                    // This uses the same guard-and-insert pattern as migration 4, here with five
                    // product-group pairs under ProductGroupsProfileMetadataRelationship.
                    var md = appConfigRepo.GetByKey(AppConfigKey.ProductGroupsProfileMetadataRelationship);
                    //check if the setting is already present in the db
                    if (md != null)
                    {
                        return;
                    }
                    
                    var tableName = TableInfoRetriever.GetTableName(typeof(AppConfiguration));
                    var query = new Query($"insert into {tableName} values " +
                                          $"({((int)AppConfigKey.ProductGroupsProfileMetadataRelationship)}, " +
                                          "\"[{ \"\"Key\"\": \"\"ProductGroupsLVProduct\"\", \"\"Value\"\": \"\"Product_Groups_LV_Product\"\" }, { \"\"Key\"\": \"\"ProductGroupsMVProduct\"\", \"\"Value\"\": \"\"Product_Groups_MV_Product\"\" }, { \"\"Key\"\": \"\"ProductGroupsHomeAndBuildingAutomation\"\", \"\"Value\"\": \"\"Product_Groups_Home_And_Building_Automation\"\" }, { \"\"Key\"\": \"\"ProductGroupsInstallationProduct\"\", \"\"Value\"\": \"\"Product_Groups_Installation_Product\"\" }, { \"\"Key\"\": \"\"ProductGroupsSolarAndEVCharging\"\", \"\"Value\"\": \"\"Product_Groups_Solar_And_EV_Charging\"\" }]\")");
                    await t.Execute(query);
                }
            })),
            new Migration(11, "Add default IndustryAutomation Industries data to Config table", new Task(async () => {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var appConfigRepo = new AppConfigRepository(t);
                    // Migration 11 stores five industry entries, each with an ID, under
                    // ProfileSignInIndustriesIA. It skips the insert if the key is already
                    // present.
                    var appConfigId = AppConfigKey.ProfileSignInIndustriesIA;
                    if (appConfigRepo.GetByKey(appConfigId) != null)
                    {
                        return;
                    }
                    var tableName = TableInfoRetriever.GetTableName(typeof(AppConfiguration));
                    var query = new Query($"INSERT INTO {tableName} VALUES " +
                                          $"({(int)appConfigId}, " +
            "\"[{ \"\"Key\"\": \"\"IAWater\"\", \"\"Value\"\": \"\"IA_Water\"\", \"\"ID\"\": \"\"15\"\" }," +
                "{ \"\"Key\"\": \"\"IAPowerGeneration\"\", \"\"Value\"\": \"\"IA_PowerGeneration\"\", \"\"ID\"\": \"\"17\"\" }," +
                "{ \"\"Key\"\": \"\"IAPharmaceuticals\"\", \"\"Value\"\": \"\"IA_Pharmaceuticals\"\", " +
                "\"\"ID\"\": \"\"18\"\" }," +
                "{ \"\"Key\"\": \"\"IAOilAndGas\"\", \"\"Value\"\": \"\"IA_OilAndGas\"\", " +
                "\"\"ID\"\": \"\"19\"\" }," +
                "{ \"\"Key\"\": \"\"IAChemical\"\", \"\"Value\"\": \"\"IA_Chemical\"\", " +
                "\"\"ID\"\": \"\"24\"\" }]\")");
                    await t.Execute(query);
                }
            })),
            new Migration(12, "Set BusinessStreamId, HideEConfigure, IsInternal after app update.", new Task(async () => {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var contentItemRepo = new ContentItemRepository(t);

                    // Loads every content item and issues one UPDATE per item, so the number of
                    // statements equals the number of contents.
                    var contents =  contentItemRepo.GetAllContents();

                    foreach (var content in contents)
                    {
                        // Kept as the text "null" so that the SET clause writes SQL NULL when
                        // neither business keyword is present.
                        var businessStreamId = "null";
                        var keywordsFromContent = content.KeywordsFromContent;
                        // Each flag becomes 1 or 0 depending on whether KeywordsFromContent
                        // contains the given keyword.
                        var hideEConfigure = keywordsFromContent.Contains("hideeconfigure") ? 1 : 0;
                        var isInternal = keywordsFromContent.Contains("Internal") ? 1 : 0;

                        // BusinessIA is tested first, so content carrying both keywords gets 1.
                        // For example, keywords with Internal and BusinessEL give
                        // BusinessStream=0, HideEConfigure=0, IsInternal=1.
                        if (keywordsFromContent.Contains("BusinessIA"))
                        {
                            businessStreamId = "1";
                        }
                        else if (keywordsFromContent.Contains("BusinessEL"))
                        {
                            businessStreamId = "0";
                        }

                        // BusinessStream is written as a literal column name, while the other two
                        // names come from nameof. The Key has its quotes doubled, and a null Key
                        // becomes WHERE Key =''.
                        var query = 
                            new Query($"UPDATE {TableInfoRetriever.GetTableName(typeof(ContentItem.ContentItem))} " +
                                      $"SET BusinessStream ={businessStreamId}, " +
                                      $"{nameof(ContentItem.ContentItem.HideEConfigure)} ={hideEConfigure}, " +
                                      $"{nameof(ContentItem.ContentItem.IsInternal)} ={isInternal} " +
                                      $"WHERE Key ='{content.Key?.Replace("'", "''")}'");
                        await t.Execute(query);
                    }
                }
            })),
            new Migration(13, "Add cdn source urls to Config table", new Task(async () => {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var appConfigRepo = new AppConfigRepository(t);
                    var appConfigId = AppConfigKey.CdnSourceUrls;
                    // Migration 13 follows the same guard pattern and stores two key/value pairs,
                    // Global and Chinese, under CdnSourceUrls.
                    if (appConfigRepo.GetByKey(appConfigId) != null)
                    {
                        return;
                    }
                    var query = new Query($"INSERT INTO {TableInfoRetriever.GetTableName(typeof(AppConfiguration))} " +
                                          $"VALUES ({(int)appConfigId}, " +
                                          "\"[{ \"\"Key\"\": \"\"Global\"\", \"\"Value\"\": \"\"https://api.cdn.contentportal.example/3/\"\" }," +
                                              "{ \"\"Key\"\": \"\"Chinese\"\", \"\"Value\"\": \"\"https://api.cn.cdn.contentportal.example/3/\"\" }]\")");
                    
                    await t.Execute(query);
                }
            })),
            new Migration(14, "Add server source urls to Config table", new Task(async () => {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var appConfigRepo = new AppConfigRepository(t);
                    var appConfigId = AppConfigKey.ServerSourceUrls;
                    // Migration 14 mirrors migration 13 and stores its Global and Chinese pair
                    // under ServerSourceUrls.
                    if (appConfigRepo.GetByKey(appConfigId) != null)
                    {
                        return;
                    }
                    var query = new Query($"INSERT INTO {TableInfoRetriever.GetTableName(typeof(AppConfiguration))} " +
                                          $"VALUES ({(int)appConfigId}, " +
                                          "\"[{ \"\"Key\"\": \"\"Global\"\", \"\"Value\"\": \"\"https://www.contentportal.example/3/\"\" }," +
                                              "{ \"\"Key\"\": \"\"Chinese\"\", \"\"Value\"\": \"\"https://cn2.cdn.contentportal.example/3/\"\" }]\")");
                    
                    await t.Execute(query);
                }
            })),
            new Migration(15, "Adds default values for Jira Configuration", new Task(async () =>
            {
                using (var t = _unitOfWorkFactory.Create())
                {
                    var appConfigRepo = new AppConfigRepository(t);
                    //check if the setting is already present in the db
                    if (appConfigRepo.GetByKey(AppConfigKey.JiraConfiguration) != null)
                    {
                        return;
                    }

                    // The issue-tracker settings are built as an object and serialized to JSON
                    // with Newtonsoft, instead of being written as a hand-quoted SQL string like
                    // the earlier configuration rows.
                    var jiraConfiguration = new JiraConfiguration()
                    {
                        JiraUsername = "notifications@issuetracker.example",
                        JiraEncodedToken = "<JIRA_ENCODED_TOKEN>",
                        ProjectId = 10476,
                        IssueType = 10003,
                        JiraUrl = "https://issuetracker.example/rest/api/2/issue"
                    };

                    var value = JsonConvert.SerializeObject(jiraConfiguration);

                    // Only Id and Value are set here. Key is left at its default, unlike the
                    // configuration row in migration 1.
                    var jiraCredentials = new AppConfiguration()
                    {
                        Id = AppConfigKey.JiraConfiguration,
                        Value = value
                    };

                    await appConfigRepo.Insert(jiraCredentials);
                }
            }))
        };
    }
}
