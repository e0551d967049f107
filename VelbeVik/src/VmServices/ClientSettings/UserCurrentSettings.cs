/*
 * Holds the user's client settings in memory and moves them to and from a client settings store,
 * opening a short-lived unit of work for each read or write. Construction clears the backup, loads
 * country, language, sources, image quality, business stream and theme, and then derives the
 * visibility flags from country and language, in that order. The current server, eFinder,
 * new-event and tester values are read from the store when asked for. The other values live in
 * memory and reach the store only through SaveAsync, SetServer or the theme setter. A snapshot
 * taken by CreateInMemoryBackup can be put back by RestoreFromInMemoryBackup, and one semaphore
 * serializes the two.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Base;
using VelbeVik.Services;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;
using DRAVEVIO.DRASALIN.Common.Enums;
using Xamarin.Forms;

namespace VelbeVik.VmServices.ClientSettings
{
    public class UserCurrentSettings : IUserCurrentSettings
    {
        private readonly IGraphicsHelper _graphicsHelper;
        private readonly ICountryLanguageService _languageService;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        /// <summary>
        /// Cache for BirdsEyeNavigationRootSectionId, rewritten on every get.
        /// </summary>
        private string _birdsEyeNavigationRootSectionId;
        private BusinessStream? _businessBackup;
        private string _cdnSourceBackup = EmptySourcePlaceholder;
        private string _countryBackup;
        private ImageQuality? _imageQualityBackup;
        /// <summary>
        /// Null means the tester flag has not been read from the store yet.
        /// </summary>
        private bool? _isTestTrackingModeEnabled;
        private string _languageBackup;
        private string _serverSourceBackup = EmptySourcePlaceholder;
        private ServerTypeEnum _serverBackup;
        private OSAppTheme _selectedAppTheme;

        // used to ensure correct thread handling during backup / restore calls;
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Sentinel for an absent source backup, separate from a real empty value: SetFirstRun
        /// stores ServerSource as string.Empty, so an empty string alone could not mark a missing
        /// backup.
        /// </summary>
        private const string EmptySourcePlaceholder = "_empty";

        /// <summary>
        /// These flags stay true until ReloadProperties replaces them with the language service's
        /// rules, which the constructor does straight away.
        /// </summary>
        public bool PartnersEnabled { get; private set; } = true;
        public bool DocumentsEnabled { get; private set; } = true;
        public bool IsOfferingTabVisible { get; private set; } = true;
        public bool IsShareButtonOnInternalDocumentsVisible { get; private set; } = true;
        public bool IsPardotShortcutVisible { get; private set; } = true;

        public UserCurrentSettings(IUnitOfWorkFactory unitOfWorkFactory, ICountryLanguageService countryLanguageService, IGraphicsHelper graphicsHelper)
        {
            _graphicsHelper = graphicsHelper;
            _unitOfWorkFactory = unitOfWorkFactory;
            _languageService = countryLanguageService;
            // The order matters: ReloadSettingsCache derives the flags from Country and Language,
            // so those must already be loaded by ReloadUserCurrentSettings.
            ClearBackup();
            ReloadUserCurrentSettings();
            ReloadSettingsCache();
        }

        public string LastUpdateDateAsText { get; set; }

        public bool IsOnNonProdServer
        {
            get
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var repo = new ClientSettingsRepository(uow);
                    // True for any server whose underlying enum value is not 0, using the name
                    // stored by SetServer.
                    return (int)Enum.Parse(typeof(ServerTypeEnum), repo.Get(ClientSettingType.CurrentServer).Value) != 0;
                }
            }
        }

        public bool IsEFinderEnabled
        {
            get
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var setting = new ClientSettingsRepository(uow).Get(ClientSettingType.EFinderEnabled);
                    // A missing setting counts as disabled; a stored value that is not "True" or
                    // "False" makes bool.Parse throw.
                    if (setting != null)
                        return bool.Parse(setting.Value);
                    else
                        return false;
                }
            }
        }

        public ServerTypeEnum CurrentServer
        {
            get
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var repo = new ClientSettingsRepository(uow);
                    return (ServerTypeEnum)Enum.Parse(typeof(ServerTypeEnum), repo.Get(ClientSettingType.CurrentServer).Value);
                }
            }
        }

        public bool IsDuringServerSwitch { get; set; } = false;

        // Read all in-memory settings from persistence
        public void ReloadUserCurrentSettings()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                Country = GetSettingsValue(uow, ClientSettingType.CurrentCountry);
                Language = GetSettingsValue(uow, ClientSettingType.CurrentLanguage);
                CdnSource = GetSettingsValue(uow, ClientSettingType.CdnUserSelectedHost);
                ServerSource = GetSettingsValue(uow, ClientSettingType.ServerSource);
                ImageQuality = ParseImageQualitySource(GetSettingsValue(uow, ClientSettingType.ImageQuality));
                BusinessStream = ParseBusinessStream(GetSettingsValue(uow, ClientSettingType.ActiveBusinessStream));
                SelectedAppTheme = ParseAppTheme(GetSettingsValue(uow, ClientSettingType.SelectedAppTheme));
            }

            // Runs after the store is read, so the right-to-left state is recomputed from the
            // freshly loaded values.
            VelbeVik.AppConstants.IsRightToLeftAction(this);
        }

        public bool IsTestTrackingModeEnabled
        {
            get
            {
                // Lazy load: the first get reads the store and later gets use the cached value
                // until the setter or SetTesterTrackingMode replaces it.
                if (_isTestTrackingModeEnabled is null)
                {
                    _isTestTrackingModeEnabled = GetTestTrackingModeValue();
                }

                return (bool)_isTestTrackingModeEnabled;
            }
            set => _isTestTrackingModeEnabled = value;
        }

        // Read certain, specific session user settings from persistence.
        public void ReloadSettingsCache()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                // Null when the refresh date has never been stored.
                LastUpdateDateAsText = GetSettingsValue(uow, ClientSettingType.RefreshContentsDate);
            }

            // The flags follow whatever Country and Language are in memory now, so after changing
            // them callers reload here to refresh the flags.
            ReloadProperties();
        }

        public async Task SaveAsync(bool clearBackup = true)
        {
            // Dropping the backup means a later RestoreFromInMemoryBackup does nothing unless
            // forced, so it cannot roll back the values saved here.
            if (clearBackup)
                ClearBackup();

            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new ClientSettingsRepository(uow);

                await UpdateSettings(Country, ClientSettingType.CurrentCountry, repo);
                await UpdateSettings(Language, ClientSettingType.CurrentLanguage, repo);
                await UpdateSettings(CdnSource, ClientSettingType.CdnUserSelectedHost, repo);
                await UpdateSettings(ServerSource, ClientSettingType.ServerSource, repo);
                // Enum names are stored, which ParseImageQualitySource and ParseBusinessStream
                // read back. Theme and server are not written here; the theme setter and SetServer
                // persist them.
                await UpdateSettings(ImageQuality.ToString(), ClientSettingType.ImageQuality, repo);
                await UpdateSettings(BusinessStream.ToString(), ClientSettingType.ActiveBusinessStream, repo);
            }
        }

        public async Task SetFirstRun()
        {
            // The first-run flag lives only in memory; SaveAsync does not store it. Country "00"
            // is the value AreDefaultSettingsSet and CultureInfo treat as "no country".
            IsApplicationFirstRun = true;
            Language = "en";
            Country = "00";
            CdnSource = "Auto";
            ServerSource = string.Empty;
            ImageQuality = ImageQuality.Auto;
            BusinessStream = BusinessStream.NotSet;
            await SaveAsync();
        }

        public async Task SetTesterTrackingMode()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);

                ClientSetting setting = clientSettingsRepository.Get(ClientSettingType.TesterTrackingModeEnabled);

                // Toggle rule: a missing or unparsable value gives status false, so newValue is
                // true. A stored "True" gives false and a stored "False" gives true.
                bool status = bool.TryParse(setting?.Value, out bool value);

                bool newValue = !status || !value;

                await clientSettingsRepository.InsertOrReplace(new ClientSetting
                {
                    Id = ClientSettingType.TesterTrackingModeEnabled,
                    Value = newValue.ToString()
                });

                // Updates the cached flag so the getter matches the store without reading it
                // again.
                IsTestTrackingModeEnabled = newValue;
            }
        }

        public bool IsApplicationFirstRun { get; set; }

        public string Country { get; set; }

        public string CdnSource { get; set; }

        public string ServerSource { get; set; }

        public string Language { get; set; }

        private void ReloadProperties()
        {
            // Each flag is the negation of the language service's matching Hide rule for the
            // current country and language.
            PartnersEnabled = CheckIfPartnersAreEnabled(Country, Language);
            DocumentsEnabled = CheckIfDocumentsForTopProductTreeAreEnabled(Country, Language);
            IsOfferingTabVisible = CheckIfOfferingTabIsVisible(Country, Language);
            IsShareButtonOnInternalDocumentsVisible = CheckIfShareButtonOnInternalDocumentsVisible(Country, Language);
            IsPardotShortcutVisible = CheckIfPardotShortcutVisible(Country, Language);
        }

        public BusinessStream BusinessStream { get; set; }

        public CultureInfo CultureInfo
        {
            get
            {
                try
                {
                    // A null Language or Country throws here and ends in the catch, which returns
                    // the current culture.
                    string language = Language.ToUpperInvariant();
                    string country = Country.ToUpperInvariant();

                    // "00" is the first-run default country and is treated as Great Britain, so
                    // "en" with "00" gives "EN-GB".
                    if (country == "00")
                    {
                        country = "GB";
                    }

                    // Compound app codes are reduced to a base language code, for example "PTBR"
                    // to "PT" and "ENUS" to "EN". Codes not listed, such as "DE", pass through
                    // unchanged.
                    switch (language)
                    {
                        case "NO":
                            language = "NN";
                            break;
                        case "CZ":
                            language = "CS";
                            break;
                        case "PTBR":
                            language = "PT";
                            break;
                        case "ESME":
                            language = "ES";
                            break;
                        case "JP":
                            language = "JA";
                            break;
                        case "RS":
                            language = "SR";
                            break;
                        case "DECH":
                            language = "DE";
                            break;
                        case "FRCH":
                            language = "FR";
                            break;
                        case "ITCH":
                            language = "IT";
                            break;
                        case "RSBH":
                            language = "SR";
                            break;
                        case "HRBH":
                            language = "HR";
                            break;
                        case "ENUS":
                            language = "EN";
                            break;
                        case "ENCA":
                            language = "EN";
                            break;
                        case "ENGP":
                            language = "EN";
                            break;
                        case "ESAR":
                            language = "ES";
                            break;
                        case "ENSG":
                            language = "EN";
                            break;
                        case "ENIN":
                            language = "EN";
                            break;
                    }

                    // "RS" and "RSBH" both map to "SR", but only the country RS takes this
                    // Cyrillic culture name.
                    if (country == "RS" && language == "SR")
                    {
                        return new CultureInfo("Cy-sr-SP"); // Cy = Cyrillic
                    }

                    // English in Indonesia uses en-GB only on iOS and macOS; other platforms fall
                    // through and build "EN-ID".
                    if (Countries.Indonesia.CompareToString(country) && Languages.English.CompareToString(language))
                    {
                        if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.macOS)
                        {
                            return new CultureInfo("en-GB");
                        }
                    }

                    // English or Russian in Russia both give en-GB; other languages there fall
                    // through to the general rule.
                    if (Countries.Russia.CompareToString(country))
                    {
                        if (Languages.English.CompareToString(language) || Languages.Russian.CompareToString(language))
                        {
                            return new CultureInfo("en-GB");
                        }
                    }

                    // Panama always uses Spanish, whatever language was chosen: "EN" with "PA"
                    // gives "ES-PA".
                    if (country == "PA")
                    {
                        language = "ES";
                    }

                    // General case, for example language "ptbr" and country "BR" give "PT-BR".
                    return new CultureInfo(language + "-" + country);
                }
                catch (Exception)
                {
                    // Any failure, including a culture name the platform does not know, falls back
                    // to the thread's current culture.
                    return CultureInfo.CurrentCulture;
                }
            }
        }

        /// <summary>
        /// True while no real country is chosen: null or empty, as when the setting was never
        /// stored, or the "00" written by SetFirstRun.
        /// </summary>
        public bool AreDefaultSettingsSet => string.IsNullOrEmpty(Country) || Country == "00";

        public async Task<bool> IsChinaDashboard()
        {
            // Puts back any pending backup first, so the check sees the language saved by the last
            // CreateInMemoryBackup rather than later in-memory edits. The backup is then discarded
            // either way.
            await RestoreFromInMemoryBackup();
            ClearBackup();

            return Languages.Chinese.CompareToString(Language);
        }

        public async Task CreateInMemoryBackup()
        {
            // The semaphore keeps a snapshot from interleaving with a concurrent restore, so the
            // fields always hold one consistent set.
            await _semaphoreSlim.WaitAsync();
            try
            {
                _languageBackup = Language;
                _countryBackup = Country;
                _cdnSourceBackup = CdnSource;
                _serverSourceBackup = ServerSource;
                _imageQualityBackup = ImageQuality;
                _businessBackup = BusinessStream;
                // The server is read from the store through CurrentServer, not from memory.
                _serverBackup = CurrentServer;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        public async Task RestoreFromInMemoryBackup(bool force = false)
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                // A backup counts only when IsBackupAvailable finds all of its required parts.
                // force skips that check and applies whatever the fields hold.
                if (!IsBackupAvailable() && !force)
                {
                    return;
                }

                Language = _languageBackup;
                Country = _countryBackup;
                // The fallbacks apply only to null fields; "Auto" and string.Empty match the
                // first-run defaults.
                CdnSource = _cdnSourceBackup ?? "Auto";
                ServerSource = _serverSourceBackup ?? string.Empty;
                ImageQuality = _imageQualityBackup ?? default;
                BusinessStream = _businessBackup ?? default;
                // Only the server goes back to the store here; the other restored values stay in
                // memory until SaveAsync.
                SetServer(_serverBackup);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        public ImageQuality ImageQuality { get; set; }

        /// <summary>
        /// In Auto mode the density is rounded, then values of 2 and 3 map to 2, 4 and anything above
        /// map to 4 and the rest map to 1. For example, 2.6 gives 3 and then 2; 0.75 gives 1; 4.0
        /// gives 4.
        /// </summary>
        public int GetImageQualityValue()
        {
            if (ImageQuality is ImageQuality.Auto)
            {
                int value = (int) Math.Round(_graphicsHelper.Density);

                if (value > 1 && value < 4)
                {
                    value = 2;
                }
                else
                {
                    value = value >= 4 ? 4 : 1;
                }

                return value;
            }

            // An explicit quality is returned as its enum's underlying integer.
            return (int) ImageQuality;
        }

        public bool ForceDownloadImagesInSingleZip { get; set; }

        public string BirdsEyeNavigationRootSectionId
        {
            get
            {
                // Chinese gets one fixed root whatever the country; otherwise the country code is
                // appended, so "DE" gives "birdsEyeNavigationDE".
                if (Languages.Chinese.CompareToString(Language))
                {
                    _birdsEyeNavigationRootSectionId = "chinaNavigation";
                }
                else
                {
                    _birdsEyeNavigationRootSectionId = "birdsEyeNavigation" + Country;
                }

                return _birdsEyeNavigationRootSectionId;
            }
        }

        public bool IsNewEventAvailable
        {
            get
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var repo = new ClientSettingsRepository(uow);
                    ClientSetting eventSetting = repo.Get(ClientSettingType.NewEventAvailable);

                    return !bool.TryParse(eventSetting?.Value, out bool value) || !value;
                }
            }
        }

        public OSAppTheme SelectedAppTheme
        {
            get => _selectedAppTheme;
            set
            {
                // An unchanged theme skips the cache clearing and the store write, including when
                // ReloadUserCurrentSettings assigns the value already held.
                if (value == _selectedAppTheme)
                {
                    return;
                }

                _selectedAppTheme = value;
                // Colors is updated before the SVG caches are cleared, so anything built after the
                // clear sees the new theme.
                Colors.SelectedAppTheme = value;

                SvgImageProvider.ClearContentItemIconsCache();
                SvgImageProvider.ClearCache();

                // The write runs in the background so the setter returns at once. It opens its own
                // unit of work because the setter's caller may have none.
                Task.Run(async () =>
                {
                    using (var uow = _unitOfWorkFactory.Create())
                    {
                        var repo = new ClientSettingsRepository(uow);
                        await UpdateSettings(SelectedAppTheme.ToString(), ClientSettingType.SelectedAppTheme, repo);
                    }
                });
            }
        }

        /// <summary>
        /// Writes the enum name straight to the store; CurrentServer and IsOnNonProdServer read it
        /// back on their next access.
        /// </summary>
        public async void SetServer(ServerTypeEnum serverType)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new ClientSettingsRepository(uow);
                await repo.InsertOrReplace(new ClientSetting()
                {
                    Id = ClientSettingType.CurrentServer,
                    Value = serverType.ToString()
                });
            }
        }

        /// <summary>
        /// Tracking mode is one time used by app testers. Since we reset the app before performing any test - we
        /// save the info in persistency to be per default build type (Debug/Release) and not per device state.
        /// </summary>
        /// <returns></returns>
        private bool GetTestTrackingModeValue()
        {
            bool status;
            bool value;

            using (var uow = _unitOfWorkFactory.Create())
            {
                ClientSettingsRepository repo = new ClientSettingsRepository(uow);
                ClientSetting two = repo.Get(ClientSettingType.TesterTrackingModeEnabled);
                status = bool.TryParse(two?.Value, out value);
            }

            // True only when a value is stored and parses as true; a missing or unparsable value
            // gives false.
            return status && value;
        }

        private static string GetSettingsValue(IUnitOfWork uow, ClientSettingType clientSettingsType)
        {
            var repo = new ClientSettingsRepository(uow);
            // Null when the setting has never been stored; the reload keeps that null rather than
            // substituting a default.
            return repo.Get(clientSettingsType)?.Value;
        }

        private async Task UpdateSettings(string newValue, ClientSettingType clientSettingType, IClientSettingsRepository repo)
        {
            ClientSetting setting = repo.Get(clientSettingType);

            // A setting that has never been stored is inserted; an existing one has its value
            // changed in place and is updated.
            if (setting is null)
            {
                setting = new ClientSetting(clientSettingType, newValue);
                await repo.Insert(setting);
            }
            else
            {
                setting.Value = newValue;
                await repo.Update(setting);
            }
        }

        private void ClearBackup()
        {
            // Empty strings and the source sentinel mark the backup as absent for
            // IsBackupAvailable. _serverBackup is left as it is.
            _countryBackup = String.Empty;
            _languageBackup = String.Empty;
            _cdnSourceBackup = EmptySourcePlaceholder;
            _serverSourceBackup = EmptySourcePlaceholder;
            _imageQualityBackup = null;
            _businessBackup = null;
        }

        /// <summary>
        /// Image quality and server are not checked, so a backup counts even if those parts are
        /// unset; restore then uses default for a null image quality.
        /// </summary>
        private bool IsBackupAvailable() =>
            !string.IsNullOrEmpty(_countryBackup) && !string.IsNullOrEmpty(_languageBackup) &&
            _cdnSourceBackup != EmptySourcePlaceholder && _serverSourceBackup != EmptySourcePlaceholder && _businessBackup != null;

        private static ImageQuality ParseImageQualitySource(string value)
        {
            // A null or unknown name falls back to Auto, which GetImageQualityValue resolves from
            // screen density.
            var result = Enum.TryParse(value, out ImageQuality imageQuality);
            return result ? imageQuality : ImageQuality.Auto;
        }

        private bool CheckIfPartnersAreEnabled(string countryCode, string languageCode)
        {
            return !_languageService.HidePartners(countryCode, languageCode);
        }

        private bool CheckIfDocumentsForTopProductTreeAreEnabled(string countryCode, string languageCode)
        {
            return !_languageService.HideDocumentsForTopProduct(countryCode, languageCode);
        }

        private bool CheckIfOfferingTabIsVisible(string countryCode, string languageCode)
        {
            return !_languageService.HideOfferingTab(countryCode, languageCode);
        }

        private bool CheckIfShareButtonOnInternalDocumentsVisible(string countryCode, string languageCode)
        {
            return !_languageService.HideShareButtonOnInternalDocumentsVisible(countryCode, languageCode);
        }

        private bool CheckIfPardotShortcutVisible(string countryCode, string languageCode)
        {
            return !_languageService.HidePardotShortcut(countryCode, languageCode);
        }

        private static BusinessStream ParseBusinessStream(string value)
        {
            // Anything that does not parse, including a missing setting, means no business stream
            // is selected.
            var result = Enum.TryParse(value, out BusinessStream stream);
            return result ? stream : BusinessStream.NotSet;
        }
        
        private static OSAppTheme ParseAppTheme(string value)
        {
            // Unparsable or missing values give Unspecified.
            var result = Enum.TryParse(value, out OSAppTheme selectedTheme);
            return result ? selectedTheme : OSAppTheme.Unspecified;
        }
    }
}
