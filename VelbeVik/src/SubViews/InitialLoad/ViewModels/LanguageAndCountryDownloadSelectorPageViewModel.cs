/*
 * Backs the first-run page where the user picks a country and language before the initial content
 * download. The constructor fills the country-to-language mapping and both item lists
 * synchronously, records the country and language read from settings as the detected fallback,
 * backs up settings in memory, and starts a background query for the download size. Each size load
 * runs under the shared `_cancellationTokenSource`, and every new load cancels the previous one.
 * `UpdateSize` enables or disables `StartUpdateCommand`. Starting an update saves settings,
 * refreshes the base URL and navigates to the content download view, while going back writes the
 * detected values back into settings.
 */
#region

using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Share;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Update;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.WhatsNew;
using VelbeVik.SubViews.Settings.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

#endregion

namespace VelbeVik.SubViews.InitialLoad.ViewModels
{
    public class LanguageAndCountryDownloadSelectorPageViewModel : ViewModelBase, IBackable, ICdnAndServerSelectorViewModel
    {
        protected readonly ICountryLanguageService CountryLanguageService;

        protected readonly ILanguageTranslationsService LanguageTranslationsService;
        protected readonly INavigator Navigator;
        protected readonly IUrlGenerator UrlGenerator;
        protected readonly IUserCurrentSettings UserCurrentSettings;

        private readonly IExternalAppOpener _externalAppOpener;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ISimpleLogger _simpleLogger;
        private readonly IUpdateService _updateService;
        private readonly INetworkManager _networkManager;
        private readonly IWhatsNewService _whatsNewService;

        /// <summary>
        /// Guards `_updateSize` because the setter runs on background load tasks while `CanExecute`
        /// is called from the UI.
        /// </summary>
        private readonly object _updateSizeLock = new object();

        protected IEnumerable<CountryItem> AllCountries;
        protected IEnumerable<LanguageItem> AllLanguages;

        /// <summary>
        /// Replaced on every new size load after the old one is cancelled, so only the latest load
        /// can set `UpdateSize` or raise `UpdateSizeLoaded`.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Keys are country codes and values are the language codes allowed for that country;
        /// filled once in the constructor.
        /// </summary>
        protected IDictionary<string, IEnumerable<string>> CountryLanguageMapping;
        private int? _updateSize;

        /// <summary>
        /// Country from settings at construction time; it is the fallback when nothing is selected
        /// and what `RestoreLanguageSettings` writes back.
        /// </summary>
        protected string DetectedCountryCode;

        protected string DetectedLanguageCode;

        public LanguageAndCountryDownloadSelectorPageViewModel(
            INavigator navigator,
            IUrlGenerator urlGenerator,
            IUpdateService updateService,
            INetworkManager networkManager,
            IWhatsNewService whatsNewService,
            IUserCurrentSettings userCurrentSettings,
            ICountryLanguageService countryLanguageService,
            ILanguageTranslationsService languageTranslationsService,
            IExternalAppOpener externalAppOpener,
            IHttpClientFactory httpClientFactory,
            ISimpleLogger simpleLogger)
        {
            Navigator = navigator;
            UrlGenerator = urlGenerator;
            _simpleLogger = simpleLogger;

            _updateService = updateService;
            _networkManager = networkManager;
            _whatsNewService = whatsNewService;

            _externalAppOpener = externalAppOpener;

            UserCurrentSettings = userCurrentSettings;

            CountryLanguageService = countryLanguageService;

            LanguageTranslationsService = languageTranslationsService;

            _httpClientFactory = httpClientFactory;

            // The start command stays disabled until a size has loaded; the hidden commands pass
            // `true`, so they also check the backend version and record the server used.
            StartUpdateCommand = new DelegateCommand(async () => await StartUpdateAction(), CanExecute);
            StartUpdateFromProductionHiddenCommand = new DelegateCommand(async () => await StartUpdateFromProduction(true));
            StartUpdateFromStagingHiddenCommand = new DelegateCommand(async () => await StartUpdateFromStage(true));
            StartUpdateFromTestHiddenCommand = new DelegateCommand(async () => await StartUpdateFromTest(true));
            TestTrackingModeCommand = new DelegateCommand(TestTrackingModeAction);
            SendSimpleLogCommand = new DelegateCommand(SendSimpleLogAction);
            // Cancels any load still running before starting a fresh one, so a late result from
            // the old load cannot overwrite the new size.
            RefreshDownloadSizeCommand = new DelegateCommand(async () =>
            {
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
                await LoadUpdateSizeAsync(_cancellationTokenSource.Token);
            });

            NavigateBackCommand = new DelegateCommand(async () =>
            {
                RestoreLanguageSettings();
                await Navigator.NavigateBack();
            });

            InitCdnSource();
            InitServerSource();

            // Blocks the constructor until the mappings and both lists are filled, so
            // `AvailableCountries` and `AvailableLanguages` have data once the view model exists.
            Task.Run(FillCountryLangList).Wait();

            // Captures the detected values before `SetupTranslationService` writes `Language` and
            // before the settings backup is taken.
            SetDetectedCountryAndLanguage();
            SetupTranslationService(DetectedLanguageCode);
            UserCurrentSettings.CreateInMemoryBackup();
        }


