/*
 * Backs the app's top bar: it exposes navigation, search, campaign-browser and dial commands, and
 * turns messenger messages and service callbacks into named events raised through a weak event
 * manager. Navigation messages refresh the back and dashboard commands on the main thread, rebuild
 * Content from the style manager and raise ContentChanged. Download status changes travel as a
 * UserMessageChanged message that ends in the same ContentChanged event. Language picker data is a
 * dictionary from localized names to DocumentLanguage values, rebuilt on construction, on Refresh
 * and on each AvailableLanguages read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.BusinessStream;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Phone;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Update;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Tools;
using VelbeVik.Services.UserProfile;
using VelbeVik.Utilities;
using VelbeVik.VmServices.TopBar;
using Xamarin.Forms;

namespace VelbeVik.Controls.TopBar
{
    public partial class TopBarViewModel
    {
        private readonly ConnectWeakEventManager _eventManager;
        private readonly INavigator _navigator;
        private readonly IMessenger _messenger;
        private readonly ITopBarStyleManager _styleManager;
        private readonly IUserProfileService _userProfileService;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IBusinessStreamService _businessStreamService;
        private readonly IWaitableDocumentDownloadManager _waitableDocumentDownloadManager;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly ITrackingService _trackingService;
        private readonly IPopupManager _popupManager;
        private readonly IPhoneService _phoneService;
        /// <summary>
        /// Number handed to the dial popup by ShowDialNumberPopupAction.
        /// </summary>
        private readonly string _indiaPhoneNumber = "1800 555 0100";
        private Dictionary<string, DocumentLanguage> _availableLanguagesDictionary;
        private List<TopBarContent> _content;
        private ViewModelBase _contentViewModel;
        private bool _updateAvailable;
        private string _campaignUrl;
        /// <summary>
        /// Public field set by LoadCampaignUrl; true only when a campaign URL was found and the
        /// user setting allows the shortcut.
        /// </summary>
        public bool IsPardotShortcutVisible;

        public event EventHandler<bool> DocumentationSectionIsAnyFilterSelected;

        public TopBarViewModel(INavigator navigator, ITopBarStyleManager topBarStyleManager,
            IUserCurrentSettings userCurrentSettings, IBusinessStreamService businessStreamService,
            IUpdateCheckerService updateCheckerService, IMessenger messenger,
            IWaitableDocumentDownloadManager waitableDocumentDownloadManager, IAuthenticationManager authenticationManager,
            IUserProfileService userProfileService, IUnitOfWorkFactory unitOfWorkFactory, ITrackingService trackingService,
            IPopupManager popupManager, IPhoneService phoneService)
        {
            _navigator = navigator;
            _styleManager = topBarStyleManager;
            _userProfileService = userProfileService;
            _userCurrentSettings = userCurrentSettings;
            _businessStreamService = businessStreamService;
            AuthenticationManager = authenticationManager;
            _waitableDocumentDownloadManager = waitableDocumentDownloadManager;
            _unitOfWorkFactory = unitOfWorkFactory;
            _trackingService = trackingService;
            _popupManager = popupManager;
            _phoneService = phoneService;

            // Status changes are re-sent as UserMessageChanged, whose subscription below raises
            // ContentChanged, so views can redraw the download indicator.
            _waitableDocumentDownloadManager.DownloadStatusChanged += WaitableDocumentDownloadManagerOnDownloadStatusChanged;

            // The flag is set inside a main-thread dispatch, since its setter may raise
            // ContentChanged for views.
            updateCheckerService.UpdateAvailablePropertyChanged += (sender, isUpdateAvailable) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateAvailable = isUpdateAvailable;
                });
            };

            // Back and dashboard are disabled at the navigation root; OnNavigationChanged calls
            // ChangeCanExecute so bound buttons query this condition again.
            GoBackCommand = new DelegateCommand(
                async () => { await _navigator.NavigateBack(); },
                () => !_navigator.IsInRoot);

            GoToDashboardCommand = new DelegateCommand(
                async () => { await _navigator.GoBackToTheDashboard(true); },
                () => !_navigator.IsInRoot);

            ShowHamburgerCommand = new DelegateCommand(
                async () => { await _navigator.ShowHamburgerMenu(); });

            ShowSearchViewCommand = new DelegateCommand(async () => await ShowSearchViewAction());

            ShowPardotViewCommand = new DelegateCommand(async () => await ShowPardotViewAction());

            GoBackMenuCommand = new DelegateCommand(MenuGoBackAction);

            ShowDocumentSectionCommand = new DelegateCommand(
                async () => { await _navigator.ShowView(NavigationTypeKey.Documentation); });

            // The lambda reads _messenger only when run, so it sees the field assigned further
            // down.
            SendDocumentationFiltersMessageCommand = new DelegateCommand(
                () => _messenger.Send(MessageKeys.OpenDocumentationFilters));

            ShowDialNumberPopupCommand = new DelegateCommand(ShowDialNumberPopupAction);

            _messenger = messenger;
            _messenger.Subscribe(this, MessageKeys.NavigationChanged, OnNavigationChanged);
            _messenger.Subscribe(this, MessageKeys.NavigationBack, OnNavigationBack);
            _messenger.Subscribe(this, MessageKeys.BeforeNavigationChanged, OnBeforeNavigationChanged);

            // Any user message change, including forwarded download status, becomes a
            // ContentChanged event.
            _messenger.Subscribe(this, MessageKeys.UserMessageChanged, (IMessenger messenger1) =>
            {
                _eventManager.InvokeHandlers("ContentChanged", this);
            });
            _messenger.Subscribe<string>(this, MessageKeys.SetSearchText, SetSearchTextAction);
            // Forwards the messenger's bool through DocumentationSectionIsAnyFilterSelected, a
            // plain event unlike the weak named ones below.
            _messenger.Subscribe<bool>(this, MessageKeys.DocumentationSectionIsAnySearchDone, (msgr, value) => { DocumentationSectionIsAnyFilterSelected?.Invoke(this, value); });

            _content = new List<TopBarContent>();
            _eventManager = new ConnectWeakEventManager();

            // Sets _campaignUrl and IsPardotShortcutVisible before any view reads them.
            LoadCampaignUrl();

            FillAvailableLanguages();
        }

        private void SetSearchTextAction(IMessenger messenger, string param)
        {
            // Null or empty text is dropped, so SetSearchText subscribers only receive a non-empty
            // string.
            if (!string.IsNullOrEmpty(param))
            {
                _eventManager.InvokeHandlers("SetSearchText", this, param);
            }
        }

        private void WaitableDocumentDownloadManagerOnDownloadStatusChanged(object o, DocumentDownloadInfo documentDownloadInfo)
        {
            _messenger.Send(MessageKeys.UserMessageChanged);
        }

        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand GoToDashboardCommand { get; }
        public DelegateCommand ShowHamburgerCommand { get; }
        public DelegateCommand ShowSearchViewCommand { get; }
        public DelegateCommand ShowPardotViewCommand { get; }
        public DelegateCommand ShowDocumentSectionCommand { get; }
        public DelegateCommand SendDocumentationFiltersMessageCommand { get; }
        public DelegateCommand GoBackMenuCommand { get; }
        public DelegateCommand ShowDialNumberPopupCommand { get; }

        /// <summary>
        /// Returned as a delegate so the caller reads the current download state each time it calls
        /// it, instead of a value captured once.
        /// </summary>
        public Func<bool> ShowRedDotOnDocumentManagerShortCut => () => _waitableDocumentDownloadManager.IsAnyDownloadRunning;

        public IReadOnlyList<TopBarContent> Content => _content;

        public IAuthenticationManager AuthenticationManager { get; }

        /// <summary>
        /// True when the language matches En or Sv, or the country matches Nl or De; any single
        /// match is enough.
        /// </summary>
        public bool HideAdvancedFilters => LocalizationUtil.CompareToString(Languages.En, _userCurrentSettings.Language) ||
                                           LocalizationUtil.CompareToString(Languages.Sv, _userCurrentSettings.Language) ||
                                           LocalizationUtil.CompareToString(Countries.Nl, _userCurrentSettings.Country) ||
                                           LocalizationUtil.CompareToString(Countries.De, _userCurrentSettings.Country);

        public bool IsInDocumentationSection => _navigator.CurrentView == NavigationTypeKey.DocumentationFinder;

        public bool IsInTrainingsSection => _navigator.CurrentView == NavigationTypeKey.Trainings;

        public bool IsInEFinderSearchSection => _navigator.CurrentView == NavigationTypeKey.EFinderSearchPage;

        public bool IsNavigatorBusy => _navigator.IsBusy;

        public bool UpdateAvailable
        {
            // Reports an update only when automatic updates are off; with them on, the stored flag
            // is kept but reads as false.
            get => _userProfileService.GetAutomaticUpdateType() == AutomaticUpdateType.Off && _updateAvailable;
            set
            {
                // ContentChanged fires only on a real change, so repeated callbacks with the same
                // value cause no redraw.
                if (_updateAvailable != value)
                {
                    _updateAvailable = value;
                    _eventManager.InvokeHandlers("ContentChanged", this);
                }
            }
        }

        public IEnumerable<string> AvailableLanguages
        {
            get
            {
                // Each read rebuilds the dictionary, which also resets DefaultLanguage, then
                // returns the names in alphabetical order.
                FillAvailableLanguages();
                return _availableLanguagesDictionary.Keys.OrderBy(language => language);
            }
        }

        public string DefaultLanguage { get; set; }

        public ViewModelBase ContentViewModel
        {
            get => _contentViewModel;
            set
            {
                // The new value is stored before the compare, so an equal value changes nothing
                // and raises no event.
                var old = _contentViewModel;
                _contentViewModel = value;

                if (old == _contentViewModel)
                {
                    return;
                }

                InvokeContextMenuViewModelChanged(old);
            }
        }

        public IContextMenuViewModel ContextMenuViewModel => _contentViewModel as IContextMenuViewModel;

        public bool HideGeneralSearch => !_businessStreamService.IsCurrentBusinessDefault;

        public NavigationTypeKey CurrentView => _navigator.CurrentView;

        public bool IsEFinderButtonVisible => _userCurrentSettings.IsEFinderEnabled;

        public Task NavigateTo(NavigationTypeKey navigationElement, object navigationParameter = null,
            bool forward = true, bool addToNavStack = true, bool forceSingleView = false, bool navigationFromSearchHeader = false)
        {
            return _navigator.ShowView(navigationElement, navigationParameter, forward, addToNavStack, forceSingleView, navigationFromSearchHeader);
        }

        public DelegateCommand ResolveCommand(TopBarItemType itemType)
        {
            // Only Home maps to a command; any other item type throws ArgumentOutOfRangeException,
            // and UpdateContent calls this for every type the style manager returns.
            switch (itemType)
            {
                case TopBarItemType.Home:
                    return GoToDashboardCommand;

                default:
                    throw new ArgumentOutOfRangeException(nameof(itemType));
            }
        }

        /// <summary>
        /// Each event keeps its handlers under its own name in the weak event manager; removal
        /// passes the handler's Target object rather than the delegate.
        /// </summary>
        public event EventHandler LanguagesChanged
        {
            add => _eventManager.WeakSubscribe(value, "LanguagesChanged");
            remove => _eventManager.Unsubscribe(value.Target, "LanguagesChanged");
        }

        public event EventHandler<string> SetSearchText
        {
            add => _eventManager.WeakSubscribe<string>(value, "SetSearchText");
            remove => _eventManager.Unsubscribe(value.Target, "SetSearchText");
        }

        public event EventHandler ClearSearchText
        {
            add => _eventManager.WeakSubscribe(value, "ClearSearchText");
            remove => _eventManager.Unsubscribe(value.Target, "ClearSearchText");
        }

        public event EventHandler ContentChanged
        {
            add => _eventManager.WeakSubscribe(value, "ContentChanged");
            remove => _eventManager.Unsubscribe(value.Target, "ContentChanged");
        }

        public event EventHandler OnRefreshSearchResults
        {
            add => _eventManager.WeakSubscribe(value, "OnRefreshSearchResults");
            remove => _eventManager.Unsubscribe(value.Target, "OnRefreshSearchResults");
        }

        public event EventHandler<ContextMenuViewModelChangedArgs> ContextMenuViewModelChanged
        {
            add => _eventManager.WeakSubscribe<ContextMenuViewModelChangedArgs>(value, "ContextMenuViewModelChanged");
            remove => _eventManager.Unsubscribe(value.Target, "ContextMenuViewModelChanged");
        }

        public event EventHandler BeforeNavigationChanged
        {
            add => _eventManager.WeakSubscribe(value, "BeforeNavigationChanged");
            remove => _eventManager.Unsubscribe(value.Target, "BeforeNavigationChanged");
        }

        private void OnNavigationChanged(IMessenger messenger)
        {
            // The CanExecute refresh is posted to the main thread, while UpdateContent runs at
            // once on the calling thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                GoToDashboardCommand.ChangeCanExecute();
                GoBackCommand.ChangeCanExecute();
            });
            UpdateContent();
        }

        /// <summary>
        /// Going back changes the current view too, so the bar is refreshed the same way.
        /// </summary>
        private void OnNavigationBack(IMessenger messenger)
        {
            OnNavigationChanged(messenger);
        }

        private void OnBeforeNavigationChanged(IMessenger messenger)
        {
            // BeforeNavigationChanged is raised only while the current view is documentation
            // finder, documentation search or trainings; other views pass silently.
            if (_navigator.CurrentView == NavigationTypeKey.DocumentationFinder ||
                _navigator.CurrentView == NavigationTypeKey.DocumentationSearch ||
                _navigator.CurrentView == NavigationTypeKey.Trainings)
            {
                _eventManager.InvokeHandlers("BeforeNavigationChanged", this);
            }
        }

        private void FillAvailableLanguages()
        {
            // Starts with exactly two entries: the localized name of the user's language mapped to
            // SelectedLanguage, and the localized all label mapped to All.
            _availableLanguagesDictionary = new Dictionary<string, DocumentLanguage>
                {
                    {("Language_Name_" + _userCurrentSettings.Language).Localize(), DocumentLanguage.SelectedLanguage},
                    {"Search_Condition_All".Localize(), DocumentLanguage.All},
                };

            // DefaultLanguage is chosen before English may be added, so Last is always the All
            // entry: Chinese builds default to the user's language, all others to All.
            DefaultLanguage = AppConstants.InChineseLanguage
                ? _availableLanguagesDictionary.First().Key
                : _availableLanguagesDictionary.Last().Key;

            //English option has to be added to the input in any case (to test it against document-DEs even if the language is not English)
            var englishLanguage = ("Language_Name_" + nameof(Languages.en)).Localize();
            // The language test is a substring check on the code; the key check keeps Add from
            // throwing on a duplicate name.
            if (!_userCurrentSettings.Language.Contains(nameof(Languages.en)) &&
                !_availableLanguagesDictionary.Keys.Contains(englishLanguage))
            {
                _availableLanguagesDictionary.Add(englishLanguage, DocumentLanguage.English);
            }
        }

        private void UpdateContent( )
        {
            // The list is replaced, not edited, so a list reference taken from Content earlier
            // keeps the old items.
            _content = _styleManager.GetItemTypes()
                .Select(itemType => new TopBarContent
                {
                    Style = _styleManager.GetStyleForItem(itemType),
                    Command = ResolveCommand(itemType),
                    ItemType = itemType
                }).ToList();
            
            _eventManager.InvokeHandlers("ContentChanged", this);
        }


        public DocumentLanguage GetLanguage(string selectedOption)
        {
            // A null choice means All; a name missing from the dictionary makes the indexer throw
            // KeyNotFoundException.
            return selectedOption == null ? DocumentLanguage.All : _availableLanguagesDictionary[selectedOption];
        }

        public void Refresh()
        {
            // Rebuilds from the current user settings, then tells listeners the language list
            // changed.
            FillAvailableLanguages();
            _eventManager.InvokeHandlers("LanguagesChanged", this);
        }

        public async Task ShowSearchViewAction()
        {
            // From eFinder results the bar returns to the documentation finder with an
            // empty-string parameter; from any other view it goes to documentation search with no
            // parameter. ClearSearchText is raised only after navigation completes.
            if (_navigator.CurrentView == NavigationTypeKey.EFinderResultsPage)
            {
                await _navigator.NavigateBackOrShow(NavigationTypeKey.DocumentationFinder, string.Empty);
            }
            else
            {
                await _navigator.NavigateBackOrShow(NavigationTypeKey.DocumentationSearch, null);
            }
            _eventManager.InvokeHandlers("ClearSearchText", this);
        }

        public async Task ShowPardotViewAction()
        {
            // The click is recorded in both tracking paths before the campaign URL opens in the
            // browser.
            GoogleAnalyticsGateway.TrackAction(Actions.HamburgerMenuItemSelected, "Campaign url: " + _campaignUrl);
            _trackingService.TrackEvent(EventsToTrack.PardotMenuEntryClicked.GetDescription());
            await _navigator.ShowBrowser(_campaignUrl, true);
        }

        public bool LoadCampaignUrl()
        {
            // The unit of work is disposed as soon as the lookup ends; with no campaign for the
            // language, _campaignUrl stays null and the shortcut is hidden.
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var toolItemRepository = new ToolItemRepository(unitOfWork, Device.RuntimePlatform);
                _campaignUrl = toolItemRepository.GetCampaignForCurrentLanguage()?.Url;
            }

            if (!String.IsNullOrEmpty(_campaignUrl) && _userCurrentSettings.IsPardotShortcutVisible)
            {
                IsPardotShortcutVisible = true;
            }
            else
            {
                IsPardotShortcutVisible = false;
            }
            return IsPardotShortcutVisible;
        }

        public bool GetCanDial()
        {
            // Dialing needs all three: a device that can dial, a country matching Countries.In,
            // and a runtime platform other than UWP.
            return _phoneService.CanDialNumber() && LocalizationUtil.CompareToString(Countries.In, _userCurrentSettings.Country) && Device.RuntimePlatform != "UWP";
        }

        private async void ShowDialNumberPopupAction()
        {
            var popoutContext = CreateDialNumberPopoutContext(_indiaPhoneNumber);
            await _popupManager.DisplayPopOut<DialNumberPopOutContext, Controls.PopOutMenu.InflationStrategies.FullscreenInflationStrategy>(popoutContext);
        }

        private DialNumberPopOutContext CreateDialNumberPopoutContext(string number)
        {
            // Close only dismisses; confirm receives the number string, which DialNumberAction
            // sanitizes with PhoneHelper, dials and then dismisses.
            var popOutContext = new DialNumberPopOutContext
            {
                CloseCommand = new DelegateCommand(DismissPopup),
                ConfirmCommand = new DelegateCommand<string>(DialNumberAction),
                PhoneNumber = number
            };
            return popOutContext;
        }

        private void InvokeContextMenuViewModelChanged(ViewModelBase old)
        {
            // Fires when either the new or the old content view model implements
            // IContextMenuViewModel; args carry the new one first, then the old, each null if it
            // lacks the interface. Switching from a page with a context menu to a plain page gives
            // (null, old).
            if (_contentViewModel is IContextMenuViewModel || old is IContextMenuViewModel)
            {
                _eventManager.InvokeHandlers(
                    "ContextMenuViewModelChanged", 
                    this,
                    new ContextMenuViewModelChangedArgs(_contentViewModel as IContextMenuViewModel, old as IContextMenuViewModel));
            }
        }

        private void DialNumberAction(string number)
        {
            var dialledNumber = PhoneHelper.SanitizeNumber(number);
            _phoneService.DialNumber(dialledNumber);
            DismissPopup();
        }

        private void DismissPopup()
        {
            _popupManager.CloseNotification();
        }

        public void MenuGoBackAction()
        {
            // Clears selection in the current content's context menu; does nothing when the
            // content has none.
            ContextMenuViewModel?.UnselectAllItems();
        }
    }
}
