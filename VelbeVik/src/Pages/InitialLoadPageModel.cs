/*
 * Drives the first launch screen once the page is ready. It shows the splash view, then tries to
 * restore a prepared database and content archive bundled as resources. When that restore happens,
 * the app switches straight to Online mode. Otherwise the country and language are detected from
 * the device and the Instructions view is shown. If the country setting is the United States and
 * no consent is stored, a fullscreen consent popup is also inflated. Database files are replaced
 * while the unit-of-work factory is disabled, and the factory is re-enabled afterwards.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Controls.PopOutMenu.InflationStrategies;
using VelbeVik.Navigator;
using VelbeVik.Services.DbInitializer;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Network;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.WhatsNew;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Autofac.Core;
using System.Linq;
using System.Threading.Tasks;
using ICurrentNavigablePageHolder = VelbeVik.Navigator.ICurrentNavigablePageHolder;
using IFileSystem = VelbeVik.Services.FileSystem.IFileSystem;
using IPathManager = VelbeVik.Services.FileSystem.IPathManager;
using VelbeVik.Services.Navigation;

namespace VelbeVik.Pages
{
    public class InitialLoadPageModel : ViewModelBase
    {
        /// <summary>
        /// Persisted settings key. It is set to true when the consent popup's command runs, and
        /// then the popup is not inflated again.
        /// </summary>
        private const string ConsentApprovedKey = "ConsentApprovedKey";

        /// <summary>
        /// Names of the files looked up in the app's resources.
        /// </summary>
        private const string PreparedDbFilename = "prepared_db.sqlite";
        private const string PreparedContentArchiveFilename = "prepared_content_file.zip";

        private readonly ICountryLanguageService _countryLanguageService;
        private readonly IFileSystem _fileSystem;
        private readonly ICurrentNavigablePageHolder _navigablePageHolder;
        private readonly ISystemManager _systemManager;
        private readonly ILanguageTranslationsService _languageTranslationsService;
        private readonly INavigator _navigator;
        private readonly INetworkManager _networkManager;
        private readonly IPathManager _pathManager;
        private readonly ISQLiteConnectionProvider _sqLiteConnectionProvider;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IZipArchiveService _zipArchiveService;

        public InitialLoadPageModel(
            INavigator navigator,
            INetworkManager networkManager,
            ICountryLanguageService countryLanguageService,
            IUserCurrentSettings userCurrentSettings,
            ILanguageTranslationsService languageTranslationsService,
            IUrlGenerator urlGenerator,
            IZipArchiveService zipArchiveService,
            ISQLiteConnectionProvider sqLiteConnectionProvider,
            IPathManager pathManager,
            IFileSystem fileSystem,
            ICurrentNavigablePageHolder navigablePageHolder,
            ISystemManager systemManager)
        {
            _navigator = navigator;
            _fileSystem = fileSystem;
            _navigablePageHolder = navigablePageHolder;
            _systemManager = systemManager;
            _pathManager = pathManager;
            _urlGenerator = urlGenerator;
            _networkManager = networkManager;
            _zipArchiveService = zipArchiveService;
            _userCurrentSettings = userCurrentSettings;
            _countryLanguageService = countryLanguageService;
            _sqLiteConnectionProvider = sqLiteConnectionProvider;
            _languageTranslationsService = languageTranslationsService;
        }

        protected override async void OnPageReady()
        {
            await _navigator.ShowView(NavigationTypeKey.SplashScreen);
            var preparedContentLoaded = await LoadPreparedContent();

            // Prepared content is reported as loaded only on the first restore. Later launches
            // with the same resource fall through to language detection.
            if (preparedContentLoaded)
            {
                await _navigator.ChangeApplicationMode(PresentationMode.Online);
            }
            else
            {
                await DetectLanguageAndReloadTranslations();

                await _navigator.ShowView(NavigationTypeKey.Instructions).ConfigureAwait(true);

                // The stored consent value defaults to false when missing, so a United States user
                // who has never approved always sees the popup.
                if (LocalizationUtil.CompareToString(Services.Utilities.Countries.UnitedStates, _userCurrentSettings.Country) && !Plugin.Settings.CrossSettings.Current.GetValueOrDefault(ConsentApprovedKey, false))
                {
                    // The popup covers the whole screen, and its command records the consent.
                    await _navigablePageHolder.CurrentNavigablePage.InflatePopOut<ConsentPopupContext, FullscreenInflationStrategy>(
                        new ConsentPopupContext(_systemManager, _navigablePageHolder, new DelegateCommand(() =>
                        {
                            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(ConsentApprovedKey, true);
                        })));
                }
            }
        }

        private async Task<bool> LoadPreparedContent()
        {
            // Stays false on every path except the first restore of a bundled database.
            var preparedContentLoaded = false;
            var destinationDbPath = _sqLiteConnectionProvider.GetDatabaseFilePath();

            if (_fileSystem.CheckIfFileExistsInResources(PreparedDbFilename))
            {
                // DataAccessSettings records a completed restore, so the bundled database
                // overwrites the live one only once.
                if (!DataAccessSettings.DatabaseRestoredFromPreparedFile)
                {
                    // The unit-of-work factory is disabled while the database file is replaced.
                    // Because of ConfigureAwait(false), the copy may continue off the calling
                    // context.
                    await UnitOfWorkFactory.Disable().ConfigureAwait(false);

                    var databaseFileZipStream = _fileSystem.GetResourceStream(PreparedDbFilename);
                    _fileSystem.CopyStreamToFile(databaseFileZipStream, destinationDbPath);
                    UnitOfWorkFactory.Enable();

                    // The content archive is optional; when present it is extracted into the
                    // application path.
                    if (_fileSystem.CheckIfFileExistsInResources(PreparedContentArchiveFilename))
                    {
                        var contentZipStream = _fileSystem.GetResourceStream(PreparedContentArchiveFilename);
                        _zipArchiveService.ExtractZipToSpecifiedPath(contentZipStream, _pathManager.GetApplicationPath());
                    }

                    LogHelper.UpdateSimpleLog("Loaded data from prepared files");
                    preparedContentLoaded = true;
                    DataAccessSettings.DatabaseRestoredFromPreparedFile = true;
                    // After the restore, the What's New hidden flag is reset and the user settings
                    // are reloaded. Both use null-conditional calls, so an unresolved service is
                    // skipped.
                    Resolver.Resolve<IWhatsNewService>()?.ResetMarkAsHiddenFlag();
                    Resolver.Resolve<IUserCurrentSettings>()?.ReloadUserCurrentSettings();
                }
            }
            else if (DataAccessSettings.IsDatabaseBeingCopied)
            {
                var sourcePath = _sqLiteConnectionProvider.GetDatabaseBackupFilePath();
                var sourceWALPath = _sqLiteConnectionProvider.GetDatabaseBackupWALPath();
                var destinationWALPath = _sqLiteConnectionProvider.GetDatabaseWALPath();

                await UnitOfWorkFactory.Disable().ConfigureAwait(false);

                DataAccessSettings.IsDatabaseBeingCopied = true;
                _fileSystem.CopyFile(sourcePath, destinationDbPath, true);
                if (_fileSystem.FileExists(sourceWALPath))
                {
                    _fileSystem.CopyFile(sourceWALPath, destinationWALPath, true);
                }

                UnitOfWorkFactory.Enable();

                // The copied database is excluded from backup, and the in-progress flag is cleared
                // only after the copy has completed.
                _pathManager.SetSkipBackup(destinationDbPath);
                DataAccessSettings.IsDatabaseBeingCopied = false;
            }

            // Runs on every path: an existing offline images folder is excluded from backup.
            var offlineImagesPath = _pathManager.GetOfflineImagesPath();
            if (_fileSystem.DirectoryExists(offlineImagesPath))
            {
                _pathManager.SetSkipBackup(offlineImagesPath);
            }

            return preparedContentLoaded;
        }

        private async Task DetectLanguageAndReloadTranslations()
        {
            var deviceCountryCode = _networkManager.DeviceCountryCode;
            var deviceLangCode = _networkManager.DeviceLanguageCode;

            LogHelper.UpdateSimpleLog($"DeviceCountryCode: {deviceCountryCode} DeviceLangCode: {deviceLangCode}");

            var mappings = _countryLanguageService.GetMappings(UnitOfWorkFactory);
            var detectedCountryCode = string.Empty;
            var detectedLanguageCode = string.Empty;

            // The first mapping key that matches the device country, ignoring case, wins. For
            // example, device country "us" and language "es" with a key "US" mapped to en and es
            // gives country "US" and language "es".
            foreach (var k in mappings.Keys)
            {
                var langs = mappings[k].ToList();
                if (k.Equals(deviceCountryCode, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    LogHelper.UpdateSimpleLog("Country " + k + " lang " + langs.Count);

                    // This is a substring match, so "en" also matches a code such as "en-GB". With
                    // no match, the service picks the country's default from its list.
                    var lang = langs.FirstOrDefault(l => l.Contains(deviceLangCode));
                    if (string.IsNullOrEmpty(lang))
                    {
                        lang = _countryLanguageService.GetDefaultLanguageForCountry(k, langs);
                    }

                    detectedCountryCode = k;
                    detectedLanguageCode = lang;
                    break;
                }
            }

            LogHelper.UpdateSimpleLog($"DetectedDeviceCountryCode: {detectedCountryCode} DetectedDeviceLangCode: {detectedLanguageCode}");

            // When no country matched, the service's default country and language are stored
            // instead.
            if (!string.IsNullOrEmpty(detectedCountryCode))
            {
                _userCurrentSettings.Country = detectedCountryCode;
                _userCurrentSettings.Language = detectedLanguageCode;
            }
            else
            {
                _userCurrentSettings.Country = _countryLanguageService.DefaultCountryCode;
                _userCurrentSettings.Language = _countryLanguageService.DefaultLanguageCode;
            }

            // Translations are reloaded for the stored language. The server base is then updated
            // from the new settings, once before and once after a one-millisecond delay.
            await _languageTranslationsService.ReloadCache();
            _urlGenerator.UpdateBaseServerFromSettings();
            await Task.Delay(1);
            _urlGenerator.UpdateBaseServerFromSettings();
        }
    }
}
