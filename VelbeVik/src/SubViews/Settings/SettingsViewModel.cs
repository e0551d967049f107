/*
 * Backs the settings screen: app and content update, country, language and image quality choice,
 * business stream, theme, CDN and server pickers, login and logout, and debug actions. The
 * constructor stores its dependencies and builds commands. Most of these commands are enabled only
 * once a download size is loaded and no update is running. It also listens for content-updated
 * messages and loads the country and language lists before returning. Country and language picks
 * stay pending in delegates until applied. Size estimates briefly write the pending picks into
 * user settings, query the update service, then restore from an in-memory backup. Applying a
 * choice rewrites settings, recomputes the base server URL and opens the content download page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.BusinessStream;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Label;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Update;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.SubViews.Settings.Interfaces;
using VelbeVik.Utilities.DebugDatabase;
using VelbeVik.Utilities.Messaging.Templates;
using VelbeVik.VmServices.Portfolio;
using Newtonsoft.Json;
using DelegateCommand = VelbeVik.Services.Utilities.DelegateCommand;
using Device = Xamarin.Forms.Device;
using IBrowserService = VelbeVik.Services.Browser.IBrowserService;
using OSAppTheme = Xamarin.Forms.OSAppTheme;

namespace VelbeVik.SubViews.Settings
{
    /// <summary>
    /// State shared across methods: the pending selection delegates, the cancellation source used
    /// by page appearing and disappearing, by country changes and by server switching, and the busy
    /// flag that lets only one size query touch user settings at a time.
    /// </summary>
    public class SettingsViewModel : ViewModelBase, ILoginViewModel, ICdnAndServerSelectorViewModel, IUpdateSectionViewModel
    {
        private readonly IBrowserService _browserService;
        private readonly ICountryLanguageService _countryLanguageService;
        /// <summary>
        /// Built here rather than injected; used only by the two database upload commands.
        /// </summary>
        private readonly DatabaseUploader _databaseUploader;
        private readonly ILanguageTranslationsService _languageTranslationsService;
        private readonly ILoginFacade _loginFacade;
        private readonly ILoginService _loginService;
        private readonly IMessenger _messenger;
        private readonly INavigator _navigator;
        private readonly INetworkManager _networkManager;
        private readonly INotificationServiceProxy _notificationService;
        private readonly IPortfolioService _portfolioService;
        private readonly IPresentationService _presentationService;
        private readonly ISimpleLogger _simpleLogger;
        private readonly IUpdateService _updateService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IUserCurrentSettings _userCurrentSettings;

        public SettingsViewModel(
            IUserCurrentSettings userCurrentSettings,
            IUpdateService updateService,
            INavigator navigator,
            INetworkManager networkManager,
            IUrlGenerator urlGenerator,
            IUserProfileService userProfileService,
            IPortfolioService portfolioService,
            IMessenger messenger,
            ICountryLanguageService countryLanguageService,
            ILanguageTranslationsService languageTranslationsService,
            ILoginFacade loginFacade,
            IExternalAppOpener externalAppOpener,
            INotificationServiceProxy notificationServiceProxy,
            IBrowserService browserService,
            ILoginService loginService,
            IBusinessStreamService businessStreamService,
            IPresentationService presentationService,
            ISimpleLogger simpleLogger,
            IAuthenticationManager authenticationManager,
            IAhEventService ahEventService,
            IHttpClientFactory httpClientFactory,
            BranchService branchService,
            IDocumentService documentService)
        {
            _userCurrentSettings = userCurrentSettings;
            _updateService = updateService;
            _navigator = navigator;
            _networkManager = networkManager;
            _urlGenerator = urlGenerator;
            _portfolioService = portfolioService;
            _presentationService = presentationService;
            _simpleLogger = simpleLogger;
            _databaseUploader = new DatabaseUploader();
            _messenger = messenger;
            _countryLanguageService = countryLanguageService;
            _languageTranslationsService = languageTranslationsService;
            _loginFacade = loginFacade;
            _notificationService = notificationServiceProxy;
            _browserService = browserService;
            _loginService = loginService;
            _businessStreamService = businessStreamService;
            _authenticationManager = authenticationManager;
            _ahEventService = ahEventService;
            _externalAppOpener = externalAppOpener;
            _branchService = branchService;
            _httpClientFactory = httpClientFactory;
            _documentService = documentService;
            _userProfileService = userProfileService;

            // Runs before _saveAutomaticUpdateSettingsCommand is assigned, so the property setters
            // it triggers find the command null and write nothing back to the profile during
            // start-up.
            InitializeAutomaticUpdatedSettings(userProfileService);
            // Folds the two check boxes into one stored value: automatic off gives Off whatever
            // the documents box says; on with documents gives AppAndContent; on without documents
            // gives ApplicationOnly.
            _saveAutomaticUpdateSettingsCommand = new DelegateCommand(async () =>
            {
                if (AutomaticUpdateIsSelected)
                {
                    await userProfileService.SetAutomaticUpdateType(AutomaticDocumentsUpdateIsSelected
                        ? AutomaticUpdateType.AppAndContent
                        : AutomaticUpdateType.ApplicationOnly);
                }
                else
                {
                    await userProfileService.SetAutomaticUpdateType(AutomaticUpdateType.Off);
                }
            });

            // Pending country and language start equal to the stored settings, so the localization
            // command sees no change until the user picks something.
            ChangedCountryCode = () => CurrentCountryCode;
            ChangedLanguageCode = () => CurrentLanguageCode;

            GoToLoginCommand = new DelegateCommand(GoToLoginAction);
            // Four commands depend on CanUpdate or CanLoginLogout; both values change with
            // UpdateSize and the update service, so the UpdateSize setter and the content-updated
            // handler re-query CanExecute.
            UpdateNowCommand = new DelegateCommand(
                OnUpdateNowCommandAsync,
                () => CanUpdate);
            LogoutCommand = new DelegateCommand(OnLogoutCommandAsync, () => CanLoginLogout);
            RemoveProfileSettingsCommand = new DelegateCommand(OnRemoveProfileSettingsCommanAsync);
            ChooseLocalizationCommand = new DelegateCommand(
                OnChooseLocalizationCommandAsync,
                () => CanUpdate);
            ChooseImageQualityCommand = new DelegateCommand(
                OnChooseImageQualityCommandAsync,
                () => CanUpdate);
            // Queries again only when no size is known; otherwise it just raises UpdateSizeLoaded
            // again.
            RefreshDownloadSizeCommand = new DelegateCommand(async () => await ReloadUpdateSize());
            UpdateAhEventCommand = new DelegateCommand(async () => await UpdateAhEventAsync());
            TestTrackingModeCommand = new DelegateCommand(TestTrackingModeAction);

            // First fill of the date, version and size texts from client settings; the
            // content-updated handler repeats it.
            UpdateApplicationInformation();

            // The handler runs on the main thread because it refreshes bound texts and command
            // states. It also raises UpdateStateChanged so the view can redraw the update section.
            _messenger.Subscribe(this, MessageKeys.ContentIsUpdated, msg =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateApplicationInformation();
                    UpdateStateChanged?.Invoke(this, EventArgs.Empty);
                    UpdateNowCommand.ChangeCanExecute();
                    LogoutCommand.ChangeCanExecute();
                    ChooseLocalizationCommand.ChangeCanExecute();
                    ChooseImageQualityCommand.ChangeCanExecute();
                });
            });
            OpenDocumentsManagerCommand = new DelegateCommand(async () =>
                await _navigator.ShowView(NavigationTypeKey.DocumentManagerView, null, true, true, false, false));

            // Sets the backing field directly, so no CurrentBusinessStreamChanged event fires
            // during construction.
            InitBusinessStream();
            // Blocks the constructor until mappings, countries and languages are loaded;
            // AvailableCountries and AvailableLanguages depend on them. An exception thrown inside
            // reaches the caller wrapped in an AggregateException.
            Task.Run(FillCountryLangList).Wait();
            // Writes the backing field so the AppTheme setter's side effects (saving and changing
            // application mode) do not run at start-up.
            InitSelectedAppTheme();
            InitCdnSource();
            InitServerSource();
        }

        /// <summary>
        /// Asks the settings to set the tester tracking mode, then shows the resulting state read
        /// back from IsTestTrackingModeEnabled, on the main thread.
        /// </summary>
        private async void TestTrackingModeAction()
        {
            await _userCurrentSettings.SetTesterTrackingMode();
            Device.BeginInvokeOnMainThread(() =>
            {
                PopupManager
                    .DisplaySimpleAlert("Test tracking mode: " + (_userCurrentSettings.IsTestTrackingModeEnabled ? "enabled" : "disabled"));
            });
        }

        /// <summary>
        /// Live stored values; commands compare them with the Changed* delegates to detect a
        /// pending edit.
        /// </summary>
        private string CurrentCountryCode => _userCurrentSettings.Country;

        private string CurrentLanguageCode => _userCurrentSettings.Language;

        public ImageQuality CurrentImageQuality => _userCurrentSettings.ImageQuality;

        /// <summary>
        /// Holds the pending country as a delegate. OnCountryChanged and OnCountryLanguageChanged
        /// replace it with a closure over the picked code, and switching to Electrification resets
        /// it to read the stored value.
        /// </summary>
        public Func<string> ChangedCountryCode { get; set; }

        public Func<string> ChangedLanguageCode { get; set; }

        public Func<ImageQuality> ChangedImageQuality { get; set; }

        public DelegateCommand OpenDocumentsManagerCommand { get; }

        /// <summary>
        /// Both are false while an update runs or while no size is loaded. For example,
        /// OnCountryLanguageChanged sets UpdateSize to null, which disables update, localization,
        /// image quality and logout until the new size arrives.
        /// </summary>
        public bool CanLoginLogout => !_updateService.IsDuringUpdate && !string.IsNullOrEmpty(UpdateSize);
        public bool CanUpdate => !_updateService.IsDuringUpdate && !string.IsNullOrEmpty(UpdateSize);

        public string UserName => _authenticationManager.LoggedInUserName;
        public string AppVersion => _networkManager.GetVersion();

        public string ContentVersionText { get; private set; }
        public string ContentLastUpdatedText { get; private set; }
        public string LastUpdateText { get; private set; }
        public string LastUpdateSizeText { get; private set; }
        public string BranchName => _branchService.GetBranchName();
        public string CommitId => _branchService.GetCommitId();
        public string BuildNumber => _branchService.GetBuildNumber();

        public event EventHandler UserLoginStatusChanged;
        public event EventHandler UpdateStateChanged;

        public DelegateCommand LogoutCommand { get; }
        public DelegateCommand RemoveProfileSettingsCommand { get; }
        public DelegateCommand UpdateNowCommand { get; }
        public DelegateCommand ChooseLocalizationCommand { get; }
        public DelegateCommand ChooseImageQualityCommand { get; }
        public DelegateCommand RefreshDownloadSizeCommand { get; }
        public DelegateCommand UpdateAhEventCommand { get; }

        public DelegateCommand TestTrackingModeCommand { get; set; }

        /// <summary>
        /// Maps the stored type onto the two check boxes; Off leaves both at their default false.
        /// </summary>
        private void InitializeAutomaticUpdatedSettings(IUserProfileService userProfileService)
        {
            switch (userProfileService.GetAutomaticUpdateType())
            {
                case AutomaticUpdateType.Off:
                    break;
                case AutomaticUpdateType.ApplicationOnly:
                    AutomaticUpdateIsSelected = true;
                    break;
                case AutomaticUpdateType.AppAndContent:
                    AutomaticUpdateIsSelected = true;
                    AutomaticDocumentsUpdateIsSelected = true;
                    break;
            }
        }

        private bool _automaticUpdateIsSelected;

        /// <summary>
        /// Same-value writes are ignored. Any real change persists the combined state by executing
        /// the save command, which runs asynchronously and is not awaited here.
        /// </summary>
        public bool AutomaticUpdateIsSelected
        {
            get => _automaticUpdateIsSelected;
            set
            {
                if (value == _automaticUpdateIsSelected)
                {
                    return;
                }

                _automaticUpdateIsSelected = value;
                _saveAutomaticUpdateSettingsCommand?.Execute(null);
            }
        }

        private bool _automaticDocumentsUpdateIsSelected;

        /// <summary>
        /// Only meaningful while AutomaticUpdateIsSelected is true; the save command stores Off
        /// whenever that flag is false.
        /// </summary>
        public bool AutomaticDocumentsUpdateIsSelected
        {
            get => _automaticDocumentsUpdateIsSelected;
            set
            {
                if (value == _automaticDocumentsUpdateIsSelected)
                {
                    return;
                }

                _automaticDocumentsUpdateIsSelected = value;
                _saveAutomaticUpdateSettingsCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Set while LogoutAction or LogoutActionLite runs, so a second call during one of them
        /// returns at once.
        /// </summary>
        private bool IsLoggingOut { get; set; }

        /// <summary>
        /// Picker selections only; ChangeCdnSource and ChangeServerSource apply them when they
        /// differ from the stored values.
        /// </summary>
        public string CdnSource { get; set; }
        public IList<string> CdnSourcePickerSource { get; set; }

        public string ServerSource { get; set; }
        public IList<string> ServerSourcePickerSource { get; set; }

        /// <summary>
        /// Filled once by FillCountryLangList. The mapping is keyed by country code and lists the
        /// language codes allowed for that country.
        /// </summary>
        private IEnumerable<CountryItem> _allCountries;
        private IEnumerable<LanguageItem> _allLanguages;
        private IDictionary<string, IEnumerable<string>> _countryLanguageMapping;

        /// <summary>
        /// Empty until the lists are loaded. On the default stream it offers every country that has
        /// a mapping entry. On any other stream it offers only the entry whose Id equals the global
        /// country code.
        /// </summary>
        public IEnumerable<CountryItem> AvailableCountries
        {
            get
            {
                if (_allCountries == null)
                {
                    return new List<CountryItem>();
                }

                return IsDefaultBusinessStream
                    ? _allCountries?.Where(c => _countryLanguageMapping.ContainsKey(c.CountryCode))
                    : _allCountries?.Where(x => x.Id == _countryLanguageService.GlobalCountryCode);
            }
        }

        /// <summary>
        /// Keeps the languages allowed for the resolved current country; GetCurrentCountryCode
        /// falls back to a default or global code, and the mapping lookup expects that code to be a
        /// key. Empty when the languages are not loaded.
        /// </summary>
        public IEnumerable<LanguageItem> AvailableLanguages => _allLanguages
            ?.Where(al => _countryLanguageMapping[GetCurrentCountryCode()].Contains(al.LangCode))
            ?? new List<LanguageItem>();

        private string _updateSize;

        /// <summary>
        /// Formatted size text; null or empty means no size is known. A change re-evaluates the
        /// four size-dependent commands on the main thread, because LoadUpdateSizeAsync can set
        /// this from a background task.
        /// </summary>
        public string UpdateSize
        {
            get => _updateSize;
            private set
            {
                if (value == _updateSize)
                {
                    return;
                }

                _updateSize = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateNowCommand.ChangeCanExecute();
                    ChooseLocalizationCommand.ChangeCanExecute();
                    ChooseImageQualityCommand.ChangeCanExecute();
                    LogoutCommand.ChangeCanExecute();
                });
            }
        }

        public bool UserLoggedIn => _authenticationManager.IsUserLoggedIn;
        public bool CanShowBusinessStreamPicker => _authenticationManager.IsInternalUserLoggedIn;

        public DelegateCommand GoToLoginCommand { get; }

        /// <summary>
        /// Converts between the enum and a picker index with the GetIndex and GetEnum helpers;
        /// setting the index goes through the private CurrentBusinessStream setter.
        /// </summary>
        public int CurrentBusinessStreamIndex { get => CurrentBusinessStream.GetIndex<BusinessStream>(); set => CurrentBusinessStream = value.GetEnum<BusinessStream>(); }
        /// <summary>
        /// Picker items, one localized text for each of the two streams built in
        /// CreateBusinessStreamTranslations.
        /// </summary>
        public IEnumerable<string> AvailableBusinessStreamsTexts => _businessStreamsTexts.Values;
        public BusinessStream CurrentBusinessStream
        {
            get => _currentBusinessStream;
            // On a real change to Electrification the pending country and language revert to the
            // stored ones. Switching to IndustryAutomation keeps them, but GetCurrentCountryCode
            // then resolves to the global code because only that country is available. Subscribers
            // get the new stream through the weak event.
            private set
            {
                var oldValue = _currentBusinessStream;
                _currentBusinessStream = value;
                if (oldValue != _currentBusinessStream)
                {
                    if (_currentBusinessStream == BusinessStream.Electrification)
                    {
                        ChangedCountryCode = () => CurrentCountryCode;
                        ChangedLanguageCode = () => CurrentLanguageCode;
                    }

                    WeakEventManager.InvokeHandlers(
                        "CurrentBusinessStreamChanged",
                        this,
                        _currentBusinessStream);
                }
            }
        }

        public OSAppTheme AppTheme
        {
            get => _appTheme;
            // Each real change saves the theme in user settings and asks the navigator to switch
            // to the Expert presentation mode.
            set
            {
                if (value == _appTheme)
                {
                    return;
                }

                _appTheme = value;
                _userCurrentSettings.SelectedAppTheme = value;
                _navigator.ChangeApplicationMode(PresentationMode.Expert);
            }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // Each time the page appears a size load starts in the background. OnViewDisappearing
            // cancels it through the shared cancellation source.
            TaskManager.Run(ReloadUpdateSize);
        }

        /// <summary>
        /// A new cancellation source is created only when a query is needed. When a size is already
        /// known, listeners are only notified so they can refresh.
        /// </summary>
        private async Task ReloadUpdateSize()
        {
            if (string.IsNullOrEmpty(UpdateSize))
            {
                _cancellationTokenSource = new CancellationTokenSource();
                await LoadUpdateSizeAsync(_cancellationTokenSource.Token);
            }
            else
            {
                WeakEventManager.InvokeHandlers(nameof(UpdateSizeLoaded), this);
            }
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            // Cancelling ends LoadUpdateSizeAsync's wait loop or query. Its finally block still
            // restores settings if that load had taken ownership.
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// _lockObject guards the size fields written by OnCountryLanguageChanged and
        /// LoadUpdateSizeAsync; _loadUpdateSizeLock guards the busy flag.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly object _loadUpdateSizeLock = new object();
        private CancellationTokenSource _cancellationTokenSource;
        private BusinessStream _currentBusinessStream;
        /// <summary>
        /// Raw size from the update service; null means unknown and is formatted as 0.
        /// </summary>
        private int? _totalDownloadSize;
        private bool _loadUpdateSizeIsBusy = false;
        private readonly DelegateCommand _saveAutomaticUpdateSettingsCommand;
        /// <summary>
        /// Built by a field initializer, so the texts use the localization active when the view
        /// model is created.
        /// </summary>
        private readonly Dictionary<BusinessStream, string> _businessStreamsTexts = CreateBusinessStreamTranslations();

        private readonly BranchService _branchService;

        /// <summary>
        /// Does nothing while user data syncs and shows an alert when offline. With Finland on
        /// Android it opens the login modal. Otherwise it opens the login URL in the in-app browser
        /// when possible, and falls back to the same modal.
        /// </summary>
        private async void GoToLoginAction()
        {
            if (_loginService.IsSyncingUserData)
            {
                return;
            }

            if (!_networkManager.IsConnected)
            {
                await PopupManager.DisplayAlert(
                    LanguageExtensions.Localize("Error_Title"),
                    LanguageExtensions.Localize("MessageBox_NotOnlineContent"),
                    "OK");
                return;
            }

            if (LocalizationUtil.CompareToString(Countries.Finland, _userCurrentSettings.Country) && Device.RuntimePlatform == Device.Android)
            {
                await _navigator.ShowModal(NavigationTypeKey.LoginModal, 0);
            }
            else if (_browserService.PossibleToOpenBrowserInApp)
            {
                _browserService.OpenUri(_urlGenerator.GetLoginUrl());
            }
            else
            {
                await _navigator.ShowModal(NavigationTypeKey.LoginModal, 0);
            }
        }

        /// <summary>
        /// Reads four client settings in one unit of work. Missing dates come back as
        /// DateTime.MinValue and display as the localized "never" text; a missing size shows "-"
        /// and a missing version an empty string.
        /// </summary>
        private void UpdateApplicationInformation()
        {
            using (var uow = UnitOfWorkFactory.Create())
            {
                var settings = new ClientSettingsRepository(uow);
                var lastUpdateDate = settings.Get(ClientSettingType.ContentLastUpdate, DateTime.MinValue);
                LastUpdateText = FormatDateOrLocalizedFallback(lastUpdateDate, "Settings_LastUpdate_Never");

                var lastContentUpdated = settings.Get(ClientSettingType.ContentCreationDate, DateTime.MinValue);
                ContentLastUpdatedText = FormatDateOrLocalizedFallback(lastContentUpdated, "Settings_LastUpdate_Never");

                ContentVersionText = settings.GetString(
                    ClientSettingType.ContentMajorMinor,
                    string.Empty);
                LastUpdateSizeText = settings.GetString(ClientSettingType.ContentSize, "-");
            }
        }

        /// <summary>
        /// Label and user name are joined with two spaces; returns empty when nobody is logged in.
        /// </summary>
        public string GetLoginConfirmationText()
        {
            return UserLoggedIn
                ? $"{LanguageExtensions.Localize("Settings_Login_Text")}  {UserName}"
                : string.Empty;
        }

        /// <summary>
        /// Handlers are held weakly by name; removal goes by the handler's target object.
        /// </summary>
        public event EventHandler PortfolioSyncStarted
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(PortfolioSyncStarted));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(PortfolioSyncStarted));
        }

        public event EventHandler PortfolioSyncEnded
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(PortfolioSyncEnded));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(PortfolioSyncEnded));
        }

        /// <summary>
        /// Applies pending country, language, image quality and stream. It returns early when
        /// offline, when the navigator is busy, or when country, language and stream are all
        /// unchanged.
        /// </summary>
        public async void OnChooseLocalizationCommandAsync()
        {
            if (!_networkManager.IsConnected)
            {
                await PopupManager.DisplayAlert(
                    LanguageExtensions.Localize("MessageBox_NotOnlineTitle"),
                    LanguageExtensions.Localize("MessageBox_NotOnlineContent"),
                    LanguageExtensions.Localize("MessageBox_NotOnlineOkButton"));
                return;
            }
            if (_navigator.IsBusy || (ChangedCountryCode.Invoke() == CurrentCountryCode
                                      && ChangedLanguageCode.Invoke() == CurrentLanguageCode
                                      && !IsBusinessStreamChanged))
            {
                return;
            }

            // Only on the production server with a logged-in user: if either the new or the old
            // country is Finland and the country actually changes, the user is logged out quietly
            // first. A language-only change within Finland keeps the login.
            if (!_userCurrentSettings.IsOnNonProdServer && UserLoggedIn && (LocalizationUtil.CompareToString(Countries.Finland, ChangedCountryCode.Invoke()) || LocalizationUtil.CompareToString(Countries.Finland, CurrentCountryCode)))
            {
                if (CurrentCountryCode != ChangedCountryCode.Invoke())
                {
                    await LogoutActionLite();
                }
            }

            if (LocalizationUtil.CompareToString(Countries.Finland, CurrentCountryCode))
            {
                await SetCdnAndServerSourceToAuto();
                _userCurrentSettings.IsDuringServerSwitch = true;
            }

            // Backup is taken before the settings below are overwritten. Labels for the new
            // language are then stored in the database before the translation cache reloads, so
            // the cache reads them.
            await _userCurrentSettings.CreateInMemoryBackup();
            _userCurrentSettings.Country = ChangedCountryCode.Invoke();
            _userCurrentSettings.Language = ChangedLanguageCode.Invoke();
            _userCurrentSettings.ImageQuality = ChangedImageQuality.Invoke();
            _userCurrentSettings.BusinessStream = CurrentBusinessStream;
            _urlGenerator.UpdateBaseServerFromSettings();
            await LabelTranslationsLoader.EnsureLabelsForLanguageAreLoadedIntoDb(
                UnitOfWorkFactory,
                _userCurrentSettings.Language);
            await _languageTranslationsService.ReloadCache();
            await _presentationService.Stop();
            await ShowContentDownloadPage();
            _notificationService.MarkAsDirty();
        }

        /// <summary>
        /// Both pickers go to "Auto". Each Change* call saves and recomputes URLs only if the
        /// stored value differed.
        /// </summary>
        private async Task SetCdnAndServerSourceToAuto()
        {
            ServerSource = "Auto";
            CdnSource = "Auto";
            await ChangeCdnSource();
            await ChangeServerSource();
        }

        private async Task ShowContentDownloadPage()
        {
            // Marked as an update started from settings; the other two arguments are fixed at
            // false and default.
            var parameter = new ContentDownloadPageNavigationParameter(
                false,
                default,
                isUpdateFromSettings: true);
            await _navigator.ShowView(NavigationTypeKey.ContentDownloadView, parameter, true, true);
        }

        /// <summary>
        /// Ignored while a browser is open, the navigator is busy or the quality is unchanged, and
        /// shows an alert when offline. Otherwise it backs up settings, stores the new quality,
        /// forces images into a single zip, recomputes URLs and opens the download page.
        /// </summary>
        public async void OnChooseImageQualityCommandAsync()
        {
            if (_browserService.BrowserOpened)
            {
                return;
            }

            if (!_networkManager.IsConnected)
            {
                await PopupManager.DisplayAlert(
                    LanguageExtensions.Localize("MessageBox_NotOnlineTitle"),
                    LanguageExtensions.Localize("MessageBox_NotOnlineContent"),
                    LanguageExtensions.Localize("MessageBox_NotOnlineOkButton"));
                return;
            }

            if (_navigator.IsBusy || ChangedImageQuality.Invoke() == CurrentImageQuality)
            {
                return;
            }

            await _userCurrentSettings.CreateInMemoryBackup();
            _userCurrentSettings.ImageQuality = ChangedImageQuality.Invoke();
            _userCurrentSettings.ForceDownloadImagesInSingleZip = true;
            _urlGenerator.UpdateBaseServerFromSettings();

            await ShowContentDownloadPage();
        }

        /// <summary>
        /// async void wrapper so the command can await LogoutAction; the wrapper has no guards of
        /// its own.
        /// </summary>
        public async void OnLogoutCommandAsync()
        {
            await LogoutAction();
        }

        /// <summary>
        /// After confirmation it clears the product group, industry and relationship selections,
        /// resets the distributor flag and saves the profile. Any exception on this path shows the
        /// error alert instead of the success one.
        /// </summary>
        public async void OnRemoveProfileSettingsCommanAsync()
        {
            try
            {
                if (await PopupManager
                .DisplayAlert(
                    LanguageExtensions.Localize("Settings_Succes_RemoveProfileSettingQuestionTitle"),
                    LanguageExtensions.Localize("Settings_Succes_RemoveProfileSettingQuestionBody"),
                    "MessageBox_Yes",
                    "MessageBox_No"))
                {
                    var profile = _userProfileService.GetCurrentProfile();
                    profile.SelectedProductGroupKeys = new List<string>();
                    profile.SelectedIndustryKeys = new List<string>();
                    profile.SelectedRelationshipKeys = new List<string>();

                    await _userProfileService.SetDistributorConfigKeyValue(false);
                    await _userProfileService.SaveProfile(profile);
                    await PopupManager.DisplaySimpleAlert(
                        LanguageExtensions.Localize("Settings_Succes_RemoveProfileSettings"));
                }
            }
            catch (Exception)
            {
                await PopupManager.DisplaySimpleAlert(
                        LanguageExtensions.Localize("Settings_Error_RemoveProfileSettings"));
            }
        }

        /// <summary>
        /// Refused with an alert unless the default stream is active and UpdateSize is non-null; a
        /// size reset by a country change blocks logout until the size reloads.
        /// </summary>
        public async Task LogoutAction()
        {
            if (IsLoggingOut)
            {
                return;
            }
            if (!_businessStreamService.IsCurrentBusinessDefault || UpdateSize == null)
            {
                await PopupManager.DisplaySimpleAlert(LanguageExtensions.Localize("Settings_Error_SwitchToEPStreamBeforeLogout"));
                return;
            }

            IsLoggingOut = true;
            // On success the stream goes back to default. If portfolios are attached, the user
            // chooses to delete them with favourites or keep them detached. Internal documents are
            // removed from disk, and the success popup appears only when no in-app browser can be
            // opened. These last two steps happen only inside the attached-portfolios branch.
            var logoutResult = await _loginFacade.LogoutAsync();

            if (logoutResult.Success)
            {
                await _businessStreamService.SetDefaultBusinessStreamAsync();

                if (_portfolioService.AnyPortfoliosAttachedToUser())
                {
                    if (await PopupManager
                        .DisplayAlert(
                            LanguageExtensions.Localize("Settings_DeletePortfolios_Title"),
                            LanguageExtensions.Localize("Settings_DeletePortfolios_Message"),
                            LanguageExtensions.Localize("Settings_DeletePortfolios_Delete"),
                            LanguageExtensions.Localize("Settings_DeletePortfolios_Keep")))
                    {
                        await FavoriteDocumentsService.ClearFavoriteDocuments();
                        await _portfolioService.DeleteUserPortfoliosAsync();
                    }
                    else
                    {
                        await _portfolioService.DetachPortfoliosFromUserAsync();
                    }

                    _documentService.DeleteAllInternalDocumentsFromDisk();
                    if (!_browserService.PossibleToOpenBrowserInApp)
                    {
                        await
                            PopupManager.DisplayAlert(
                                new LogoutSuccessfulMessage());
                    }
                }
            }
            else
            {
                await PopupManager.DisplayAlert(
                    LanguageExtensions.Localize("Error_LogoutFailed"),
                    LanguageExtensions.Localize("Error_LogoutFailed"),
                    LanguageExtensions.Localize("Settings_Logout_Success_Ok"));
            }

            // Runs whether or not the logout succeeded: the browser opens the logout URL on
            // Android, or when the user logged in during this session. Logout and portfolio
            // messages go out and UserLoginStatusChanged fires.
            if (Device.RuntimePlatform == Device.Android || _loginService.WasUserLoggedInDuringTheCurrentSession)
            {
                _browserService.OpenUri(_urlGenerator.GetLogoutUrl());
            }

            _messenger.Send(MessageKeys.UserLoggedOut);
            _messenger.Send(MessageKeys.PortfolioChanged);
            UserLoginStatusChanged?.Invoke(this, EventArgs.Empty);
            _notificationService.MarkAsDirty();
            IsLoggingOut = false;
        }

        /// <summary>
        /// Quiet variant used before a localization change: no prompts except on failure.
        /// Portfolios are always kept detached, and no browser logout, messages or login-status
        /// event follow.
        /// </summary>
        public async Task LogoutActionLite()
        {
            if (IsLoggingOut)
            {
                return;
            }

            IsLoggingOut = true;
            var logoutResult = await _loginFacade.LogoutAsync();

            if (logoutResult.Success)
            {
                await _businessStreamService.SetDefaultBusinessStreamAsync();
                if (_portfolioService.AnyPortfoliosAttachedToUser())
                {
                    await _portfolioService.DetachPortfoliosFromUserAsync();
                    _documentService.DeleteAllInternalDocumentsFromDisk();
                }
            }
            else
            {
                await PopupManager.DisplayAlert(
                    LanguageExtensions.Localize("Error_LogoutFailed"),
                    LanguageExtensions.Localize("Error_LogoutFailed"),
                    LanguageExtensions.Localize("Settings_Logout_Success_Ok"));
            }

            _notificationService.MarkAsDirty();
            IsLoggingOut = false;
        }

        /// <summary>
        /// Offline and an update already running both show the same not-online alert.
        /// </summary>
        public async void OnUpdateNowCommandAsync()
        {
            if (!_networkManager.IsConnected || _updateService.IsDuringUpdate)
            {
                await PopupManager.DisplayAlert(
                    LanguageExtensions.Localize("MessageBox_NotOnlineTitle"),
                    LanguageExtensions.Localize("MessageBox_NotOnlineContent"),
                    LanguageExtensions.Localize("MessageBox_NotOnlineOkButton"));
                return;
            }

            await ShowContentDownloadPage();
        }

        /// <summary>
        /// Debug commands; all three delegate to SwitchServerAsync with a fixed target.
        /// </summary>
        public async void OnSwitchToStageServerCommandAsync()
        {
            await SwitchServerAsync(ServerTypeEnum.Stage);
        }

        public async void OnSwitchToTestServerCommandAsync()
        {
            await SwitchServerAsync(ServerTypeEnum.Test);
        }

        public async void OnSwitchToProdServerCommandAsync()
        {
            await SwitchServerAsync(ServerTypeEnum.Prod);
        }

        /// <summary>
        /// The alert shows even when the selection matched the stored CDN and nothing was saved.
        /// </summary>
        public async void OnChangeCdnCommandAsync()
        {
            await ChangeCdnSource();
            await PopupManager.DisplaySimpleAlert("CDN changed");
        }

        public async void OnUploadDatabaseCommandAsync()
        {
            var result = await _databaseUploader.UploadDatabase();
            await DatabaseUploadPopupAsync(result);
        }

        public async void OnUploadBackupDatabaseCommandAsync()
        {
            var result = await _databaseUploader.UpdateBackupDatabase();
            await DatabaseUploadPopupAsync(result);
        }

        /// <summary>
        /// Maps the uploader's boolean result to a fixed popup text.
        /// </summary>
        private async Task DatabaseUploadPopupAsync(bool result)
        {
            var successMsg = result
                ? "File uploaded"
                : "File not uploaded";
            await PopupManager.DisplayAlert("Database uploader", successMsg, "Ok");
        }

        /// <summary>
        /// Hands the current log file to an external app; no check that the file exists happens
        /// here.
        /// </summary>
        public async void OnTrySendSimpleLog()
        {
            await _externalAppOpener.OpenFile(_simpleLogger.CurrentFileLogPath, null);
        }

        /// <summary>
        /// Cancels any pending size load first, because the switch replaces server settings under
        /// it.
        /// </summary>
        private async Task SwitchServerAsync(ServerTypeEnum server)
        {
            _cancellationTokenSource?.Cancel();
            try
            {
                // Advisory version check only: major parts are compared and a lower backend shows
                // a warning, but the switch continues. Example: app "5.2.1" gives 5, backend "4.9"
                // gives 4, and 5 > 4 warns. Unparsable parts become 0. A version with no dot makes
                // Substring throw, and the empty catch skips the check.
                using (var httpClient = _httpClientFactory.GetHttpClient())
                {
                    var versionResponse =
                        await httpClient.GetAsync(_urlGenerator.GetBackendVersionUrl(server));
                    var responseContent = await versionResponse.Content.ReadAsStringAsync();
                    var version = JsonConvert.DeserializeObject<string>(responseContent);

                    var appVersion = AppVersion.Substring(0, AppVersion.IndexOf('.'));
                    var backendMajorVersion = version?.Substring(0, version.IndexOf('.'));
                    int.TryParse(appVersion, out var iAppVersion);
                    int.TryParse(backendMajorVersion, out var iBackendVersion);
                    if (iAppVersion > iBackendVersion)
                    {
                        await PopupManager.DisplayAlert(
                            $"Backend {server} server version({backendMajorVersion}) is lower than app version({appVersion})",
                            string.Empty,
                            "OK");
                    }
                }
            }
            catch (Exception)
            {
            }

            if (_userCurrentSettings.CurrentServer == server)
            {
                await PopupManager.DisplayAlert($"Already on {server} server", string.Empty, "OK");
                return;
            }

            if (_userCurrentSettings.BusinessStream == BusinessStream.IndustryAutomation)
            {
                await PopupManager.DisplayAlert(
                    LanguageExtensions.Localize("CannotChangeServerFromIA_popupTitle"),
                    LanguageExtensions.Localize("CannotChangeServerFromIA_popupBody"),
                    "OK");
                return;
            }

            // Operator precedence makes this "offline, or an update running while switching to
            // Prod". An update in progress therefore blocks only a switch to Prod.
            if (!_networkManager.IsConnected || _updateService.IsDuringUpdate && server == ServerTypeEnum.Prod)
            {
                await PopupManager.DisplayAlert(
                    LanguageExtensions.Localize("MessageBox_NotOnlineTitle"),
                    LanguageExtensions.Localize("MessageBox_NotOnlineContent"),
                    LanguageExtensions.Localize("MessageBox_NotOnlineOkButton"));
                return;
            }

            if (await PopupManager
                    .DisplayAlert(
                        $"Switch to {server} server",
                        $"Warning: Switching to {server} server removes your private portfolios from the device",
                        $"Switch to {server}",
                        "Cancel")
                == false)
            {
                return;
            }

            // A failed logout aborts before anything is deleted. After it succeeds, user
            // portfolios are deleted, the switch flag is set and the target is stored as the
            // DebugServer setting. URLs are rebuilt from it before content is downloaded again.
            var logoutResult = await _loginFacade.LogoutAsync();
            if (!logoutResult.Success)
            {
                await PopupManager.DisplaySimpleAlert("Error: unable to logout");
                return;
            }

            await _portfolioService.DeleteUserPortfoliosAsync();
            _userCurrentSettings.IsDuringServerSwitch = true;
            using (var uow = UnitOfWorkFactory.Create())
            {
                var repo = new ClientSettingsRepository(uow);
                await repo.InsertOrReplace(new ClientSetting
                {
                    Id = ClientSettingType.DebugServer,
                    Value = server.ToString()
                });
            }

            _urlGenerator.UpdateBaseServerFromSettings();

            await _presentationService.Stop();
            await ShowContentDownloadPage();
        }

        private async Task UpdateAhEventAsync()
        {
            try
            {
                // The event update runs on the thread pool; any failure is turned into a fixed
                // error popup.
                await Task.Run(() => _ahEventService.UpdateCurrentEventAsync());
            }
            catch (Exception)
            {
                await PopupManager.DisplayErrorAlert("Can not update Ad-hoc Event");
            }
        }

        /// <summary>
        /// DateTime.MinValue is the "never set" marker. Other values use the "g" pattern (short
        /// date and time) in the default UI culture.
        /// </summary>
        private static string FormatDateOrLocalizedFallback(DateTime value, string fallback)
            => value != DateTime.MinValue
                ? value.SafeToString("g", CultureInfo.DefaultThreadCurrentUICulture)
                : LanguageExtensions.Localize(fallback);

        /// <summary>
        /// Requires seed data and throws otherwise, which surfaces through the constructor's Wait.
        /// The mapping is read synchronously; countries and languages are awaited.
        /// </summary>
        private async Task FillCountryLangList()
        {
            if (!_updateService.IsSeedDataLoaded())
            {
                throw new Exception("wtf");
            }

            _countryLanguageMapping = _countryLanguageService.GetMappings(
                UnitOfWorkFactory);

            _allCountries = await _countryLanguageService.GetAllCountries();
            _allLanguages = await _countryLanguageService.GetAllLanguages();
        }

        private void InitSelectedAppTheme()
        {
            _appTheme = _userCurrentSettings.SelectedAppTheme;
        }

        private void InitCdnSource()
        {
            CdnSource = _userCurrentSettings.CdnSource;
            // Picker items are the keys of the configured CDN sources; the same is done for
            // servers below.
            CdnSourcePickerSource = ServerUrls.GetCdnSourceItems(UnitOfWorkFactory).Select(item => item.Key)
                .ToList();
        }

        /// <summary>
        /// Saves and rebuilds the base server only when the picker differs from the stored source,
        /// so repeated calls with the same value do nothing.
        /// </summary>
        public async Task ChangeCdnSource()
        {
            if (CdnSource != _userCurrentSettings.CdnSource)
            {
                _userCurrentSettings.CdnSource = CdnSource;
                await _userCurrentSettings.SaveAsync();
                _urlGenerator.UpdateBaseServerFromSettings();
            }
        }

        private void InitServerSource()
        {
            ServerSource = _userCurrentSettings.ServerSource;
            ServerSourcePickerSource = ServerUrls.GetServerSourceItems(UnitOfWorkFactory)
                .Select(item => item.Key).ToList();
        }

        public async Task ChangeServerSource()
        {
            if (ServerSource != _userCurrentSettings.ServerSource)
            {
                _userCurrentSettings.ServerSource = ServerSource;
                await _userCurrentSettings.SaveAsync();
                _urlGenerator.UpdateBaseServerFromSettings();
            }
        }

        /// <summary>
        /// The country code must be a key of the mapping; the service picks among that country's
        /// languages.
        /// </summary>
        public string GetDefaultLanguageForCountry(string countryCode)
        {
            return _countryLanguageService
                .GetDefaultLanguageForCountry(countryCode, _countryLanguageMapping[countryCode]);
        }

        /// <summary>
        /// Returns the pending country when it is offered, else a fallback: the global code on
        /// IndustryAutomation, the default code otherwise. All on an empty sequence is true, so
        /// before the lists load the fallback is always returned.
        /// </summary>
        public string GetCurrentCountryCode()
        {
            if (AvailableCountries.All(ccl => ccl.CountryCode != ChangedCountryCode.Invoke()))
            {
                return IsIndustryAutomation
                    ? _countryLanguageService.GlobalCountryCode
                    : _countryLanguageService.DefaultCountryCode;
            }

            return ChangedCountryCode.Invoke();
        }

        /// <summary>
        /// Same rule for language. A pending language not allowed for the resolved country falls
        /// back to the global or default language.
        /// </summary>
        public string GetCurrentLanguageCode()
        {
            if (AvailableLanguages.All(al => al.LangCode != ChangedLanguageCode.Invoke()))
            {
                return IsIndustryAutomation
                    ? _countryLanguageService.GlobalLanguageCode
                    : _countryLanguageService.DefaultLanguageCode;
            }

            return ChangedLanguageCode.Invoke();
        }

        /// <summary>
        /// Only records the pick; unlike OnCountryLanguageChanged it starts no size reload.
        /// </summary>
        public void OnCountryChanged(string countryCode)
        {
            ChangedCountryCode = () => countryCode;
        }

        /// <summary>
        /// Cancels the running load, records both picks and clears the size, which disables the
        /// size-dependent commands. It then starts a fresh load. The lambda reads
        /// _cancellationTokenSource when it runs, so a newer source set meanwhile supplies the
        /// token.
        /// </summary>
        public void OnCountryLanguageChanged(string countryCode, string languageCode)
        {
            _cancellationTokenSource?.Cancel();
            ChangedCountryCode = () => countryCode;
            ChangedLanguageCode = () => languageCode;

            lock (_lockObject)
            {
                _totalDownloadSize = null;
                UpdateSize = null;
            }

            _cancellationTokenSource = new CancellationTokenSource();

            TaskManager.Run(async () => await LoadUpdateSizeAsync(_cancellationTokenSource.Token));
        }

        public event EventHandler UpdateSizeLoaded
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(UpdateSizeLoaded));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(UpdateSizeLoaded));
        }

        /// <summary>
        /// ownsLoad records whether this call got past the wait loop and changed settings; only
        /// then does the finally block restore them and release the busy flag.
        /// </summary>
        private async Task LoadUpdateSizeAsync(CancellationToken ct)
        {
            var ownsLoad = false;
            try
            {
                // Polls every 100 ms while another load or an update runs. A cancellation here
                // throws, no popup shows because the token is cancelled, and no restore runs
                // because ownsLoad is still false.
                while (_loadUpdateSizeIsBusy || _updateService.IsDuringUpdate)
                {
                    await Task.Delay(100, ct);
                }

                lock (_loadUpdateSizeLock)
                {
                    _loadUpdateSizeIsBusy = true;
                    ownsLoad = true;
                }

                // The pending picks are written into live settings so the update service sizes the
                // download for them; the finally block undoes this.
                await _userCurrentSettings.CreateInMemoryBackup();
                _userCurrentSettings.Language = ChangedLanguageCode.Invoke();
                _userCurrentSettings.Country = ChangedCountryCode.Invoke();
                _userCurrentSettings.BusinessStream = CurrentBusinessStream;

                var updateSize = await _updateService.GetUpdateSizeAsync(true, ct);
                _totalDownloadSize = updateSize;

                // A null result counts as 0 bytes before formatting.
                var updateSizeText = SizeUtils.ConvertSize(_totalDownloadSize ?? 0);

                // A cancelled load must not overwrite the cleared size that a newer country change
                // set.
                if (!ct.IsCancellationRequested)
                {
                    lock (_lockObject)
                    {
                        UpdateSize = updateSizeText;
                    }
                }
            }
            catch
            {
                // The popup text depends on connectivity at the moment of failure and is shown on
                // the main thread.
                if (!ct.IsCancellationRequested)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (!_networkManager.IsConnected)
                        {
                            await PopupManager.DisplayAlert(
                                LanguageExtensions.Localize("Error_Title"),
                                LanguageExtensions.Localize("Error_NoConnection"),
                                LanguageExtensions.Localize("Error_Ok"));
                        }
                        else
                        {
                            await PopupManager.DisplayAlert(
                                LanguageExtensions.Localize("Error_Title"),
                                LanguageExtensions.Localize("Error_SizeCalculationFailed"),
                                LanguageExtensions.Localize("Error_Ok"));
                        }
                    });
                }
            }
            finally
            {
                // This restore runs on every exit path once this load has left the wait loop:
                // success, cancellation and failure. The
                // temporary country, language and stream therefore never outlive one size query.
                // The base server is recomputed afterwards so URLs match the restored settings
                // again.
                if (ownsLoad)
                {
                    await _userCurrentSettings.RestoreFromInMemoryBackup();
                    _urlGenerator.UpdateBaseServerFromSettings();
                }

                // Listeners hear about success and failure alike, after settings are restored,
                // unless this load was cancelled.
                if (!ct.IsCancellationRequested)
                {
                    WeakEventManager.InvokeHandlers(nameof(UpdateSizeLoaded), this);
                }

                if (ownsLoad)
                {
                    // Released last, so a waiting load starts only after the backup has been
                    // restored.
                    lock (_loadUpdateSizeLock)
                    {
                        _loadUpdateSizeIsBusy = false;
                    }
                }
            }
        }

        private bool IsDefaultBusinessStream => CurrentBusinessStream == _businessStreamService.DefaultBusinessStream;
        private bool IsIndustryAutomation => CurrentBusinessStream == BusinessStream.IndustryAutomation;
        /// <summary>
        /// True while the picker stream differs from the stream stored in user settings; the
        /// localization command treats this as a change to apply.
        /// </summary>
        private bool IsBusinessStreamChanged => CurrentBusinessStream != _userCurrentSettings.BusinessStream;
        private readonly IBusinessStreamService _businessStreamService;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IAhEventService _ahEventService;
        private OSAppTheme _appTheme;
        private readonly IExternalAppOpener _externalAppOpener;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IDocumentService _documentService;
        private readonly IUserProfileService _userProfileService;

        public event EventHandler<BusinessStream> CurrentBusinessStreamChanged
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(CurrentBusinessStreamChanged));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(CurrentBusinessStreamChanged));
        }

        /// <summary>
        /// Sets the field directly, so no CurrentBusinessStreamChanged event fires.
        /// </summary>
        private void InitBusinessStream() => _currentBusinessStream = _businessStreamService.CurrentBusinessStream;
        /// <summary>
        /// Only two streams get texts, so the picker offers exactly these two entries.
        /// </summary>
        private static Dictionary<BusinessStream, string> CreateBusinessStreamTranslations()
            => new Dictionary<BusinessStream, string> {
                { BusinessStream.Electrification, LanguageExtensions.Localize("BusinessStream_ElectrificationProducts")},
                { BusinessStream.IndustryAutomation, LanguageExtensions.Localize("BusinessStream_IntustryAutomation")}
            };
    }
}