        protected string CurrentCountryCode => UserCurrentSettings.Country;

        /// <summary>
        /// A blank code and the code "00" both count as no selection.
        /// </summary>
        protected bool IsCountryLanguageSelected =>
            !string.IsNullOrWhiteSpace(CurrentCountryCode) && !CurrentCountryCode.Equals("00");

        public IEnumerable<CountryItem> AvailableCountries => AllCountries?.Where(
            c => CountryLanguageMapping.ContainsKey(c.CountryCode));

        /// <summary>
        /// The indexer needs `GetCurrentCountryCode()` to be a key of `CountryLanguageMapping`,
        /// otherwise it throws `KeyNotFoundException`.
        /// </summary>
        public IEnumerable<LanguageItem> AvailableLanguages => AllLanguages?.Where(
            al => CountryLanguageMapping[GetCurrentCountryCode()].Contains(al.LangCode));

        public DelegateCommand StartUpdateFromProductionHiddenCommand { get; }
        public DelegateCommand StartUpdateCommand { get; }
        public DelegateCommand StartUpdateFromStagingHiddenCommand { get; }
        public DelegateCommand StartUpdateFromTestHiddenCommand { get; }
        public DelegateCommand RefreshDownloadSizeCommand { get; }
        public DelegateCommand TestTrackingModeCommand { get; set; }
        public DelegateCommand SendSimpleLogCommand { get; set; }

        public int? UpdateSize
        {
            get => _updateSize;
            // Raises `ChangeCanExecute` only when the value actually changes, and does it on the
            // main thread because loads set this value from background tasks.
            private set
            {
                lock (_updateSizeLock)
                {
                    if (value != _updateSize)
                    {
                        _updateSize = value;
                        Device.BeginInvokeOnMainThread(() => StartUpdateCommand.ChangeCanExecute());
                    }
                }
            }
        }

        public DelegateCommand NavigateBackCommand { get; set; }

        /// <summary>
        /// Performs the restore synchronously and then returns an already completed task.
        /// </summary>
        public Task OnBackAsync()
        {
            RestoreLanguageSettings();
            return Task.FromResult(true);
        }

        public event EventHandler UpdateSizeLoaded
        {
            // Handlers are held through the weak event manager; removing one uses the handler's
            // target together with the event name.
            add => WeakEventManager.WeakSubscribe(value);
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(UpdateSizeLoaded));
        }

