/*
 * Abstract view model behind the dashboard that takes its services, reads the user settings to
 * decide which shortcuts, tiles and URLs to offer, and routes tile taps to navigation, the browser
 * or social apps, with analytics tracking where it applies. The constructor does its loading
 * synchronously, subscribes to language and settings messages that raise DashboardRefreshed on the
 * main thread, and starts the rate request and AppsFlyer services. While the view is visible, a
 * timer polls the network every 30 seconds, and each change in connectivity raises
 * StatusInfoBannerRefreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Contact;
using VelbeVik.Services.DashboardDynamicTiles;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.PriceList;
using VelbeVik.Services.Product;
using VelbeVik.Services.Tools;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Image;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.SubViews.DashboardDynamicTiles;
using VelbeVik.SubViews.Settings;
using VelbeVik.Utilities.Image;
using VelbeVik.VmServices.News;
using VelbeVik.VmServices.Rate;
using VelbeVik.VmServices.SocialMedia;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Essentials;
using Xamarin.Forms;
using VelbeVik.Services.Authentication;
using VelbeVik.VmServices.UpdateApp;

namespace VelbeVik.SubViews.Dashboard.Abstract
{
    public abstract class BaseDashboardViewModel : ViewModelBase, IBackable, ICleanable
    {
        protected readonly ICountryInfoService CountryInfoService;
        protected readonly INavigationElementService NavigationElementService;
        protected readonly INavigator Navigator;
        protected readonly INetworkManager NetworkManager;
        protected readonly INewsService NewsService;
        protected readonly IPortfolioService PortfolioService;
        protected readonly IProductStatisticsService ProductStatisticsService;
        protected readonly IUserCurrentSettings UserCurrentSettings;
        protected readonly IUserProfileService UserProfileService;
        protected readonly IOfflineImagesService OfflineImagesService;
        protected readonly ISubProductService SubProductService;
        protected readonly IAuthenticationManager AuthenticationManager;
        /// <summary>
        /// Filled by LoadUrls from the tool items for the current language; OpenUrl compares
        /// incoming URLs with ContactUrl and CampaignUrl to decide what to track.
        /// </summary>
        public string CampaignUrl;
        public string ContactUrl;
        /// <summary>
        /// Stays null unless an internal user was logged in when LoadUrls ran.
        /// </summary>
        public string FAQInternalUrl;
        public string FAQUrl;
        protected readonly IDashboardUrlTileService DashboardUrlTileService;
        private readonly IAhEventService _ahEventService;
        private readonly IPriceListService _priceListService;
        private readonly ITrackingService _trackingService;
        /// <summary>
        /// Polling period passed to the timer in the constructor.
        /// </summary>
        private readonly TimeSpan _updateInterval = TimeSpan.FromSeconds(30);
        private readonly ISocialMediaService _socialMediaService;
        private readonly ICountryLanguageService _countryLanguageService;
        /// <summary>
        /// Initialized once in the constructor; it ticks only between an OnViewAppearing or
        /// OnBackAsync call and the next OnViewDisappearing call.
        /// </summary>
        private readonly ITimer _timer;
        private string _adHocEventTitle;
        private bool _isInternetConnection;
        /// <summary>
        /// Marker navigation parameter for the marketing and sales tile. Tuple equality compares
        /// values, so any tuple with this Guid and false is treated as that tile in
        /// OpenRootWithNavigationTypeKey.
        /// </summary>
        public Tuple<Guid, bool> DashboardMarketingSalesGuid = new Tuple<Guid, bool>(new Guid("958dac80-d28b-492d-b4d8-45d714c857b1"), false);

        public abstract void Cleanup();

        protected BaseDashboardViewModel(INavigator navigator,
                                         INewsService newsService,
                                         INetworkManager networkManager,
                                         IPortfolioService portfolioService,
                                         IMessenger messenger,
                                         ISubProductService subProductService,
                                         ICountryInfoServiceFactory countryInfoServiceFactory,
                                         IUserProfileService userProfileService,
                                         IOfflineImagesService offlineImagesService,
                                         INavigationElementService navigationElementService,
                                         IProductStatisticsService productStatisticsService,
                                         IUserCurrentSettings userCurrentSettings,   
                                         ISocialMediaService socialMediaService,
                                         IRateRequestService rateRequestService,
                                         IAhEventService ahEventService,
                                         ITimer timer,
                                         ITrackingService trackingService,
                                         IAuthenticationManager authenticationManager,
                                         ICountryLanguageService countryLanguageService,
                                         IPriceListService priceListService,
                                         IDashboardUrlTileService dashboardUrlTileService,
                                         IAppsFlyerService appsFlyerService)
        {
            Navigator = navigator;
            NewsService = newsService;
            NetworkManager = networkManager;
            PortfolioService = portfolioService;
            CountryInfoService = countryInfoServiceFactory.GetCountryInfoService();
            UserProfileService = userProfileService;
            OfflineImagesService = offlineImagesService;
            NavigationElementService = navigationElementService;
            ProductStatisticsService = productStatisticsService;
            UserCurrentSettings = userCurrentSettings;
            SubProductService = subProductService;
            AuthenticationManager = authenticationManager;
            DashboardUrlTileService = dashboardUrlTileService;
            _countryLanguageService = countryLanguageService;
            _ahEventService = ahEventService;
            _trackingService = trackingService;
            _socialMediaService = socialMediaService;
            _priceListService = priceListService;
            _timer = timer;
            // Only sets the interval; the timer is started when the view appears or comes back.
            _timer.Init(_updateInterval);
            // Goes through the property setter. No handler can be attached yet, so a change from
            // the default false raises the event to nobody.
            IsInternetConnection = NetworkManager.IsConnected;
            IsDashboardMarketingSalesTileVisible = authenticationManager.IsInternalUserLoggedIn;

            // These three load synchronously during construction and read the database and the
            // price list service.
            LoadUrls();
            LoadShortcutsVisibility();
            CheckIfPriceListIsAvailable();

            // Message handlers may run off the UI thread, so the refresh event is posted to the
            // main thread. For settings changes, the shortcut flags and dynamic tiles are reloaded
            // first on the calling thread, so handlers see the new values.
            messenger.Subscribe(this, MessageKeys.ChangeLanguage, msg => Device.BeginInvokeOnMainThread(TriggerDashboardRefresh));
            messenger.Subscribe(this, MessageKeys.SettingsChanged, m =>
                                        {
                                            LoadShortcutsVisibility();
                                            Device.BeginInvokeOnMainThread(TriggerDashboardRefresh);
                                        });

            // A delegate, so every call reads the current setting rather than the value at
            // construction.
            IsOnNonProdServer = () => UserCurrentSettings.IsOnNonProdServer;

            SocialMediaContext = new SocialMediaContext();
            // Each command starts the async launch and does not await it.
            SocialMediaContext.OpenFacebookCommand = new DelegateCommand(() => { _socialMediaService.LaunchFacebookAsync(); });
            SocialMediaContext.OpenLinkedInCommand = new DelegateCommand(() => { _socialMediaService.LaunchLinkedInAsync(); });
            SocialMediaContext.OpenTwitterCommand = new DelegateCommand(() => { _socialMediaService.LaunchTwitterAsync(); });
            SocialMediaContext.OpenYoutubeCommand = new DelegateCommand(() => { _socialMediaService.LaunchYoutubeAsync(); });
            SocialMediaContext.OpenWechatCommand = new DelegateCommand(() => { _socialMediaService.LaunchWeChatAsync(); });
            SocialMediaContext.OpenShareAppCommand = new DelegateCommand(() => { _socialMediaService.ShareAppMailAsync(); });
            SocialMediaContext.OpenOnlineServiceCommand = new DelegateCommand(() => { _socialMediaService.LaunchOnlineServiceAsync(); });
            SocialMediaContext.IsChinaDashboard = () => AppConstants.IsChinaDashboard;
            rateRequestService.Start();
            // Only for the China10 country on Android is the update-app request service resolved
            // and started.
            if (LocalizationUtil.CompareToString(Countries.China10, userCurrentSettings.Country) && Device.RuntimePlatform == Device.Android)
            {
                Resolver.Resolve<IUpdateAppRequestService>().Start();
            }           
            appsFlyerService.InitializeAppsFlyer();
        }

        public IEnumerable<DashboardUrlTile> DashboardDynamicTiles { get; private set; }

        public bool IsDashboardMarketingSalesTileVisible { get; private set; }

        public bool IsPriceListAvailable { get; private set; }

        public bool ShowEventsShortcut { get; private set; }

        public bool ShowServiceShortcut { get; private set; }

        public bool IsEFinderEnabled { get; private set; }

        public bool IsOfferingTabVisible { get; private set; }     

        /// <summary>
        /// False when there is no event service.
        /// </summary>
        public bool IsAdHocEventAvailable => _ahEventService?.CheckIfEventExists() ?? false;

        /// <summary>
        /// Returns true when the stored setting is missing, is not a boolean, or is false. Only a
        /// stored value that parses to true gives false, for example "True" gives false and null
        /// gives true.
        /// </summary>
        public bool IsNewEventsContentAlreadyViewed
        {
            get
            {
                using (var uow = UnitOfWorkFactory.Create())
                {
                    var ab = new ClientSettingsRepository(uow).Get(ClientSettingType.NewEventsIntroViewed)?.Value;
                    return !bool.TryParse(ab, out var r) || !r;
                }
            }
        }
        public SocialMediaContext SocialMediaContext { get; protected set; }
        public Func<bool> IsOnNonProdServer { get; }

        /// <summary>
        /// Raises StatusInfoBannerRefreshed only when the value actually changes, so repeated timer
        /// ticks with the same state stay silent.
        /// </summary>
        public bool IsInternetConnection
        {
            get => _isInternetConnection;
            set
            {
                if (_isInternetConnection != value)
                {
                    _isInternetConnection = value;
                    TriggerStatusInfoBannerRefresh();
                }
            }
        }

        /// <summary>
        /// Reads connectivity right away, so the banner is correct before the first tick, then
        /// attaches the tick handler and starts the timer.
        /// </summary>
        public virtual Task OnBackAsync()
        {
            IsInternetConnection = NetworkManager.IsConnected;
            _timer.Tick += TimerOnTick;
            _timer.Start();
            return Task.CompletedTask;
        }

        public override void OnViewAppearing()
        {
            IsInternetConnection = NetworkManager.IsConnected;
            _timer.Tick += TimerOnTick;
            _timer.Start();
            base.OnViewAppearing();
        }

        public override void OnViewDisappearing()
        {
            // Stopping before detaching means no tick arrives between the two steps.
            _timer.Stop();
            _timer.Tick -= TimerOnTick;
            base.OnViewDisappearing();
        }

        private void TimerOnTick()
        {
            IsInternetConnection = NetworkManager.IsConnected;
        }

        private void TriggerStatusInfoBannerRefresh()
        {
            StatusInfoBannerRefreshed?.Invoke(this, null);
        }

        private void TriggerDashboardRefresh()
        {
            DashboardRefreshed?.Invoke(this, null);
        }

        public event EventHandler DashboardRefreshed;
        public event EventHandler StatusInfoBannerRefreshed;

        /// <summary>
        /// Stores the fetched title in _adHocEventTitle and returns it. It is empty when there is
        /// no event service and null when the service returns no intro.
        /// </summary>
        public async Task<string> AdHocEventTitle()
        {
            if (_ahEventService != null)
            {
                var exb = await _ahEventService?.GetEventIntro();
                _adHocEventTitle = exb?.EventTitle;
            }
            else
            {
                _adHocEventTitle = string.Empty;
            }

            return _adHocEventTitle;
        }

        /// <summary>
        /// Has no backing delegate: adding and removing go through WeakEventManager under the name
        /// "NewsListChanged", and removal passes the handler's Target.
        /// </summary>
        public event EventHandler NewsListChanged
        {
            add => WeakEventManager.WeakSubscribe(value, "NewsListChanged");
            remove => WeakEventManager.Unsubscribe(value.Target, "NewsListChanged");
        }

        /// <summary>
        /// Builds a support item with one Technical Support action that opens the contact settings.
        /// In the legacy format the contact info comes from GetLegacyContactInfo. Otherwise it is
        /// copied from the first region entry for the user's country, or left as an empty
        /// ContactInfo when there is none.
        /// </summary>
        public ContactInformationItem GetContactInformationItem()
        {
            var legacyFormat = CountryInfoService.HasLegacyFormat;
            var contactUsCommand = new DelegateCommand(ContactInfoClicked);
            var cII = new ContactInformationItem
            {
                ContactActions = new List<ContactAction>
                {
                    new ContactAction
                    {
                        Command = contactUsCommand,
                        Name = "Technical_Support".Localize()
                    }
                },
                Icon = SvgImageProvider.SupportIconSource
            };
            if (legacyFormat)
            {
                var contactInfo = CountryInfoService.GetLegacyContactInfo(UserCurrentSettings.Country, false);
                cII.ContactInfo = contactInfo;
            }
            else
            {
                var contactElement = CountryInfoService.GetContactInfo(ContactInfoCategory.Region, UserCurrentSettings.Country).FirstOrDefault();
                var cU = contactElement != null
                    ? new Services.Contact.ContactInfo
                    {
                        Lines = contactElement.Lines,
                        EmailAddress = contactElement.EmailAddress,
                        PhoneNumber = contactElement.PhoneNumber
                    }
                    : new Services.Contact.ContactInfo();
                cII.ContactInfo = cU;
            }

            return cII;
        }

        private async void ContactInfoClicked()
        {
            await Navigator.ShowRootView(NavigationTypeKey.Settings_Contact);
        }

        /// <summary>
        /// Each URL is null when no tool item exists for the current language.
        /// </summary>
        private void LoadUrls()
        {
            using (var uow = UnitOfWorkFactory.Create())
            {
                var toolItemRepository = new ToolItemRepository(uow, Device.RuntimePlatform);

                ContactUrl = toolItemRepository.GetContactForCurrentLanguage()?.Url;
                CampaignUrl = toolItemRepository.GetCampaignForCurrentLanguage()?.Url;
                FAQInternalUrl =
                    AuthenticationManager.IsInternalUserLoggedIn
                        ? toolItemRepository.GetInternalFAQForCurrentLanguage()?.Url
                        : null;
                FAQUrl = toolItemRepository.GetFAQForCurrentLanguage()?.Url;
            }
        }

        public void CheckIfPriceListIsAvailable()
        {
            var filter = new PriceListFilterDto
            {
                DiscountCode = string.Empty,
                ProductGroup = string.Empty,
                ProductRange = string.Empty
            };
            // True when GetAll returns at least one entry for this filter.
            IsPriceListAvailable = _priceListService.GetAll("", filter).Any();
        }

        /// <summary>
        /// The service and events shortcuts are the negation of the hide checks for the user's
        /// country and language; the dynamic tiles are reloaded here too.
        /// </summary>
        private void LoadShortcutsVisibility()
        {
            IsEFinderEnabled = UserCurrentSettings.IsEFinderEnabled;
            IsOfferingTabVisible = UserCurrentSettings.IsOfferingTabVisible;

            ShowServiceShortcut = !_countryLanguageService.HideServiceTab(UserCurrentSettings.Country, UserCurrentSettings.Language);
            ShowEventsShortcut = !_countryLanguageService.HideEventsTab(UserCurrentSettings.Country, UserCurrentSettings.Language);
            
            DashboardDynamicTiles = DashboardUrlTileService.GetDashboardUrlTiles();
        }

        /// <summary>
        /// The barcode scanner is refused with an alert when offline, and nothing is navigated. The
        /// marketing tile is tracked in both analytics systems before navigating.
        /// </summary>
        public async void OpenRootWithNavigationTypeKey(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
        {
            if (navigationTypeKey == NavigationTypeKey.BarcodeScanner && !NetworkManager.IsConnected)
            {
                await PopupManager.DisplayAlert("Error_Title".Localize(), "BarcodeScanner_AccessDenied_Offline".Localize(),
                    "Error_Ok".Localize());
                return;
            }
            
            if (navigationParameter is Tuple<Guid, bool> t && Equals(t, DashboardMarketingSalesGuid))
            {
                GoogleAnalyticsGateway.TrackAction(Actions.DashboardMarketingSalesTileClicked, string.Empty);
                _trackingService.TrackEvent(EventsToTrack.DashboardMarketingSalesClicked.GetDescription());
            }
            await Navigator.ShowRootView(navigationTypeKey, navigationParameter);
        }


        /// <summary>
        /// When no navigation element exists for the key, the key is treated as a sub-product and
        /// opened through OpenProductHelper.
        /// </summary>
        public async void OpenWithContentKey(string contentKey)
        {
            var navigationElement = NavigationElementService.GetForContentKey(contentKey, false, true);
            if (navigationElement is null)
            {
                var helper = new OpenProductHelper(Navigator, PopupManager, SubProductService, NavigationElementService);
                await helper.OpenSubProduct(contentKey);
            }
            else
            {
                await Navigator.ShowView(navigationElement);
            }
        }

        /// <summary>
        /// url must not be null, since Equals is called on it. One URL can match both the contact
        /// and campaign checks and be tracked twice. Outside UWP every URL opens in the browser. On
        /// UWP only the campaign URL opens in the browser, and all other URLs go to
        /// OpenApplicationAsync.
        /// </summary>
        public async void OpenUrl(string url)
        {
            if (url.Equals(ContactUrl))
            {
                GoogleAnalyticsGateway.TrackAction(Actions.DashboardContactTileClicked, $"Contacts url: {url}");
                _trackingService.TrackEvent(EventsToTrack.ContactClicked.GetDescription());
            }
            if (url.Equals(CampaignUrl))
            {
                GoogleAnalyticsGateway.TrackAction(Actions.DashboardCampaignTileClicked, $"Campaign url: {url}");
                _trackingService.TrackEvent(EventsToTrack.CampaignClicked.GetDescription());
            }

            if (Device.RuntimePlatform != Device.UWP)
            {
                await Navigator.ShowBrowser(url);
                return;
            }

            var isLocal = url.Equals(CampaignUrl);
            if (isLocal)
            {
                await Navigator.ShowBrowser(url);
                return;
            }

            await _socialMediaService.OpenApplicationAsync(url, url);
        }
    }
}