        public event EventHandler SelectedConfigurationReloaded
        {
            add => WeakEventManager.WeakSubscribe(value);
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(SelectedConfigurationReloaded));
        }

        public string CdnSource { get; set; }
        public string ServerSource { get; set; }
        public IList<string> CdnSourcePickerSource { get; set; }
        public IList<string> ServerSourcePickerSource { get; set; }

        /// <summary>
        /// Saves and rebuilds the base URL only when the picker value differs from the stored
        /// setting.
        /// </summary>
        public async Task ChangeCdnSource()
        {
            if (CdnSource != UserCurrentSettings.CdnSource)
            {
                UserCurrentSettings.CdnSource = CdnSource;

                await UserCurrentSettings.SaveAsync(true);
                UrlGenerator.UpdateBaseServerFromSettings();
            }
        }

        public async Task ChangeServerSource()
        {
            if (ServerSource != UserCurrentSettings.ServerSource)
            {
                UserCurrentSettings.ServerSource = ServerSource;

                await UserCurrentSettings.SaveAsync(true);
                UrlGenerator.UpdateBaseServerFromSettings();
            }
        }

        protected bool CanExecute()
        {
            lock (_updateSizeLock)
            {
                return _updateSize != null;
            }
        }

        public void RestoreLanguageSettings()
        {
            // Normalises before writing back, for example " de " becomes "DE" for the country. It
            // then reloads translations and raises `SelectedConfigurationReloaded` so listeners
            // can re-read the values.
            UserCurrentSettings.Country = DetectedCountryCode.ToUpper().Trim();
            UserCurrentSettings.Language = DetectedLanguageCode.ToLower().Trim();

            LanguageTranslationsService.ReloadCache();

            WeakEventManager.InvokeHandlers(nameof(SelectedConfigurationReloaded), this);
        }

        public string GetCurrentCountryCode()
        {
            // Falls back to the detected country while no valid selection is stored.
            return !IsCountryLanguageSelected ? DetectedCountryCode : CurrentCountryCode;
        }

        public string GetCurrentLanguageCode()
        {
            if (!IsCountryLanguageSelected)
                return DetectedLanguageCode;
            return UserCurrentSettings?.Language;
        }

        protected async Task LoadUpdateSizeAsync(CancellationToken ct)
        {
            try
            {
                var result = await _updateService.GetUpdateSizeAsync(true, ct);
                // Checked after the await so that a load superseded by a newer one discards its
                // result.
                if (ct.IsCancellationRequested)
                    return;

                UpdateSize = result;
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
            }
            catch
            {
                // Any other failure shows an alert on the main thread, choosing the message by
                // connectivity. `UpdateSize` keeps its previous value, which after a country
                // change is null, so starting stays disabled.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (!_networkManager.IsConnected)
                    {
                        await PopupManager.DisplayAlert("Error_Title".Localize(), "Error_NoConnection".Localize(),
                            "Error_Ok".Localize());
                    }
                    else
                    {
                        await PopupManager.DisplayAlert("Error_Title".Localize(),
                            "Error_SizeCalculationFailed".Localize(), "Error_Ok".Localize());
                    }
                });
            }
            finally
            {
                // `UpdateSizeLoaded` fires after both success and failure, but not after a
                // cancelled load.
                if (!ct.IsCancellationRequested)
                {
                    WeakEventManager.InvokeHandlers(nameof(UpdateSizeLoaded), this);
                }
            }
        }

        private async Task UpdateWhatsNewVersion()
        {
            // Marks the what's-new content as seen and hidden before the download starts, then
            // refreshes the service's values.
            await _whatsNewService.MarkAsSeen();
            await _whatsNewService.MarkAsHidden();
            _whatsNewService.UpdateValues();
        }

        private async Task FillCountryLangList()
        {
            // The mapping is fetched synchronously, and the two lists are awaited one after the
            // other.
            CountryLanguageMapping = CountryLanguageService.GetMappings(UnitOfWorkFactory);
            AllCountries = await CountryLanguageService.GetAllCountries();
            AllLanguages = await CountryLanguageService.GetAllLanguages();
        }

        private void SetDetectedCountryAndLanguage()
        {
            DetectedLanguageCode = UserCurrentSettings.Language;
            DetectedCountryCode = UserCurrentSettings.Country;

            _cancellationTokenSource = new CancellationTokenSource();
            // Starts the first size load in the background without waiting for it.
            TaskManager.Run(async () => { await LoadUpdateSizeAsync(_cancellationTokenSource.Token); });
        }

        public void SetupTranslationService(string langCode)
        {
            UserCurrentSettings.Language = langCode;
            LanguageTranslationsService.ReloadCache();
        }

        public void OnCountryLanguageChanged(string countryCode, string langCode)
        {
            // Cancels the running load before changing settings. It then clears `UpdateSize`,
            // which disables the start command, and starts a new load for the new selection.
            _cancellationTokenSource?.Cancel();
            UserCurrentSettings.Country = countryCode;
            UserCurrentSettings.Language = langCode;

            // The business stream is copied into settings only when one has been chosen.
            if (CurrentBusinessStream.HasValue)
            {
                UserCurrentSettings.BusinessStream = CurrentBusinessStream.Value;
            }

            UpdateSize = null;

            _cancellationTokenSource = new CancellationTokenSource();
            TaskManager.Run(async () => { await LoadUpdateSizeAsync(_cancellationTokenSource.Token); });
        }

        public BusinessStream? CurrentBusinessStream { get; set; }

        public void OnCountryChanged(string countryCode)
        {
            UserCurrentSettings.Country = countryCode;
        }

        private async Task StartUpdate()
        {
            // With no valid selection, the detected values are normalised and written so the
            // download uses them.
            if (!IsCountryLanguageSelected)
            {
                UserCurrentSettings.Country = DetectedCountryCode.ToUpper().Trim();
                UserCurrentSettings.Language = DetectedLanguageCode.ToLower().Trim();
            }

            await UserCurrentSettings.SaveAsync(true);
            UrlGenerator.UpdateBaseServerFromSettings();

            // Connectivity is checked only after settings are saved and the base URL is refreshed,
            // so those changes persist even when the alert stops the update.
            if (!_networkManager.IsConnected)
            {
                await PopupManager.DisplayAlert("Error_Title".Localize(), "Error_NoConnection".Localize(), "Error_Ok".Localize());
                return;
            }

            await UpdateWhatsNewVersion();
            // Passes the last loaded `_updateSize` to the download view.
            await Navigator.ShowView(NavigationTypeKey.ContentDownloadView, new ContentDownloadPageNavigationParameter(true, _updateSize, false), true,
                true, false, false);
        }


        protected Task StartUpdateAction()
        {
            // Picks the start routine from the stored server type, and any value other than Stage
            // or Test falls back to Production. These calls neither check the backend version nor
            // record the server.
            return UserCurrentSettings.CurrentServer switch
            {
                ServerTypeEnum.Stage => StartUpdateFromStage(),
                ServerTypeEnum.Test => StartUpdateFromTest(),
                _ => StartUpdateFromProduction()
            };
        }

        private async Task StartUpdateFromProduction(bool updateUsedServer = false)
        {
            if (updateUsedServer)
            {
                await SetUsedServer(ServerTypeEnum.Production);
            }

            await StartUpdate();
        }

        private async Task StartUpdateFromStage(bool updateUsedServer = false)
        {
            if (updateUsedServer)
            {
                await SetUsedServer(ServerTypeEnum.Stage);
            }

            await StartUpdate();
        }


        private async Task StartUpdateFromTest(bool updateUsedServer = false)
        {
            if (updateUsedServer)
            {
                await SetUsedServer(ServerTypeEnum.Test);
            }

            await StartUpdate();
        }

        /// <summary>
        /// Compares the major numbers of the app and backend versions. For example, app "5.2.1"
        /// gives 5 and backend "4.9" gives 4, so an alert is shown. A version that fails to parse
        /// counts as 0.
        /// </summary>
        private async Task SetUsedServer(ServerTypeEnum server)
        {

            // Any exception in the version check is swallowed, so the server choice below is still
            // recorded.
            try
            {
                using (var client = _httpClientFactory.GetHttpClient())
                {
                    var response = await client.GetAsync(UrlGenerator.GetBackendVersionUrl(server));
                    var result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    var appVersion = _networkManager.GetVersion().Substring(0, _networkManager.GetVersion().IndexOf('.'));
                    var backendVersion = result?.Substring(0, result.IndexOf('.'));
                    int.TryParse(appVersion, out var appVersionInt);
                    int.TryParse(backendVersion, out var backendVersionInt);
                    if (appVersionInt > backendVersionInt)
                    {
                        await PopupManager.DisplayAlert($"Backend {server} server version({backendVersion}) is lower than app version({appVersion})", string.Empty, "OK");
                    }
                }
            }
            catch (Exception)
            {

            }

            // Stores the server name under `ServerUsedForInitDownload`, replacing any earlier
            // value.
            using (IUnitOfWork uow = UnitOfWorkFactory.Create())
            {
                await new ClientSettingsRepository(uow).InsertOrReplace(new ClientSetting()
                {
                    Id = ClientSettingType.ServerUsedForInitDownload, Value = server.ToString()
                });
            }


        }

        public string GetDefaultLanguageForCountry(string countryCode)
        {
            // Throws `KeyNotFoundException` if `countryCode` is not a mapping key; the service
            // chooses the default from that country's language list.
            var langs = CountryLanguageMapping[countryCode].ToList();
            return CountryLanguageService.GetDefaultLanguageForCountry(countryCode, langs);
        }

        /// <summary>
        /// Being async void, exceptions from `SetTesterTrackingMode` are not observed by the
        /// command. The alert reports the mode after the toggle, on the main thread.
        /// </summary>
        private async void TestTrackingModeAction()
        {
            await UserCurrentSettings.SetTesterTrackingMode();
            Device.BeginInvokeOnMainThread(() =>
            {
                PopupManager.DisplaySimpleAlert("Test tracking mode: " +
                                                (UserCurrentSettings.IsTestTrackingModeEnabled
                                                    ? "enabled"
                                                    : "disabled"));
            });
        }

        public async void SendSimpleLogAction()
        {
            // Opens the current log file with the send action, so it can be shared from an
            // external app.
            await _externalAppOpener.OpenFile(_simpleLogger.CurrentFileLogPath, actionType: ActionType.Send);
        }

        private void InitCdnSource()
        {
            //Load cdnSource value
            CdnSource = UserCurrentSettings.CdnSource;
            // The picker shows only the keys of the CDN source items.
            CdnSourcePickerSource = ServerUrls.GetCdnSourceItems(UnitOfWorkFactory).Select(item => item.Key).ToList();
        }

        private void InitServerSource()
        {
            //Load serverSource value
            ServerSource = UserCurrentSettings.ServerSource;
            // The picker shows only the keys of the server source items.
            ServerSourcePickerSource = ServerUrls.GetServerSourceItems(UnitOfWorkFactory).Select(item => item.Key).ToList();
        }
    }
}
