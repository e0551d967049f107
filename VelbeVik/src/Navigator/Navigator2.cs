/*
 * Drives the app's screen navigation: a history stack of shown views, modal layers, sticky-header
 * containers whose content changes in place, application modes that replace the main page, and an
 * analytics trace of each screen. Navigator2 holds all shared state: the current history element,
 * the back stack, the sticky-header container, the mode, the busy and navigation-allowed flags and
 * one lock. It turns each public call into a fresh core from NavigatorCoreFactory, chosen by the
 * target key or by whether a sticky header or its modal is showing. The cores reach that state
 * through pass-through properties, so every core works on the same stack. Most operations run in
 * the same order: ask whether leaving is canceled, check busy, mark busy, notify the old view,
 * update the stack, build the new view, notify it, switch the page inside NavigationAction, then
 * mark idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Pages;
using VelbeVik.Pages.Base;
using VelbeVik.Pages.Browser;
using VelbeVik.Services.Document;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.ProgressReporter;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews;
using VelbeVik.SubViews.Application;
using VelbeVik.SubViews.BirdsEye;
using VelbeVik.SubViews.Documents;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Messaging;
using VelbeVik.VmServices.Portfolio;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using Autofac.Core;
using ContentView = VelbeVik.Base.GenericView.ContentView;
using PresentationMode = VelbeVik.Services.Portfolio.PresentationMode;


namespace VelbeVik.Navigator
{
    public class Navigator2: INavigator, IStickyHeaderNavigator
    {
        /// <summary>
        /// Cache of analytics screen names per navigation key, filled lazily by
        /// GetScreenNameForNavigationType. It is static, so all navigator instances share it, and
        /// it is guarded by locking on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<NavigationTypeKey, string> NavigationNames = new Dictionary<NavigationTypeKey, string>();

        /// <summary>
        /// Guards the back stack and the busy and navigation-allowed flags. The cores receive this
        /// same object as NavigationLock, so their locks and the navigator's own property getters
        /// exclude each other.
        /// </summary>
        private readonly object _navigationLock = new object();
        /// <summary>
        /// Lets only one ChangeApplicationMode run at a time. It is awaited asynchronously and
        /// released in a finally block, so a failing mode change does not block later ones.
        /// </summary>
        private readonly SemaphoreSlim _changeAppModeSemaphore = new SemaphoreSlim(1, 1);

        private readonly INavigationViewFactory _navigationViewFactory;
        private readonly INavigationElementService _navigationElementService;
        private readonly ICurrentNavigablePageHolder _currentNavigablePageHolder;
        private readonly IMessenger _messenger;
        /// <summary>
        /// The single history stack, with its modal stack and backup. Every core gets this same
        /// instance, so a push made by one core is seen by the next core created.
        /// </summary>
        private readonly BackstackManager _backstackManager;
        private readonly IUserCurrentSettings _userCurrentSettings;

        private IStickyHeaderContainer _stickyHeaderContainer;
        private readonly NavigatorCoreFactory _coreFactory;

        /// <summary>
        /// The container that was shown before the current one. The StickyHeaderContainer setter
        /// keeps it up to date, and HandleExitFromStickyHeader returns to it instead of leaving
        /// sticky-header mode.
        /// </summary>
        protected IStickyHeaderContainer LastStickyHeaderContainer;

        /// <summary>
        /// Services come from the resolver and the mode starts as Boot. A RefreshViews message
        /// rebuilds every view through a freshly created core.
        /// </summary>
        public Navigator2()
        {
            _navigationViewFactory = Resolver.Resolve<INavigationViewFactory>();
            _navigationElementService = Resolver.Resolve<INavigationElementService>();
            _messenger = Resolver.Resolve<IMessenger>();
            _userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();
            _currentNavigablePageHolder = Resolver.Resolve<ICurrentNavigablePageHolder>();

            _backstackManager = new BackstackManager();
            CurrentPresentationMode = PresentationMode.Boot;

            _coreFactory = new NavigatorCoreFactory(this);

            _messenger.Subscribe(this, MessageKeys.RefreshViews, m => RefreshAllViews());
        }

        /// <summary>
        /// The history element on screen now, made of a navigation element or model, a view and a
        /// key. Cores replace it as they navigate and push the old one onto the back stack when a
        /// push is allowed.
        /// </summary>
        private NavigationHistoryElement CurrentNavigationHistoryElement { get; set; }

        private IStickyHeaderContainer StickyHeaderContainer
        {
            get => _stickyHeaderContainer;
            // When one container replaces another, the old one becomes LastStickyHeaderContainer;
            // going back to that remembered one clears it instead. Example: A then B gives Last =
            // A, and setting A again gives Last = null. Setting null, or setting a container when
            // none was set, leaves Last unchanged.
            set
            {
                if (value != null && _stickyHeaderContainer != null)
                {
                    LastStickyHeaderContainer = value == LastStickyHeaderContainer ? null : _stickyHeaderContainer;
                }

                _stickyHeaderContainer = value;
            }
        }

        public PresentationMode CurrentPresentationMode { get; set; }

        private bool IsNavigationAllowed { get; set; }

        /// <summary>
        /// Needs a container plus either sticky-header content on screen, a modal open in the
        /// container, or a documents details view. CreateCore and the switch methods use this to
        /// decide whether the page shows the container or the bare view.
        /// </summary>
        private bool IsStickyHeaderMode => StickyHeaderContainer != null &&
                                          (CurrentNavigationHistoryElement?.View is IStickyHeaderContent
                                              || StickyHeaderContainer.IsShowingModal
                                              || CurrentNavigationHistoryElement?.View is DocumentsDetailsView);

        private bool IsStickyHeaderShowingModal => StickyHeaderContainer?.IsShowingModal ?? false;

        /// <summary>
        /// Clears the back stack, the current page and the current element, using a core chosen by
        /// the current state.
        /// </summary>
        public void Reset()
        {
            _coreFactory.CreateCore().Reset();
        }

        /// <summary>
        /// Initial while nothing has been shown yet.
        /// </summary>
        public NavigationTypeKey CurrentView => CurrentNavigationHistoryElement?.NavigationTypeKey ?? NavigationTypeKey.Initial;
        public bool IsInRoot
        {
            get
            {
                // Read under the navigation lock so that it does not race with cores pushing or
                // popping.
                lock (_navigationLock)
                {
                    return _backstackManager.IsEmpty;
                }
            }
        }

        public bool IsInSales => CurrentPresentationMode == PresentationMode.Sales;

        /// <summary>
        /// The same flag the cores set with Bussy and Idle. Setting it through SetIsBusy makes
        /// every CanNavigate check refuse until it is cleared again.
        /// </summary>
        public bool IsBusy { get; private set; }

        public bool IsInModal
        {
            get
            {
                lock (_navigationLock)
                {
                    return !_backstackManager.IsModalStackEmpty;
                }
            }
        }

        public bool InStickyHeader => IsStickyHeaderMode;

        public void SetIsBusy(bool isBusy)
        {
            IsBusy = isBusy;
        }

        public bool IsBackButtonPressHandled { get; set; }

        public IEnumerable<BreadcrumbPath> Path
        {
            get
            {
                // Sales mode shows no breadcrumbs.
                if (CurrentPresentationMode == PresentationMode.Sales)
                    return Enumerable.Empty<BreadcrumbPath>();

                // Any empty A-Z or bird's-eye element anywhere in history hides the whole
                // breadcrumb trail.
                var elements = _backstackManager.Elements.Any(e => e.NavigationTypeKey == NavigationTypeKey.EmptyAZView ||
                                                  e.NavigationTypeKey == NavigationTypeKey.EmptyBirdsEyeView) ?
                                                  new List<NavigationHistoryElement>() : _backstackManager.Elements.ToList();
                var list = new List<BreadcrumbPath>();

                // Null entries and views that are not ContentBase add no entry, so list positions
                // need not match back-stack positions. Each entry holds its view's path in
                // reversed order.
                foreach (var view in elements)
                {
                    if (view?.View is ContentBase contentBase)
                    {
                        list.Add(new BreadcrumbPath(Enumerable.Reverse(contentBase.Path)));
                    }
                }

                // remove current view, which is the last one on the stack
                if (list.Count > 0)
                {
                    list.RemoveAt(list.Count - 1);
                }

                // The last entry is dropped, then the order is reversed. Example: ContentBase
                // elements e1, e2, e3 in enumeration order give [e2, e1].
                list.Reverse();
                return list;
            }
        }

        /// <summary>
        /// True when the current view has any of the keys or any of them appears anywhere in the
        /// back stack. An empty key array gives false.
        /// </summary>
        public bool IsAnyKeyCurrentOrHistorical(params NavigationTypeKey[] navigationTypeKeys)
        {
            return navigationTypeKeys.Any(k => CurrentView == k) || navigationTypeKeys.Any(_backstackManager.Contains);
        }

        public async Task<bool> ChangeApplicationMode(PresentationMode mode)
        {
            // What's New is not a page of its own: the dashboard shows it first while it is unseen.
            mode = mode == PresentationMode.WhatsNew ? PresentationMode.Dashboard : mode;
            // Returns true even when the core returned early because the current view model
            // canceled leaving.
            await _coreFactory.CreateAppModeCore(mode).ChangeApplicationMode(mode);
            return true;
        }

        /// <summary>
        /// The core's setup is async void, so this returns a completed task at once. It does not
        /// wait for the page, the loading view or any network wait that follows.
        /// </summary>
        public Task SetUpInitialMode(PresentationMode mode)
        {
            mode = mode == PresentationMode.WhatsNew ? PresentationMode.Dashboard : mode;
            _coreFactory.CreateAppModeCore(mode).SetUpInitialMode(mode);
            return Task.FromResult(true);
        }

        public void RefreshAllViews()
        {
            _coreFactory.CreateCore().RefreshAllViews();
        }

        public async Task NavigateBack()
        {
            await NavigateBack(1);
        }

        /// <summary>
        /// Runs through the core for the current state. That core ignores counts below 1.
        /// </summary>
        public async Task NavigateBack(int viewCount)
        {
            await _coreFactory.CreateCore().NavigateBack(viewCount);
        }

        /// <summary>
        /// Goes back to the key when it sits in history at a position above 0; otherwise shows it
        /// as a new view. Example: a key at position 2 pops two views instead of building a new
        /// one.
        /// </summary>
        public async Task NavigateBackOrShow(NavigationTypeKey navigationTypeKey, object parameter = null)
        {
            var elementPosition = GetElementPositionInHistory(navigationTypeKey);
            if (elementPosition > 0)
            {
                await NavigateBack(elementPosition);
                return;
            }
            await ShowView(navigationTypeKey, parameter);
        }

        /// <summary>
        /// Uses the core for the current state, not one chosen by key.
        /// </summary>
        public async Task<bool> ShowView(NavigationElement navigationElement, bool forward = true)
        {
            await _coreFactory.CreateCore().ShowView(navigationElement, forward);
            return true;
        }

        public async Task<bool> ShowViewByContentId(string id)
        {
            await _coreFactory.CreateCore().ShowViewByContentId(id);
            return true;
        }

        /// <summary>
        /// Clearing the stack or restarting both show the key as a root, and the remaining flags
        /// are then not used. Otherwise the core is chosen by key, so sticky-header screens and the
        /// browser get their own cores.
        /// </summary>
        public async Task<bool> ShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null, bool forward = true, bool addToNavStack = true, bool forceSingleView = false, bool navigationFromSearchHeader = false, bool clearStack = false, bool forceRestart = false)
        {
            if (clearStack || forceRestart)
            {
                return await ShowRootView(navigationTypeKey, navigationParameter);
            }

            await _coreFactory.CreateCore(navigationTypeKey).ShowView(navigationTypeKey, navigationParameter, forward, addToNavStack, forceSingleView);
            return true;
        }

        public async Task<bool> ShowRootView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
        {
            await _coreFactory.CreateCore(navigationTypeKey).ShowRootView(navigationTypeKey, navigationParameter);
            return true;
        }

        /// <summary>
        /// The modal core allows only one modal level, so a second call while a modal is open does
        /// nothing.
        /// </summary>
        public async Task<bool> ShowModal(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
        {
            await _coreFactory.CreateModalCore().ShowModal(navigationTypeKey, navigationParameter);
            return true;
        }

        public async Task CloseModal()
        {
            await _coreFactory.CreateModalCore().CloseModal();
        }

        /// <summary>
        /// Handled by the browser core: on iOS, addresses starting with http open in the system
        /// browser instead of the in-app page.
        /// </summary>
        public async Task<bool> ShowBrowser(string address, bool shareAvailable = true)
        {
            await _coreFactory.CreateBrowserCore().ShowBrowser(address, shareAvailable);
            return true;
        }

        public async Task<bool> ShowDocument(DocumentItem item, bool isExternalDocument = false)
        {
            await _coreFactory.CreateBrowserCore().ShowDocument(item);
            return true;
        }

        public async Task<bool> ShowLocalFile(Guid guid)
        {
            await _coreFactory.CreateBrowserCore().ShowLocalFile(guid);
            return true;
        }

        public async Task GoBackToTheDashboard(bool switchView = true)
        {
            await _coreFactory.CreateCore().GoBackToTheDashboard(switchView);
        }

        public async Task<bool> NavigateBackBreadcrumb(int breadcrumbLevel)
        {
            // On the quick-access path, level 0 first goes back to the start of the trail. Path is
            // read again afterwards, so the rest of the method works on the shorter history.
            if (AppRuntimeSettings.IsQuicksAccessPath && breadcrumbLevel == 0)
            {
                await NavigateBack(Path.Count() - 1);
            }

            if (Path.Count() == 0)
                return true;

            // j counts folder views met on the way. Stepping i back after each one makes the loop
            // look at count non-folder elements. Example: Path has 3 entries, level 1, elements
            // [A, folder, B]: count is 2, the folder makes j 1, and 2 + 1 = 3 views are popped.
            int j = 0;
            for (int count = Path.Count() - breadcrumbLevel, i = 0; i < count; i++)
            {
                if (_backstackManager.Elements.ElementAt(i + j).View is PortfolioFolderView)
                {
                    j++;
                    i--;
                }
            }
            // When the level is not below Path.Count() the value is under 1, and the core's
            // NavigateBack ignores it.
            await NavigateBack(Path.Count() - breadcrumbLevel + j);

            return true;
        }

        public async Task ShowHamburgerMenu()
        {
            // Only DashboardPage supports hamburger
            if (!(_currentNavigablePageHolder.CurrentNavigablePage is DashboardPage page))
            {
                throw new InvalidOperationException("Only dashboard supports hamburger menu");
            }
            await page.ShowHamburgerMenu();
        }

        /// <summary>
        /// Null when no sticky header is showing.
        /// </summary>
        public string CurrentRootName => StickyHeaderContainer?.RootName;

        public NavigablePage CurrentNavigablePage => _currentNavigablePageHolder?.CurrentNavigablePage;

        /// <summary>
        /// Always uses the plain sticky-header core, whatever the container's modal state.
        /// </summary>
        public async Task ShowStickyHeaderContent(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
        {
            await _coreFactory.CreateStickyHeaderCore().ShowStickyHeaderContent(navigationTypeKey, navigationParameter);
        }

        public Task<object> CreateProductModel(NavigationElement product)
        {
            return _coreFactory.CreateStickyHeaderCore().CreateProductModel(product);
        }

        public async Task ShowModalInStickyHeader(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
        {
            await _coreFactory.CreateStickyHeaderModalCore().ShowModalInStickyHeader(navigationTypeKey, navigationParameter);
        }

        /// <summary>
        /// Always uses the sticky-header modal core.
        /// </summary>
        public void CloseModalInStickyHeader()
        {
            _coreFactory.CreateStickyHeaderModalCore().CloseModalInStickyHeader();
        }

        /// <summary>
        /// 0 means the key is absent. Callers treat 0 as nothing to go back to.
        /// </summary>
        private int GetElementPositionInHistory(NavigationTypeKey navigationTypeKey)
        {
            if (!_backstackManager.Contains(navigationTypeKey))
                return 0;

            return _backstackManager.ElementPosition(navigationTypeKey);
        }

        /// <summary>
        /// The tracking runs on a pool thread and this task completes when it is done. In a sticky
        /// header the container's navigation level name is appended, for example the screen name
        /// plus " Second". The content key is read from the parameter's ContentKey property by the
        /// helper.
        /// </summary>
        private async Task TraceNavigationToAnalyticsAsync(NavigationTypeKey navigationTypeKey, object navigationParameter)
        {
            await Task.Run(() =>
            {
                var screenName = GetScreenNameForNavigationType(navigationTypeKey);
                if (InStickyHeader)
                {
                    screenName += $" {StickyHeaderContainer?.CurrentNavigationLevel}";
                }

                GoogleAnalyticsGateway.TrackScreen(screenName, GoogleAnalyticsHelper.GetPropertyValue(navigationParameter, "ContentKey"));
            });
        }

        /// <summary>
        /// Used for screens that have no key, such as the browser and documents. No content key is
        /// sent.
        /// </summary>
        private async Task TraceNavigationToAnalyticsAsync(string screenName)
        {
            await Task.Run(() =>
            {
                GoogleAnalyticsGateway.TrackScreen(screenName, "");
            });
        }

        /// <summary>
        /// Names the screen by the element's content type and sends its content key, or an empty
        /// key when the element has no content item.
        /// </summary>
        private async Task TraceNavigationToAnalyticsAsync(NavigationElement navigationElement)
        {
            await Task.Run(() =>
            {
                var screenName = GetScreenNameForNavigationElement(navigationElement);
                var contentKey = navigationElement.ContentItem != null ? navigationElement.ContentItem.Key : string.Empty;
                GoogleAnalyticsGateway.TrackScreen(screenName, contentKey);
            });
        }

        /// <summary>
        /// The name comes from the EnumDescriptionAttribute on the enum field of the same name,
        /// found by reflection. "Other View" is used when that field has no such attribute.
        /// </summary>
        private static string GetScreenNameForNavigationType(NavigationTypeKey navigationType)
        {
            string screenName;
            lock (NavigationNames)
            {
                if (NavigationNames.TryGetValue(navigationType, out screenName))
                {
                    return screenName;
                }
            }

            var description = navigationType.GetType().GetRuntimeField(navigationType.ToString()).GetCustomAttribute<EnumDescriptionAttribute>();
            screenName = description != null ? description.Name : "Other View";

            // Cache of screen names. The dictionary is static and this method runs inside Task.Run,
            // so it is read and written under a lock; concurrent first lookups of the same key
            // store the same name.
            lock (NavigationNames)
            {
                NavigationNames[navigationType] = screenName;
            }
            return screenName;
        }

        /// <summary>
        /// A null content item matches no case and gives "Other View", as does any content type not
        /// listed here.
        /// </summary>
        private static string GetScreenNameForNavigationElement(NavigationElement navigationElement)
        {
            var screenName = "Other View";
            switch (navigationElement.ContentItem?.Type)
            {
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ProductDetail:
                    screenName = "Product Detail View";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ProductFamily:
                    screenName = "Product Family View";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ProductLine:
                    screenName = "Product Line View";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ProductList:
                    screenName = "Product List View";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Dashboard:
                    screenName = "Dashboard View";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Business:
                    screenName = "Business View";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.AtoZ:
                    screenName = "AtoZ View";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Document:
                    screenName = "Document View";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Application:
                    screenName = "Application";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.InstallBase:
                    screenName = "Install Base";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ServiceOffering:
                    screenName = "Service Offering";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.OtherNavigation:
                    screenName = "Other Navigation";
                    break;
                case DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.LifecycleManagementFamily:
                    screenName = "Lifecycle Management Family";
                    break;
            }
            return screenName;
        }

        /// <summary>
        /// Builds a new core on every call. Apart from the services they resolve, cores keep
        /// nothing of their own, so nothing carries over from one call to the next.
        /// </summary>
        private class NavigatorCoreFactory
        {
            private readonly Navigator2 _navigator;

            public NavigatorCoreFactory(Navigator2 navigator)
            {
                this._navigator = navigator;
            }

            /// <summary>
            /// The modal check must come first: a showing modal already makes IsStickyHeaderMode
            /// true, so in the other order the modal core would never be chosen.
            /// </summary>
            public NavigatorCore CreateCore()
            {
                if (_navigator.IsStickyHeaderShowingModal)
                    return new StickyHeaderModalCore(_navigator);

                if (_navigator.IsStickyHeaderMode)
                    return new StickyHeaderNavigatorCore(_navigator);

                return new NavigatorCore(_navigator);
            }

            /// <summary>
            /// The keys of these sticky-header screens (their roots, menu entries and tiles) get
            /// cores that put the sticky header in place for their content, and the Browser key
            /// the browser's core. All other keys fall back to choosing by the current mode.
            /// </summary>
            public NavigatorCore CreateCore(NavigationTypeKey navigationTypeKey)
            {
                // The key is first mapped to its factory key, so several keys for one screen reach
                // the same core.
                switch (VelbeVik.Navigator.NavigationViewFactory.ToFactoryKey(navigationTypeKey))
                {
                    case NavigationTypeKey.MyServicesStickyHeaderView:
                        return new MyServicesCore(_navigator);

                    case NavigationTypeKey.NewsOverviewStickyHeaderView:
                        return new NewsOverviewCore(_navigator);

                    case NavigationTypeKey.NotificationsOverviewStickyHeaderView:
                        return new NotificationsOverviewCore(_navigator);
                    case NavigationTypeKey.AdHocEventView:
                        return new AdHocEventCore(_navigator);
                    case NavigationTypeKey.MyIndustryStickyHeaderView:
                    case NavigationTypeKey.OfferingStickyHeaderView:
                        return new MyIndustryMyProductCore(_navigator);
                    case NavigationTypeKey.Browser:
                        return CreateBrowserCore();
                    default:
                        return CreateCore();
                }
            }

            public StickyHeaderNavigatorCore CreateStickyHeaderCore()
            {
                return new StickyHeaderNavigatorCore(_navigator);
            }

            public StickyHeaderModalCore CreateStickyHeaderModalCore()
            {
                return new StickyHeaderModalCore(_navigator);
            }

            public BrowserCore CreateBrowserCore()
            {
                return new BrowserCore(_navigator);
            }

            public NavigatorModalCore CreateModalCore()
            {
                return new NavigatorModalCore(_navigator);
            }

            public AppModeCore CreateAppModeCore(PresentationMode mode)
            {
                return new AppModeCore(_navigator);
            }
        }

        /// <summary>
        /// Replaces the app's main page when the presentation mode is first set or later changed.
        /// It also restores or backs up the history when moving between Sales and the dashboard.
        /// </summary>
        private class AppModeCore : NavigatorCore
        {
            /// <summary>
            /// Resolved in the constructor, and again in ChangeApplicationMode if still null. Its
            /// Paused flag decides whether history is backed up or restored.
            /// </summary>
            private IPresentationService _presentationService;
            private readonly ITitleBarColorService _titleBarService;

            public AppModeCore(Navigator2 navigator) : base(navigator)
            {
                _presentationService = Resolver.Resolve<IPresentationService>();
                _titleBarService = Resolver.Resolve<ITitleBarColorService>();
            }

            /// <summary>
            /// async void: the caller gets no task, and everything after the first incomplete await
            /// runs later, including the network wait and the update check. A mode with no case
            /// leaves page or view model null and ends in the ArgumentNullException below.
            /// </summary>
            public async void SetUpInitialMode(PresentationMode mode)
            {
                SetUpThreadCultureInfo();

                ViewModelBase viewModel = null;
                AppConstants.Refresh();
                NavigablePage page = null;

                switch (mode)
                {
                    case PresentationMode.Boot:
                        page = Resolver.Resolve<InitialLoadPage>();
                        viewModel = Resolver.Resolve<InitialLoadPageModel>();
                        break;
                    case PresentationMode.Dashboard:
                    case PresentationMode.Loading:
                    case PresentationMode.OnlineLoadingRemote:
                    case PresentationMode.OnlineLoadingHelios:
                        {
                            page = Resolver.Resolve<DashboardPage>();
                            // Cleared here and set again only after the page has become the main
                            // page, so the page gets its view model once it is shown.
                            page.BindingContext = null;
                            viewModel = Resolver.Resolve<DashboardPageViewModel>();
                            if (viewModel is DashboardPageViewModel dashboardPageViewModel)
                            {
                                 dashboardPageViewModel.CleanupTemporaryFiles = true;
                            }
                        }
                        break;
                    case PresentationMode.Sales:
                        page = Resolver.Resolve<SalesPage>();
                        page.BindingContext = null;
                        viewModel = Resolver.Resolve<SalesPageViewModel>();
                        break;
                    case PresentationMode.Exception:
                        page = Resolver.Resolve<ExceptionPage>();
                        viewModel = Resolver.Resolve<ExceptionPageModel>();
                        break;
                    case PresentationMode.DataUpdateAfterUpdate:
                        page = Resolver.Resolve<AfterAppUpdateDataUpdatePage>();
                        viewModel = Resolver.Resolve<AfterAppUpdateDataUpdatePageModel>();
                        break;
                    default:
                        break;
                }

                if (page == null || viewModel == null)
                {
                    throw new ArgumentNullException(nameof(mode), "Cannot resolve Start Page");
                }

                // The page holder changes before messenger subscriptions are dropped and before
                // the page becomes MainPage. Cores reach the page only through the holder.
                SetCurrentNavigablePageHolder(page);
                // Drops every messenger subscription before the new page and its view model are
                // bound.
                VelbeVik.Utilities.Messaging.Messenger._unsubscribeAll();

                IsNavigationAllowed = true;
                _titleBarService.SwitchToDefaultColor();

                var navPage = new CustomNavigationPage(page)
                {
                    BarTextColor = Colors.SelectedBaseTextColor()
                };
                Application.Current.MainPage = navPage;
                CurrentPresentationMode = mode;

                page.BindingContext = viewModel;

                // Loading shows the initial load view inside the dashboard page.
                if (mode == PresentationMode.Loading)
                {
                    await ShowView(NavigationTypeKey.InitialLoadView);
                }

                // OnlineLoadingRemote waits for a connection, shows the notification kept on App,
                // and then reports Dashboard as the mode.
                if (mode == PresentationMode.OnlineLoadingRemote)
                {
                    //wait for network manager to recover connection
                    while (!Resolver.Resolve<INetworkManager>().IsConnected)
                    {
                        Thread.Sleep(100); /* Rough value for RTT for now */
                    }

                    Resolver.Resolve<IPopupManager>().DisplayNotification(App.Notification.Title,
                        App.Notification.Message, App.Notification.UrlTitle, App.Notification.UrlLink,
                        App.Notification.Products);
                    CurrentPresentationMode = PresentationMode.Dashboard;
                }

                // OnlineLoadingHelios checks for content or document updates unless an update is
                // already running. If there are any, the update view becomes the root and receives
                // the update data; if not, a no-update alert is shown. The progress reporter is on
                // only around the refresh.
                if (mode == PresentationMode.OnlineLoadingHelios)
                {
                    var updateService = Resolver.Resolve<IUpdateService>();
                    if (!updateService.IsDuringUpdate)
                    {
                        Resolver.Resolve<IProgressReporterService>().Enable();
                        await updateService.RefreshContentAvailableDataAsync();
                        ContentAvailableData contentAvailableData = updateService.ContentAvailableData;
                        Resolver.Resolve<IProgressReporterService>().Disable();
                        if ((contentAvailableData.ContentUpdateAvailable) 
                            || (contentAvailableData.DocumentUpdates.Any()))
                        {
                            await ShowRootView(VelbeVik.Services.Navigation.NavigationTypeKey.AppUpdateView, contentAvailableData);
                        }
                        else
                        {
                            await Resolver.Resolve<IPopupManager>().DisplayAlert(App.Notification.Title, "Notification_Application_No_Need_to_Update".Localize(), "OK");
                        }
                    }
                }

            }

            /// <summary>
            /// Inside a sticky header, going back only replaces the container's content with the
            /// restored view; the page itself is not switched.
            /// </summary>
            protected override async Task SwitchViewBack()
            {
                if(StickyHeaderContainer == null)
                {
                    await base.SwitchViewBack();
                    return;
                }

                StickyHeaderContainer?.UpdateContentView(CurrentNavigationHistoryElement.View);
            }

            /// <summary>
            /// The culture from the user's settings becomes the default for new threads. Any
            /// failure while reading or setting it is ignored, and the current culture stays.
            /// </summary>
            private void SetUpThreadCultureInfo()
            {
                try
                {
                    var culture = Navigator._userCurrentSettings.CultureInfo;
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
                }
                catch (Exception)
                {
                    //nothing to do here
                }
            }

            /// <summary>
            /// Order matters. Cancellation is asked before waiting on the semaphore. The current
            /// element is pushed so that a Sales backup includes it. The old page is cleaned, and
            /// only then is the new page built and placed.
            /// </summary>
            public async Task ChangeApplicationMode(PresentationMode mode)
            {
                if(await CheckIfNavigationIsCanceled())
                {
                    return;
                }

                await Navigator._changeAppModeSemaphore.WaitAsync();
                try
                {
                    SetUpThreadCultureInfo();

                    ViewModelBase viewModel = null;
                    bool restoreNavigationStack = false;
                    // The shown element goes onto the stack and is then cleared, so a backup made
                    // below holds the whole history.
                    lock (NavigationLock)
                    {
                        BackstackManager.Push(CurrentNavigationHistoryElement);
                    }
                    CallOnViewDisappearing();
                    ClearCurrentNavigationHistoryElement();

                    bool navigationBackupCreated = false;

                    CurrentNavigablePageHolder.CurrentNavigablePage.DismissPopOut();
                    AppConstants.Refresh();
                    CleanCurrentPage();
                    NavigablePage page = null;

                    if (_presentationService == null)
                    {
                        _presentationService = Resolver.Resolve<IPresentationService>();
                    }

                    switch (mode)
                    {
                        case PresentationMode.Boot:
                            page = Resolver.Resolve<InitialLoadPage>();
                            viewModel = Resolver.Resolve<InitialLoadPageModel>();
                            break;
                        case PresentationMode.Dashboard:
                        case PresentationMode.Loading:
                            // While the presentation service is paused, no backup is restored or
                            // made, and history is cleared as for the other modes.
                            if (!_presentationService.Paused)
                            {
                                restoreNavigationStack = RestoreNavigationStackFromBackup();
                            }
                            page = Resolver.Resolve<DashboardPage>();
                            page.BindingContext = null;
                            viewModel = Resolver.Resolve<DashboardPageViewModel>();
                            break;
                        case PresentationMode.Sales:
                            if (!_presentationService.Paused)
                            {
                                // Entering Sales saves the history so that leaving Sales can
                                // restore it.
                                CreateBackStackBackup();
                                navigationBackupCreated = true;
                            }
                            page = Resolver.Resolve<SalesPage>();
                            page.BindingContext = null;
                            viewModel = Resolver.Resolve<SalesPageViewModel>();
                            break;
                        case PresentationMode.Exception:
                            page = Resolver.Resolve<ExceptionPage>();
                            viewModel = Resolver.Resolve<ExceptionPageModel>();
                            break;
                        case PresentationMode.DataUpdateAfterUpdate:
                            page = Resolver.Resolve<AfterAppUpdateDataUpdatePage>();
                            viewModel = Resolver.Resolve<AfterAppUpdateDataUpdatePageModel>();
                            break;
                        default:
                            break;
                    }

                    // When no backup was made here: coming back from an unpaused Sales run makes
                    // the top stacked element current; any other change pops history to the
                    // dashboard.
                    if (!navigationBackupCreated)
                    {

                        if (CurrentPresentationMode == PresentationMode.Sales &&
                            !Resolver.Resolve<IPresentationService>().Paused)
                        {
                        //there are cases when we have a sticky header in stack, but we want to restore a view without a sticky header
                        //we need to clear StickyHeader container otherwise it will be shown when view initialize
                            ClearStickyHeaderContainer();

                            // Peek leaves the element on the stack; ChangeViewBack pops it later
                            // when the restored history is shown.
                            lock(NavigationLock) CurrentNavigationHistoryElement = BackstackManager.Peek();
                        }
                        else
                        {
                            PopUpToDashboard();
                        }                        
                    }

                    // Without a restored history, everything is cleared. With one, the page is
                    // told not to run its view-ready step, because ChangeViewBack below shows the
                    // restored view.
                    if (!restoreNavigationStack)
                    {
                        ClearBackStack();
                        ClearCurrentNavigationHistoryElement();
                    }
                    else
                    {
                        page.SuppressOnViewReady();
                    }

                    if (page == null || viewModel == null)
                    {
                        throw new ArgumentNullException(nameof(mode), "Cannot resolve Start Page");
                    }

                    SetCurrentNavigablePageHolder(page);
                    VelbeVik.Utilities.Messaging.Messenger._unsubscribeAll();

                    IsNavigationAllowed = true;
                    CurrentPresentationMode = mode;

                    page.BindingContext = viewModel;                

                    // Rebuilds all restored views. If the top restored element is sticky-header
                    // content, the page gets the container as its start view. Then that element is
                    // popped and switched to.
                    if(restoreNavigationStack)
                    {
                        RefreshAllViews();
                        if (BackstackManager.Count > 0 && BackstackManager.Peek().View is IStickyHeaderContent && StickyHeaderContainer != null)
                        {
                            CurrentNavigablePageHolder.CurrentNavigablePage.SetStartView((ContentView)StickyHeaderContainer);
                        }

                        await ChangeViewBack();
                    }

                    var navPage = Application.Current.MainPage as NavigationPage;
                    if (navPage == null)
                    {
                        //lets be save here than sorry..
                        CustomNavigationPage newPage = new CustomNavigationPage(page);
                        Application.Current.MainPage = newPage;
                    }
                    else
                    {
                        //If we created a backup, we do not what to push the navigation stack through all the pages
                        if(navigationBackupCreated)
                        {
                            // Pushing keeps the old pages underneath the Sales page.
                            await navPage.PushAsync(page, false);
                        }
                        else
                        {
                            //using InsertPageBefore instead of PushAsync fixes flickering when transitioning pages
                            //at the cost of a few milliseconds
                            int currentStackSize = navPage.Navigation.NavigationStack.Count;

                            // The count is taken before the insert, so the loop pops exactly the
                            // old pages. Example: two old pages, the insert makes three, and two
                            // pops leave only the new page.
                            navPage.Navigation.InsertPageBefore(page, navPage.Navigation.NavigationStack.First());
                            while (currentStackSize > 0)
                            {
                                await navPage.PopAsync(animated: false);
                                currentStackSize--;
                            }
                        }                        
                    }

                    if (mode == PresentationMode.Loading)
                    {
                        await ShowView(NavigationTypeKey.InitialLoadView);
                    }
                }
                finally
                {
                    Navigator._changeAppModeSemaphore.Release();
                }
            }

            /// <summary>
            /// The result decides whether the restored history is kept and shown, or cleared.
            /// </summary>
            private bool RestoreNavigationStackFromBackup()
            {
                lock (NavigationLock)
                {
                    return BackstackManager.RestoreFromBackup();
                }
            }

            private void CreateBackStackBackup()
            {
                lock (NavigationLock)
                {
                    BackstackManager.CreateBackup();
                }
            }

            private void ClearBackStack()
            {
                lock (NavigationLock)
                {
                    BackstackManager.Clear();
                }
            }

            private void SetCurrentNavigablePageHolder(NavigablePage navigablePage)
            {
                CurrentNavigablePageHolder.ChangeCurrentNavigablePage(navigablePage);
            }
        }

        /// <summary>
        /// Opens web addresses, documents and local files as modal pages over the current page.
        /// Each modal push records the current element on the modal stack.
        /// </summary>
        private class BrowserCore : NavigatorCore
        {
            private readonly IPopupManager _popupManager;

            public BrowserCore(Navigator2 navigator) : base(navigator)
            {
                _popupManager = Resolver.Resolve<IPopupManager>();
            }

            /// <summary>
            /// The Browser key's root is the browser at the address given; a link tile gives none
            /// and opens its URL through ShowBrowser itself.
            /// </summary>
            public override Task ShowRootView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                return ShowBrowser(navigationParameter as string);
            }

            /// <summary>
            /// Does not check the busy flag; a null address does nothing. On iOS, addresses
            /// starting with http open outside the app. When offline, an alert is shown and no page
            /// is pushed.
            /// </summary>
            public async Task ShowBrowser(string address, bool openInExternalBrowserAvailable = true)
            {
                if (address == null)
                    return;
                if ((Device.RuntimePlatform == "iOS") && (address.StartsWith("http")))
                {
                    Device.OpenUri(new Uri(address));
                }
                else
                {
                    if (Resolver.Resolve<INetworkManager>().IsConnected)
                    {
                        await Trace("In App Browser View");

                        await NavigationAction(async () =>
                        {
                            var page = new BrowserPage();
                            var vm = Resolver.Resolve<BrowserPageViewModel>();
                            vm.OpenInExternalAvailable = openInExternalBrowserAvailable;
                            page.BindingContext = vm;
                            await PushModal(page);
                            // The address is set only after the page is pushed, trimmed of
                            // surrounding spaces.
                            vm.Address = address.Trim();
                        });
                    }
                    else
                    {
                        await _popupManager.DisplayAlert("MessageBox_NotOnlineTitle".Localize(),
                            "MessageBox_NotOnlineContent".Localize(), "MessageBox_NotOnlineOkButton".Localize());
                    }
                }
            }

            /// <summary>
            /// Busy for the whole operation, and idle again even when showing the file throws.
            /// </summary>
            public async Task ShowDocument(DocumentItem item)
            {
                if (!CanNavigate())
                    return;

                Bussy();
                try
                {
                    var vm = await CreateMediaVm();
                    if (vm != null)
                    {
                        RaiseBeforeEvent();
                        await Trace("Show Document: " + item.DravevioDocumentId);
                        await vm.ShowFile(item, false);
                    }
                }
                finally
                {
                    Idle();
                }
            }

            public async Task ShowLocalFile(Guid guid)
            {
                if (!CanNavigate())
                    return;

                Bussy();
                try
                {
                    var vm = await CreateMediaVm();
                    if (vm != null)
                    {
                        RaiseBeforeEvent();
                        await Trace($"Show Personal Document: {guid}");
                        vm.ShowFile(guid);
                    }
                }
                finally
                {
                    Idle();
                }
            }

            /// <summary>
            /// Pushes an empty media page bound to the view model, then returns that view model for
            /// the caller to load a file into.
            /// </summary>
            private async Task<MediaViewModel> CreateMediaVm()
            {
                var vm = Resolver.Resolve<MediaViewModel>();
                var mediaPage = new MediaPage();
                await NavigationAction(async () =>
                {
                    mediaPage.BindingContext = vm;
                    await PushModal(mediaPage);
                });
                return vm;
            }
        }

        /// <summary>
        /// Sticky-header core for the industry and offering screens. The base builds the root
        /// container, and the content view for the key is placed inside it.
        /// </summary>
        private class MyIndustryMyProductCore : StickyHeaderNavigatorCore
        {
            public MyIndustryMyProductCore(Navigator2 navigator) : base(navigator)
            {
            }

            protected override async Task PrepareShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                await base.PrepareShowView(navigationTypeKey, navigationParameter);

                // The base prepare step has made the container view current; it is cast back here
                // to reach its content.
                var stickyHeaderView = (IStickyHeaderContainer)CurrentNavigationHistoryElement.View;
                var navElement = CurrentNavigationHistoryElement.NavigationElement;
                var stickyHeaderViewModel = stickyHeaderView.CurrentView.BindingContext as StickyHeaderViewModelBase;

                var stickyHeaderContentViewKey = GetStickyHeaderContentViewKey(navigationTypeKey);
                // The root's navigation element is passed on to the content, or true when it has
                // none.
                var content = await NavigationViewFactory.GenerateViewWithDataFor(stickyHeaderContentViewKey, stickyHeaderViewModel?.GetNavigationElement() ?? true);
                await stickyHeaderView.SetContentView(content, false);

                // The new history element keeps the root's navigation element but takes the
                // content view and the content key, so a refresh regenerates the content view by
                // its own key.
                StickyHeaderContainer = stickyHeaderView;
                CurrentNavigationHistoryElement = new NavigationHistoryElement(navElement, content, stickyHeaderContentViewKey);
            }

            /// <summary>
            /// The exact root keys are checked before the factory-key mapping, so grid and list
            /// roots get their own views. Any other key throws InvalidOperationException.
            /// </summary>
            private NavigationTypeKey GetStickyHeaderContentViewKey(NavigationTypeKey navigationTypeKey)
            {
                if (navigationTypeKey == NavigationTypeKey.MyIndustryGridRoot)
                    return NavigationTypeKey.MyIndustryGridView;
                else if (navigationTypeKey == NavigationTypeKey.MyIndustryListRoot)
                    return NavigationTypeKey.MyIndustryListView;
                else if (VelbeVik.Navigator.NavigationViewFactory.ToFactoryKey(navigationTypeKey) == NavigationTypeKey.MyIndustryStickyHeaderView)
                    return NavigationTypeKey.MyIndustryContent;
                else if (VelbeVik.Navigator.NavigationViewFactory.ToFactoryKey(navigationTypeKey) == NavigationTypeKey.OfferingStickyHeaderView)
                    return NavigationTypeKey.OfferingContent;
                else
                    throw new InvalidOperationException($"Unsupported NavigationTypeKey {navigationTypeKey}");
            }
        }

        /// <summary>
        /// Base core: root, element and key navigation, going back, refreshing, and the helpers the
        /// other cores build on. Subclasses change how a view is prepared, switched to and switched
        /// back.
        /// </summary>
        private class NavigatorCore
        {
            protected readonly INavigationViewFactory NavigationViewFactory;
            protected readonly INavigationElementService NavigationElementService;
            protected readonly ICurrentNavigablePageHolder CurrentNavigablePageHolder;
            protected readonly IMessenger Messenger;
            protected readonly BackstackManager BackstackManager;
            protected readonly Navigator2 Navigator;
            /// <summary>
            /// This is the navigator's lock object, not a new one, so all cores and the navigator
            /// exclude each other.
            /// </summary>
            protected readonly object NavigationLock;

            public NavigatorCore(Navigator2 navigator)
            {
                this.Navigator = navigator;
                this.NavigationViewFactory = navigator._navigationViewFactory;
                this.NavigationElementService = navigator._navigationElementService;
                this.CurrentNavigablePageHolder = navigator._currentNavigablePageHolder;
                this.Messenger = navigator._messenger;
                this.BackstackManager = navigator._backstackManager;
                this.NavigationLock = navigator._navigationLock;
            }

            /// <summary>
            /// These properties pass straight through to the navigator, so any change a core makes
            /// is the navigator's state.
            /// </summary>
            protected NavigationHistoryElement CurrentNavigationHistoryElement
            {
                get => Navigator.CurrentNavigationHistoryElement;
                set => Navigator.CurrentNavigationHistoryElement = value;
            }

            protected IStickyHeaderContainer StickyHeaderContainer
            {
                get => Navigator.StickyHeaderContainer;
                set => Navigator.StickyHeaderContainer = value;
            }

            protected PresentationMode CurrentPresentationMode
            {
                get => Navigator.CurrentPresentationMode;
                set => Navigator.CurrentPresentationMode = value;
            }

            protected bool IsNavigationAllowed
            {
                get => Navigator.IsNavigationAllowed;
                set => Navigator.IsNavigationAllowed = value;
            }

            protected bool IsBusy
            {
                get => Navigator.IsBusy;
                set => Navigator.IsBusy = value;
            }

            protected bool IsStickyHeaderMode => Navigator.IsStickyHeaderMode;

            protected bool IsStickyHeaderShowingModal => Navigator.IsStickyHeaderShowingModal;

            protected NavigationTypeKey CurrentViewTypeKey => Navigator.CurrentView;

            protected NavigablePage CurrentNavigablePage => CurrentNavigablePageHolder.CurrentNavigablePage;

            /// <summary>
            /// Leaves one element in the back stack: all but the first are popped and told they
            /// were removed, and the current element is pushed only if the stack was empty.
            /// Example: three stacked elements plus current Z pops two, and Z is not kept; an empty
            /// stack plus Z keeps Z as its only element. The container is cleared, so the root
            /// starts outside any sticky header.
            /// </summary>
            public virtual async Task ShowRootView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                if (await CheckIfNavigationIsCanceled())
                {
                    return;
                }
                try
                {
                    // Showing the root that is already on screen does nothing.
                    if (!CanNavigate(() => CurrentViewTypeKey == navigationTypeKey))
                        return;

                    Bussy();
                    await Trace(navigationTypeKey);

                    CallOnViewDisappearing();

                    RemoveAllButFirstFromStack();
                    PushToBackStack(() => BackstackManager.IsEmpty);
                    ClearStickyHeaderContainer();

                    await PrepareShowView(navigationTypeKey, navigationParameter);

                    CallOnViewAppearing();
                    await SwitchViewAction(forward: true);
                }
                finally
                {
                    Idle();
                }
            }

            /// <summary>
            /// If the element's top ancestor maps to a root key, that root is shown first and,
            /// inside a sticky header, the container moves straight to the element. Otherwise the
            /// element is shown as a new view over the current one.
            /// </summary>
            public async Task ShowView(NavigationElement navigationElement, bool forward = true)
            {
                if (await CheckIfNavigationIsCanceled())
                {
                    return;
                }
                // The element that the push below put on the stack; null until then, or when there
                // was no current element to push.
                NavigationHistoryElement pushedElement = null;
                try
                {
                    if (!CanNavigate())
                        return;

                    var navigatedByBreadcrumbs = false;
                    var ancestor = navigationElement.Parent;
                    var pathList = new List<NavigationElement>() { navigationElement };

                    // Collects the element and every ancestor that still has a parent; the
                    // parentless ancestor is the root. Example: E under P under R gives [E, P],
                    // with R as the root.
                    while (ancestor != null)
                    {
                        if (ancestor.Parent != null)
                        {
                            pathList.Add(ancestor);
                            ancestor = ancestor.Parent;
                            continue;
                        }

                        // The root is shown through the navigator, which picks its own core. Busy
                        // is set only after this, so the nested call is not refused by
                        // CanNavigate. A failed root lookup or show is ignored, and the element is
                        // then shown normally.
                        try
                        {
                            var navigationKey = RootElementNames.ToNavigationTypeKey(ancestor.ContentKey);
                            await Navigator.ShowView(navigationKey);
                            navigatedByBreadcrumbs = true;
                        }
                        catch (Exception)
                        {
                            //Fail silently 
                            navigatedByBreadcrumbs = false;
                        }
                        break;
                    }

                    if (navigatedByBreadcrumbs && Navigator.InStickyHeader && pathList.Any())
                    {
                        // Reversed into root-first order, and its count becomes the level.
                        // Example: [E, P] becomes [P, E], level 2, and the container navigates to
                        // E without animation. The method returns here without pushing history.
                        pathList.Reverse();
                        var navigationLevel = (NavigationLevel)pathList.Count;
                        if(StickyHeaderContainer != null) await StickyHeaderContainer.NavigateWithoutAnimations(
                                pathList.Last(), navigationLevel);

                        return;
                    }

                    Bussy();
                    await Trace(navigationElement);

                    CallOnViewDisappearing();

                    // Skipped when there is no current element. pushedElement then stays null, so
                    // the catch below undoes nothing.
                    PushToBackStack(() => true);
                    pushedElement = CurrentNavigationHistoryElement;
                    // A product line is retyped first, so GetViewType picks the list view when its
                    // subitems are details. A content type with no view throws here after the
                    // push, and the catch undoes that push.
                    SetNavigationElementForProductLine(navigationElement);
                    navigationElement.ViewType = GetViewType(navigationElement.ContentItem.Type);
                    // The Initial key marks elements built from content; a refresh rebuilds them
                    // from the element alone.
                    CurrentNavigationHistoryElement = new NavigationHistoryElement(navigationElement, null, NavigationTypeKey.Initial);

                    var newView = await NavigationViewFactory.GenerateViewWithDataFor(navigationElement);
                    CurrentNavigationHistoryElement.View = newView;

                    CallOnViewAppearing();
                    await NavigationAction(async () =>
                    {
                        await SwitchView(newView, forward);
                    });
                }
                catch (Exception)
                {
                    lock (NavigationLock)
                    {
                        // Undoes the push: the element that was current before it is popped and
                        // is current again.
                        if (pushedElement != null)
                        {
                            CurrentNavigationHistoryElement = BackstackManager.Pop();
                            CallOnViewAppearing();
                        }
                    }

                    throw;
                }
                finally
                {
                    Idle();
                }
            }


            /// <summary>
            /// A request for the same key is ignored when it carries no parameter or
            /// forceSingleView is set; with a parameter the view is rebuilt. Not adding to the
            /// stack also leaves the current sticky header and drops its history.
            /// </summary>
            public virtual async Task ShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null, bool forward = true, bool addToNavStack = true, bool forceSingleView = false, bool navigationFromSearchHeader = false)
            {
                if (await CheckIfNavigationIsCanceled())
                {
                    return;
                }
                try
                {
                    if (!CanNavigate(() => CurrentViewTypeKey == navigationTypeKey && (navigationParameter == null || forceSingleView)))
                        return;

                    Bussy();
                    await Trace(navigationTypeKey);

                    CallOnViewDisappearing();

                    if (!addToNavStack && StickyHeaderContainer != null)
                    {
                        CleanupStickyHeaderBackstack();
                        ClearStickyHeaderContainer();
                    }

                    // Pushing needs addToNavStack and CanBePushed. The condition is evaluated
                    // under the lock together with the null check.
                    PushToBackStack(() => addToNavStack && CanBePushed(navigationTypeKey, navigationFromSearchHeader));

                    await PrepareShowView(navigationTypeKey, navigationParameter);

                    CallOnViewAppearing();
                    await SwitchViewAction(forward);
                }
                finally
                {
                    Idle();
                }
            }

            public async Task ShowViewByContentId(string cid)
            {
                var element = NavigationElementService.Get(cid);
                await this.ShowView(element);
            }

            protected virtual NavigationElement CreateNavigationElement(NavigationTypeKey navigationTypeKey)
            {
                // The My Business tile and menu keys show the myBusiness root, as the screen's own key does.
                if (VelbeVik.Navigator.NavigationViewFactory.ToFactoryKey(navigationTypeKey) == NavigationTypeKey.MyBusinessView)
                {
                    navigationTypeKey = NavigationTypeKey.MyBusiness;
                }
                return NavigationElementService.Get(navigationTypeKey);
            }

            /// <summary>
            /// A given parameter takes precedence over the navigation element as the view's data.
            /// </summary>
            protected virtual async Task<ContentView> CreateView(NavigationTypeKey navigationTypeKey, NavigationElement navigationElement, object navigationParameter = null)
            {
                return await NavigationViewFactory.GenerateViewWithDataFor(navigationTypeKey, navigationParameter ?? navigationElement);
            }

            /// <summary>
            /// In sticky-header mode the page shows the container, which already holds the new
            /// content.
            /// </summary>
            protected virtual async Task SwitchViewAction(bool forward)
            {
                if (IsStickyHeaderMode)
                {
                    await NavigationAction(async () => { await SwitchView((ContentView)StickyHeaderContainer, forward); });
                }
                else
                {
                    await NavigationAction(async () => { await SwitchView(CurrentNavigationHistoryElement.View, forward); });

                }
            }

            /// <summary>
            /// The history element's model is the navigation element, or the parameter when the
            /// service returns none. The element's ViewType is then set to the built view's runtime
            /// type.
            /// </summary>
            protected virtual async Task PrepareShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                var navigationElement = CreateNavigationElement(navigationTypeKey);
                var newView = await CreateView(navigationTypeKey, navigationElement, navigationParameter);
                var newElement = new NavigationHistoryElement((object)navigationElement ?? navigationParameter, newView, navigationTypeKey);

                if (newElement.NavigationElement != null && newView != null)
                {
                    newElement.NavigationElement.ViewType = newView.GetType();
                }

                CurrentNavigationHistoryElement = newElement;
            }

            /// <summary>
            /// The condition runs under the lock, and a null current element is never pushed.
            /// </summary>
            protected virtual void PushToBackStack(Func<bool> pushCondition)
            {
                lock (NavigationLock)
                {
                    if (pushCondition.Invoke() && CurrentNavigationHistoryElement != null)
                    {
                        BackstackManager.Push(CurrentNavigationHistoryElement);
                    }
                }
            }

            protected virtual bool CanBePushed(NavigationTypeKey navigationTypeKey, bool navigatedFromSearchHeader)
            {
                // Views reached from the search header are never pushed.
                if (navigatedFromSearchHeader)
                {
                    return false;
                }

                //Prevent cycling in Product Search
                if (CurrentViewTypeKey == NavigationTypeKey.ProductSearch)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Does nothing when history is empty. Otherwise it pops until one element is left or
            /// the current element is the dashboard; ChangeViewBack then pops once more and, when
            /// switchView is true, switches the page.
            /// </summary>
            public async Task GoBackToTheDashboard(bool switchView)
            {
                if (await CheckIfNavigationIsCanceled())
                {
                    return;
                }
                try
                {
                    if (!CanNavigate(() => BackstackManager.IsEmpty))
                        return;

                    Bussy();
                    await NavigationAction(async () =>
                    {
                        CallOnViewDisappearing();

                        PopUpToDashboard();

                        await ChangeViewBack(switchView);
                    });
                }
                finally
                {
                    Idle();
                }
            }

            /// <summary>
            /// The view being left gets OnViewRemoved, which also cancels all TaskManager tasks,
            /// before any pop. PopUpTo pops one fewer than asked and ChangeViewBack pops the last.
            /// Example: viewCount 3 with five stacked elements pops two, then one; with one stacked
            /// element only ChangeViewBack pops.
            /// </summary>
            public async Task NavigateBack(int viewCount)
            {
                if (await CheckIfNavigationIsCanceled())
                {
                    return;
                }
                try
                {
                    if (!CanNavigate(() => viewCount < 1))
                        return;

                    Bussy();
                    await NavigationAction(async () =>
                    {
                        CallOnViewDisappearing();
                        CallOnViewRemoved();

                        PopUpTo(viewCount);

                        await ChangeViewBack();
                    });
                }
                finally
                {
                    Idle();
                }
            }

            /// <summary>
            /// Leaving the sticky header is decided on the view being left, before the pop. If the
            /// element is null after the pop, the method stops before tracing and switching.
            /// </summary>
            protected virtual async Task ChangeViewBack(bool switchView = true)
            {
                if (IsStickyHeaderMode) HandleExitFromStickyHeader();
                PopFromBackStackOnBack();

                if (CurrentNavigationHistoryElement == null)
                    return;

                await Trace();

                if (switchView)
                {
                    // BeginInvokeOnMainThread returns at once. The completion source lets this
                    // method wait for the switch on the main thread and rethrows that switch's
                    // exception here.
                    var tcs = new TaskCompletionSource<bool>();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            await SwitchViewBack();
                            tcs.SetResult(true);
                        }
                        catch (Exception e)
                        {
                            tcs.SetException(e);
                        }
                    });
                    await tcs.Task;
                }

                Messenger.Send(MessageKeys.BackForAllViews);
            }

            /// <summary>
            /// OnViewChangedBack runs as the page's before-view action.
            /// </summary>
            protected virtual async Task SwitchViewBack()
            {
                if (IsStickyHeaderMode && StickyHeaderContainer.CurrentView == CurrentNavigationHistoryElement.View)
                {
                    await CurrentNavigablePage.SwitchView((ContentView)StickyHeaderContainer, forward: false, beforeViewAction: OnViewChangedBack);
                }
                else
                {
                    await CurrentNavigablePage.SwitchView(CurrentNavigationHistoryElement.View, forward: false, beforeViewAction: OnViewChangedBack);
                }
            }

            /// <summary>
            /// Pops one fewer than the smaller of the count and the stack size; ChangeViewBack pops
            /// the last one.
            /// </summary>
            protected virtual void PopUpTo(int countToOmmit)
            {
                lock (NavigationLock)
                {
                    for (var i = Math.Min(countToOmmit, BackstackManager.Count); i > 1; i--)
                    {
                        CurrentNavigationHistoryElement = BackstackManager.Pop();
                    }
                }
            }

            /// <summary>
            /// An open modal layer is left before the main history.
            /// </summary>
            protected virtual void PopFromBackStackOnBack()
            {
                lock (NavigationLock)
                {
                    CurrentNavigationHistoryElement = BackstackManager.IsModalStackEmpty ? BackstackManager.Pop() : BackstackManager.PopModal();
                }
            }

            /// <summary>
            /// The sticky header is left when the view being left is a root, when the container
            /// says so, or when fewer than two elements are stacked. A remembered previous
            /// container is restored instead, with history left as it is; otherwise the sticky
            /// header's history is cleaned and the container cleared.
            /// </summary>
            private void HandleExitFromStickyHeader()
            {
                var shouldExitStickyHeader = ShouldExitStickyHeaderOnBack(CurrentNavigationHistoryElement?.View);
                bool shouldExitWholeStickyHeader;

                lock (NavigationLock)
                {
                    shouldExitWholeStickyHeader = BackstackManager.Count < 2;
                }

                if (shouldExitStickyHeader || shouldExitWholeStickyHeader)
                {
                    if (Navigator.LastStickyHeaderContainer != null)
                    {
                        StickyHeaderContainer = Navigator.LastStickyHeaderContainer;
                        return;
                    }

                    CleanupStickyHeaderBackstack();
                    ClearStickyHeaderContainer();
                }
            }

            private bool ShouldExitStickyHeaderOnBack(ContentView currentView)
            {
                if (currentView == null)
                    return false;

                // Having no container counts as being at root level.
                var navigationLevelIsRoot = StickyHeaderContainer?.ShouldExitStickyHeader() ?? true;

                return (currentView.BindingContext is StickyHeaderRootViewModel || currentView is AZView || currentView is BirdsEyeView) || navigationLevelIsRoot;
            }

            /// <summary>
            /// Skipped while busy. Busy is set and navigation blocked for the whole refresh, and
            /// both are released in finally. The current element is rebuilt first and shown, in the
            /// container or on the page; then the page is refreshed and every stacked element is
            /// rebuilt under the lock.
            /// </summary>
            public virtual void RefreshAllViews()
            {
                if (!CanNavigate())
                    return;

                Bussy();
                try
                {
                    lock (NavigationLock)
                    {
                        IsNavigationAllowed = false;
                    }

                    AppConstants.Refresh();

                    bool refreshStickyHeaderView = false;

                    if (CurrentNavigationHistoryElement != null)
                    {
                        // RefreshNavigationHistoryElement is async void and returns at its first
                        // incomplete await; the element's view is replaced when generation
                        // finishes.
                        RefreshNavigationHistoryElement(CurrentNavigationHistoryElement);

                        refreshStickyHeaderView = IsStickyHeaderMode;

                        if (refreshStickyHeaderView)
                        {
                            StickyHeaderContainer.UpdateContentView(CurrentNavigationHistoryElement.View);
                        }
                        else
                        {
                            var currentView = CurrentNavigationHistoryElement.View;
                            this.CurrentNavigablePageHolder.CurrentNavigablePage.RefreshView(currentView);
                            (CurrentNavigationHistoryElement.View.BindingContext as ViewModelBase)?.OnViewAppearing();
                        }
                    }

                    // Pages that implement IRefreshable get the current view model, or null when
                    // there is none.
                    var view = CurrentNavigablePage as IRefreshable;
                    var model = CurrentNavigationHistoryElement?.View?.BindingContext;
                    view?.Refresh(model as ViewModelBase);

                    lock (NavigationLock)
                    {
                        foreach (var backStackElement in BackstackManager.Elements)
                        {
                            RefreshNavigationHistoryElement(backStackElement);
                        }
                    }

                    RaiseEvent();
                }
                finally
                {
                    lock (NavigationLock)
                    {
                        IsNavigationAllowed = true;
                    }

                    Idle();
                }
            }

            /// <summary>
            /// Because the stack is cleared first, CleanupStickyHeaderBackstack finds no root and
            /// pops nothing.
            /// </summary>
            public virtual void Reset()
            {
                lock (NavigationLock)
                {
                    BackstackManager.Clear();
                }
                CleanCurrentPage();
                CleanupStickyHeaderBackstack();
                ClearCurrentNavigationHistoryElement();
            }

            /// <summary>
            /// The old view model is cleaned up, the element is fetched again by content key, and
            /// its view type is updated. A new view is then generated: from the element alone for
            /// key Initial, otherwise by key with the element or, if there is none, the model
            /// element.
            /// </summary>
            private async void RefreshNavigationHistoryElement(NavigationHistoryElement navigationHistoryElement)
            {
                if (navigationHistoryElement == null)
                {
                    return;
                }

                if (navigationHistoryElement.View != null)
                {
                    if (navigationHistoryElement.View.BindingContext is ICleanable viewModel)
                    {
                        viewModel.Cleanup();
                    }
                }

                if (navigationHistoryElement.NavigationElement?.ContentItem != null)
                {
                    navigationHistoryElement.NavigationElement = NavigationElementService.GetForContentKey(navigationHistoryElement.NavigationElement.ContentItem.Key);

                    SetNavigationElementForProductLine(navigationHistoryElement.NavigationElement);

                    if (NavigationViewFactory.ViewTypesForContentTypes.ContainsKey(navigationHistoryElement.NavigationElement.ContentItem.Type))
                    {
                        navigationHistoryElement.NavigationElement.ViewType =
                            NavigationViewFactory.ViewTypesForContentTypes[navigationHistoryElement.NavigationElement.ContentItem.Type];
                    }
                }

                ContentView refreshedView;
                if (navigationHistoryElement.NavigationTypeKey == NavigationTypeKey.Initial)
                {
                    refreshedView = await NavigationViewFactory.GenerateViewWithDataFor(navigationHistoryElement.NavigationElement);
                }
                else
                {
                    refreshedView = await NavigationViewFactory.GenerateViewWithDataFor(navigationHistoryElement.NavigationTypeKey, navigationHistoryElement.NavigationElement ?? navigationHistoryElement.ModelElement);
                }
                navigationHistoryElement.View = refreshedView;
            }

            /// <summary>
            /// Fills in missing subitems, and retypes the content item in place to ProductList when
            /// the first subitem is a product detail. A product line whose subitems stay empty
            /// keeps its type.
            /// </summary>
            private void SetNavigationElementForProductLine(NavigationElement navigationElement)
            {
                if (navigationElement.ContentItem.Type == DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ProductLine)
                {
                    if (navigationElement.SubItems == null || navigationElement.SubItems.Count == 0)
                        NavigationElementService.FillSubItems(navigationElement);

                    if (navigationElement.SubItems != null && navigationElement.SubItems.Count > 0 && navigationElement.SubItems[0].ContentItem.Type == DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ProductDetail)
                        navigationElement.ContentItem.Type = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ProductList;
                }
            }

            /// <summary>
            /// Only a current view whose view model implements INavigationCancelable can cancel,
            /// and it cancels when OnNavigatedFrom returns false.
            /// </summary>
            protected async Task<bool> CheckIfNavigationIsCanceled()
            {
                if (CurrentNavigationHistoryElement?.View == null)
                {
                    return false;
                }

                if (!(CurrentNavigationHistoryElement?.View?.BindingContext is INavigationCancelable cancelable))
                {
                    return false;
                }

                return !await cancelable.OnNavigatedFrom();
            }

            /// <summary>
            /// Only the busy flag decides.
            /// </summary>
            protected bool CanNavigate()
            {
                return CanNavigate(() => false);
            }

            /// <summary>
            /// The exit condition and the busy flag are read under one lock. Either a true exit
            /// condition or a set busy flag refuses navigation.
            /// </summary>
            protected bool CanNavigate(Func<bool> exitCondition)
            {
                lock (NavigationLock)
                {
                    if (exitCondition.Invoke())
                        return false;

                    // Is idle
                    return !IsBusy;
                }
            }

            protected void CallOnViewAppearing()
            {
                if (CurrentNavigationHistoryElement?.View == null)
                    return;

                (CurrentNavigationHistoryElement.View.BindingContext as ViewModelBase)?.OnViewAppearing();
            }

            protected void CallOnViewDisappearing()
            {
                (CurrentNavigationHistoryElement?.View?.BindingContext as ViewModelBase)?.OnViewDisappearing();
            }


            /// <summary>
            /// Task cancellation happens even when the view has no view model.
            /// </summary>
            protected void CallOnViewRemoved()
            {
                var viewModel = CurrentNavigationHistoryElement?.View?.BindingContext as ViewModelBase;

                TaskManager.CancelAllTasks();
                viewModel?.OnViewRemoved();
            }

            protected void CallOnViewRemoved(NavigationHistoryElement historyElement)
            {
                var viewModel = historyElement?.View?.BindingContext as ViewModelBase;

                TaskManager.CancelAllTasks();
                viewModel?.OnViewRemoved();
            }

            /// <summary>
            /// Runs as the page's before-view action on back. Navigation is allowed again before
            /// OnBackAsync, so navigation started from it is not refused by NavigationAction.
            /// </summary>
            protected async Task OnViewChangedBack()
            {
                RaiseBeforeEvent();
                CurrentNavigablePage.DismissPopOut();

                IsNavigationAllowed = true;
                await ExecuteOnBack();
                RaiseEvent();
            }

            protected async Task ExecuteOnBack()
            {
                if (CurrentNavigationHistoryElement?.View?.BindingContext is IBackable b)
                {
                    await b.OnBackAsync();
                }
            }

            /// <summary>
            /// Change messages are sent only in Dashboard, Sales and Loading modes.
            /// </summary>
            protected void RaiseBeforeEvent()
            {
                if (CurrentPresentationMode == PresentationMode.Dashboard
                    || CurrentPresentationMode == PresentationMode.Sales
                    || CurrentPresentationMode == PresentationMode.Loading)
                {
                    Messenger.Send(MessageKeys.ChangeViewBefore);
                }
            }

            protected void RaiseEvent()
            {
                if (CurrentPresentationMode == PresentationMode.Dashboard
                    || CurrentPresentationMode == PresentationMode.Sales
                    || CurrentPresentationMode == PresentationMode.Loading)
                {
                    Messenger.Send(MessageKeys.ChangeViewAfter);
                }
            }

            protected void CleanCurrentPage()
            {
                CurrentNavigablePageHolder.CleanCurrentNavigablePage();
            }

            /// <summary>
            /// Pops as many elements as the root's index plus one. Example: a StickyHeaderRootView
            /// at index 2 in Elements gives three pops; with no root, nothing changes.
            /// </summary>
            protected void CleanupStickyHeaderBackstack()
            {    
                lock (NavigationLock)
                {
                    var rootIndex = BackstackManager.Elements.ToList().FindIndex(elem => elem.View is StickyHeaderRootView);
                    if (rootIndex == -1)
                        return;

                    // Pop all further elements.
                    for (int i = rootIndex + 1; i > 0; i--)
                        BackstackManager.Pop();
                }
            }

            /// <summary>
            /// Each popped element is told it was removed, and the first one stays.
            /// </summary>
            protected void RemoveAllButFirstFromStack()
            {
                lock (NavigationLock)
                {
                    while (BackstackManager.Count > 1)
                    {
                        var view = BackstackManager.Pop();
                        CallOnViewRemoved(view);
                    }
                }
            }

            protected void ClearCurrentNavigationHistoryElement()
            {
                CurrentNavigationHistoryElement = null;
            }

            protected void ClearStickyHeaderContainer()
            {
                StickyHeaderContainer = null;
            }

            protected void Bussy()
            {
                lock (NavigationLock)
                {
                    IsBusy = true;
                }
            }

            protected void Idle()
            {
                lock (NavigationLock)
                {
                    IsBusy = false;
                }
            }

            /// <summary>
            /// The current element is recorded on the modal stack before the page push, so
            /// PopFromBackStackOnBack returns to it.
            /// </summary>
            protected async Task PushModal(Page page)
            {
                lock (NavigationLock)
                {
                    BackstackManager.PushModal(CurrentNavigationHistoryElement);
                }

                await CurrentNavigablePage.Navigation.PushModalAsync(page);
            }

            /// <summary>
            /// The modal stack entry is popped without becoming current, then the page is popped;
            /// the popped page is returned.
            /// </summary>
            protected async Task<Page> PopModal()
            {
                lock (NavigationLock)
                {
                    BackstackManager.PopModal();
                }

                return await CurrentNavigablePage.Navigation.PopModalAsync();
            }

            /// <summary>
            /// Stops at one stacked element, or once the current element is the dashboard. The
            /// element being left is told it was removed before each pop.
            /// </summary>
            protected void PopUpToDashboard()
            {

                lock (NavigationLock)
                {
                    while (BackstackManager.Count > 1 &&
                        CurrentNavigationHistoryElement?.NavigationTypeKey != NavigationTypeKey.DashboardView)
                    {
                        CallOnViewRemoved();
                        CurrentNavigationHistoryElement = BackstackManager.Pop();
                    }
                }
            }

            protected async Task Trace(string screenName)
            {
                await Navigator.TraceNavigationToAnalyticsAsync(screenName);
            }

            /// <summary>
            /// Traces the current element: by content when it has a navigation element, otherwise
            /// by key with the parameter. A current element must be set.
            /// </summary>
            protected async Task Trace(object navigationParameter = null)
            {
                if (CurrentNavigationHistoryElement.NavigationElement != null)
                {
                    await Navigator.TraceNavigationToAnalyticsAsync(CurrentNavigationHistoryElement.NavigationElement);
                }
                else
                {
                    await Navigator.TraceNavigationToAnalyticsAsync(CurrentNavigationHistoryElement.NavigationTypeKey, navigationParameter);
                }
            }

            protected async Task Trace(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                await Navigator.TraceNavigationToAnalyticsAsync(navigationTypeKey, navigationParameter);
            }

            /// <summary>
            /// The change messages bracket the page switch, and they are sent only in the modes
            /// RaiseBeforeEvent allows.
            /// </summary>
            protected async Task SwitchView(ContentView newView, bool forward)
            {
                RaiseBeforeEvent();
                CurrentNavigablePageHolder.CurrentNavigablePage.DismissPopOut();

                await CurrentNavigablePage.SwitchView(newView, forward);
                RaiseEvent();
            }

            /// <summary>
            /// Runs one page change at a time. When navigation is already blocked, the action is
            /// dropped and nothing is sent. NavigationDone is sent only after the action finishes
            /// without throwing.
            /// </summary>
            protected async Task NavigationAction(Func<Task> action)
            {
                if (!IsNavigationAllowed)
                {
                    return;
                }

                lock (NavigationLock)
                {
                    IsNavigationAllowed = false;
                }

                // The flag is reset even if the action throws, so later navigation is not blocked.
                try
                {
                    await action.Invoke();
                }
                finally
                {
                    lock (NavigationLock)
                    {
                        IsNavigationAllowed = true;
                    }
                }

                Messenger.Send(MessageKeys.NavigationDone);
            }

            /// <summary>
            /// Throws ArgumentException for a content type that has no registered view.
            /// </summary>
            private Type GetViewType(DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType type)
            {
                if (!NavigationViewFactory.ViewTypesForContentTypes.TryGetValue(type, out Type valueType))
                {
                    throw new ArgumentException($"There's no view defined for type {type}");
                }
                return valueType;
            }
        }

        /// <summary>
        /// Modal pages over the current page, one level deep. The current history element stays as
        /// it is; only the modal stack records it.
        /// </summary>
        private class NavigatorModalCore : NavigatorCore
        {
            public NavigatorModalCore(Navigator2 navigator) : base(navigator)
            {
            }

            /// <summary>
            /// Refused when a modal is already open or navigation is busy. The view is built and
            /// placed in a ModalPage before the push, so a failed build leaves nothing pushed.
            /// </summary>
            public async Task ShowModal(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                if (await CheckIfNavigationIsCanceled())
                {
                    return;
                }

                if (!CanNavigate(() => !BackstackManager.IsModalStackEmpty))
                    return;

                ContentView modalView;
                try
                {
                    Bussy();

                    modalView = await NavigationViewFactory.GenerateViewWithDataFor(navigationTypeKey, navigationParameter);
                    var page = new ModalPage();
                    await page.SwitchView(modalView, true);

                    CurrentNavigablePage.DismissPopOut();

                    await NavigationAction(async () =>
                    {
                        RaiseBeforeEvent();
                        await PushModal(page);
                    });

                    CallOnViewAppearing();
                    RaiseEvent();
                }
                finally
                {
                    Idle();
                }
            }

            /// <summary>
            /// Refused when no modal is recorded. The page's own modal stack is checked too, and
            /// nothing is popped when it is empty. After closing, the view model under the modal
            /// gets its back call and BackForAllViews is sent.
            /// </summary>
            public async Task CloseModal()
            {
                if (await CheckIfNavigationIsCanceled())
                {
                    return;
                }

                if (!CanNavigate(() => BackstackManager.IsModalStackEmpty))
                    return;

                await NavigationAction(async () =>
                {
                    Page page;
                    if (CurrentNavigablePage.Navigation.ModalStack.Any())
                    {
                        page = await PopModal();

                        CallOnModalDisappearing(page as ModalPage);

                        await ExecuteOnBack();

                        Messenger.Send(MessageKeys.BackForAllViews);
                    }
                });
            }

            private static void CallOnModalDisappearing(Page page)
            {
                ((page as ModePage)?.CurrentView?.BindingContext as ViewModelBase)?.OnViewDisappearing();
            }
        }

        /// <summary>
        /// Sticky-header core for the news overview. The base builds the root container, its
        /// content is the overview, and with multi-selection on the container opens at the second
        /// level.
        /// </summary>
        private class NewsOverviewCore : StickyHeaderNavigatorCore
        {
            public NewsOverviewCore(Navigator2 navigator) : base(navigator)
            {
            }

            protected override async Task PrepareShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                await base.PrepareShowView(navigationTypeKey, navigationParameter);

                var stickyHeaderView = (IStickyHeaderContainer)CurrentNavigationHistoryElement.View;
                var stickyHeaderViewModel = stickyHeaderView.CurrentView.BindingContext as StickyHeaderViewModelBase;
                var content = await NavigationViewFactory.GenerateViewWithDataFor(NavigationTypeKey.NewsOverview, stickyHeaderViewModel?.GetNavigationElement() ?? true);
                await stickyHeaderView.SetContentView(content, false);

                StickyHeaderContainer = stickyHeaderView;

                if (StickyHeaderContainer.MultiSelectionEnabled())
                {
                    await StickyHeaderContainer.NavigateWithoutAnimations(new NavigationElement(), NavigationLevel.Second);
                }

                // No navigation element is kept. ModelElement holds the parameter, so a refresh
                // rebuilds the overview with it.
                CurrentNavigationHistoryElement = new NavigationHistoryElement(null, content, NavigationTypeKey.NewsOverview)
                {
                    ModelElement = navigationParameter,
                };
            }
        }

        /// <summary>
        /// Same steps as the news core, with the notifications overview as the content.
        /// </summary>
        private class NotificationsOverviewCore : StickyHeaderNavigatorCore
        {
            public NotificationsOverviewCore(Navigator2 navigator) : base(navigator)
            {
            }

            protected override async Task PrepareShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                await base.PrepareShowView(navigationTypeKey, navigationParameter);

                var stickyHeaderView = (IStickyHeaderContainer)CurrentNavigationHistoryElement.View;
                var stickyHeaderViewModel = stickyHeaderView.CurrentView.BindingContext as StickyHeaderViewModelBase;
                var content = await NavigationViewFactory.GenerateViewWithDataFor(NavigationTypeKey.NotificationsOverview, stickyHeaderViewModel?.GetNavigationElement() ?? true);
                await stickyHeaderView.SetContentView(content, false);

                StickyHeaderContainer = stickyHeaderView;

                if (StickyHeaderContainer.MultiSelectionEnabled())
                {
                    await StickyHeaderContainer.NavigateWithoutAnimations(new NavigationElement(), NavigationLevel.Second);
                }

                CurrentNavigationHistoryElement = new NavigationHistoryElement(null, content, NavigationTypeKey.NotificationsOverview)
                {
                    ModelElement = navigationParameter,
                };
            }
        }

        /// <summary>
        /// Same steps with the ad hoc event list as the content, but the root's navigation element
        /// is kept on the history element.
        /// </summary>
        private class AdHocEventCore : StickyHeaderNavigatorCore
        {
            public AdHocEventCore(Navigator2 navigator) : base(navigator)
            {
            }

            protected override async Task PrepareShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                await base.PrepareShowView(navigationTypeKey, navigationParameter);

                var stickyHeaderView = (IStickyHeaderContainer)CurrentNavigationHistoryElement.View;
                // elemetIndex holds the root's navigation element; it is reused for the new
                // history element below.
                var elemetIndex = CurrentNavigationHistoryElement.NavigationElement;
                var stickyHeaderViewModel = stickyHeaderView.CurrentView.BindingContext as StickyHeaderViewModelBase;
                var content = await NavigationViewFactory.GenerateViewWithDataFor(NavigationTypeKey.AdHocEventList, stickyHeaderViewModel?.GetNavigationElement() ?? true);
                await stickyHeaderView.SetContentView(content, false);

                StickyHeaderContainer = stickyHeaderView;

                if (StickyHeaderContainer.MultiSelectionEnabled())
                {
                    await StickyHeaderContainer.NavigateWithoutAnimations(new NavigationElement(), NavigationLevel.Second);
                }

                CurrentNavigationHistoryElement = new NavigationHistoryElement(elemetIndex, content, NavigationTypeKey.AdHocEventList)
                {
                    ModelElement = navigationParameter
                };
            }
        }

        /// <summary>
        /// Modals shown inside a sticky-header container, and going back out of them. CreateCore
        /// picks this core whenever the container is showing a modal.
        /// </summary>
        private class StickyHeaderModalCore : StickyHeaderNavigatorCore
        {
            public StickyHeaderModalCore(Navigator2 navigator) : base(navigator)
            {
            }

            /// <summary>
            /// A modal over a modal records the current element on the modal stack; a first modal
            /// records it on the main stack. CloseModalInStickyHeader pops them in that order. The
            /// new current element holds the modal's content.
            /// </summary>
            public async Task ShowModalInStickyHeader(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                if (!CanNavigate())
                    return;

                Bussy();
                await Trace(navigationTypeKey, navigationParameter);

                var navigationElement = navigationParameter as NavigationElement ??
                                        NavigationElementService.Get(navigationTypeKey);

                var content = await NavigationViewFactory.GenerateViewWithDataFor(navigationTypeKey, navigationParameter ?? navigationElement);
                if (StickyHeaderContainer.IsShowingModal)
                {
                    BackstackManager.PushModal(CurrentNavigationHistoryElement);
                }
                else
                {
                    BackstackManager.Push(CurrentNavigationHistoryElement);
                }



                await StickyHeaderContainer.ShowModal(content);
                CurrentNavigationHistoryElement = new NavigationHistoryElement(navigationElement, content, navigationTypeKey);
                Idle();
            }

            /// <summary>
            /// A recorded modal element is popped first. Then the container closes, and the element
            /// under the first modal comes back from the main stack.
            /// </summary>
            public void CloseModalInStickyHeader()
            {
                if (!BackstackManager.IsModalStackEmpty)
                {
                    CurrentNavigationHistoryElement = BackstackManager.PopModal();
                }

                StickyHeaderContainer.CloseModal();
                CurrentNavigationHistoryElement = BackstackManager.Pop();
            }

            /// <summary>
            /// Going back from a documents details view that has a previous parameter re-shows the
            /// documents root instead. Otherwise the element under the modal is popped, the page
            /// switches back to the container unless it already shows that view, and the modal
            /// closes.
            /// </summary>
            protected override async Task ChangeViewBack(bool switchView = true)
            {
                if (await DocumentSelectionEdgeCase()) return;

                PopFromBackStackOnBack();
                var newView = CurrentNavigationHistoryElement.View;

                if (StickyHeaderContainer.CurrentView != newView)
                {
                    await CurrentNavigablePage.SwitchView((ContentView)StickyHeaderContainer, false, OnViewChangedBack);
                }
                StickyHeaderContainer.CloseModal();
            }

            private async Task<bool> DocumentSelectionEdgeCase()
            {
                if (CurrentNavigationHistoryElement?.NavigationTypeKey == NavigationTypeKey.DocumentsRoot
                    && (CurrentNavigationHistoryElement.View.BindingContext as DocumentsDetailsViewModel)?.PreviousViewParameter != null)
                {
                    await ShowStickyHeaderContent(NavigationTypeKey.DocumentsRoot, ((DocumentsDetailsViewModel)CurrentNavigationHistoryElement.View.BindingContext).PreviousViewParameter);
                    Messenger.Send(MessageKeys.BackForAllViews);

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Changes the content inside a sticky-header container and keeps the back stack in step
        /// with the container's navigation level.
        /// </summary>
        private class StickyHeaderNavigatorCore : NavigatorCore
        {
            public StickyHeaderNavigatorCore(Navigator2 navigator) : base(navigator)
            {
            }

            /// <summary>
            /// Without a container, only the trace happens. Otherwise any open modal is closed and
            /// the modal stack cleared first.
            /// </summary>
            public async Task ShowStickyHeaderContent(NavigationTypeKey navigationTypeKey, object navigationParameter)
            {
                var navigationElement = navigationParameter as NavigationElement ??
                                        NavigationElementService.Get(navigationTypeKey);
                if (StickyHeaderContainer != null)
                {
                    var wasShowingModal = StickyHeaderContainer.IsShowingModal;
                    StickyHeaderContainer.CloseModal();
                    BackstackManager.ClearModalStack();

                    var preShowNavigationLevel = StickyHeaderContainer.CurrentNavigationLevel;
                    // A container that asks for a refresh and shows a reusable view is updated in
                    // place with a new context; otherwise its content is replaced.
                    if (StickyHeaderContainer.RefreshView && IsViewReusable(CurrentNavigationHistoryElement.View))
                    {
                        var stickyHeaderContext = NavigationViewFactory.GenerateStickyHeaderContext(navigationTypeKey, navigationParameter ?? navigationElement);
                        if (stickyHeaderContext != null)
                        {
                            await StickyHeaderContainer.UpdateCurrentView(stickyHeaderContext, navigationTypeKey, navigationParameter, navigationElement);
                        }
                    }
                    else
                    {
                        var productViewModel = StickyHeaderContainer.CurrentView.BindingContext as BaseProductViewModel;
                        if (productViewModel != null)
                        {
                            // If the same product is already shown, the call ends here, with no
                            // history change and no trace.
                            if (productViewModel.Element.ContentKey == navigationElement?.ContentKey)
                            {
                                return;
                            }
                        }

                        var content = await NavigationViewFactory.GenerateViewWithDataFor(navigationTypeKey, navigationParameter ?? navigationElement);
                        if (content != null)
                        {
                            await StickyHeaderContainer.SetContentView(content);
                        }
                    }

                    var navigationHistoryElement = new NavigationHistoryElement(navigationElement, StickyHeaderContainer.CurrentView, navigationTypeKey);
                    var postShowNavigationLevel = StickyHeaderContainer.CurrentNavigationLevel;
                    // Closing a modal, or multi-selection, counts as one level already taken, so
                    // that alone does not push. Example: modal open at level 2, content shown at
                    // level 3: the base becomes 3 and nothing is pushed.
                    if (wasShowingModal && !StickyHeaderContainer.IsShowingModal || StickyHeaderContainer.MultiSelectionEnabled())
                    {
                        preShowNavigationLevel++;
                    }

                    // A deeper level pushes the old element. A shallower one, unless the container
                    // is leaving, pops one element per level but always keeps one. Example: going
                    // from level 4 to 2 pops twice.
                    if (postShowNavigationLevel > preShowNavigationLevel)
                    {
                        BackstackManager.Push(CurrentNavigationHistoryElement);
                    }
                    else if (postShowNavigationLevel < preShowNavigationLevel && !StickyHeaderContainer.ShouldExitStickyHeader())
                    {
                        while (preShowNavigationLevel > postShowNavigationLevel)
                        {
                            if (BackstackManager.Count > 1)
                            {
                                BackstackManager.Pop();
                            }

                            preShowNavigationLevel--;
                        }
                    }

                    CurrentNavigationHistoryElement = navigationHistoryElement;
                }

                await Navigator.TraceNavigationToAnalyticsAsync(navigationTypeKey, navigationParameter);
            }

            public Task<object> CreateProductModel(NavigationElement element)
            {
                // A missing element or content type is treated as a product detail, as is a product of the content tables.
                var familyKey = element?.ContentItem?.Type ?? DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ProductDetail;
                // Any other type, for example ProductLine, builds a product family context.
                var isFamilyKey = familyKey != DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ProductDetail && familyKey != DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Product;
                return NavigationViewFactory.GenerateStickyHeaderContext(isFamilyKey ? NavigationTypeKey.PortfolioProductFamily : NavigationTypeKey.PortfolioProductDetail, element);
            }

            protected override async Task SwitchViewAction(bool forward)
            {
                if (IsStickyHeaderMode)
                {
                    await NavigationAction(async () => { await SwitchView((ContentView)StickyHeaderContainer, forward); });
                }
                else
                {
                    await NavigationAction(async () => { await SwitchView(CurrentNavigationHistoryElement.View, forward); });
                }
            }

            /// <summary>
            /// Inside the container, the restored view is set with the flag true and
            /// OnViewChangedBack is called directly, since the page itself does not switch.
            /// </summary>
            protected override async Task SwitchViewBack()
            {
                if (!IsStickyHeaderMode)
                {
                    await base.SwitchViewBack();
                    return;
                }

                await StickyHeaderContainer.SetContentView(CurrentNavigationHistoryElement.View, true);
                await OnViewChangedBack();
            }

            /// <summary>
            /// A view is reusable when its runtime type carries ReusableViewAttribute.
            /// </summary>
            private static bool IsViewReusable<TView>(TView view)
            {
                return view.GetType().GetTypeInfo().GetCustomAttribute<ReusableViewAttribute>() != null;
            }
        }

        /// <summary>
        /// Sticky-header core for my services. The content is the services view, placed under the
        /// element with content id myServicesRoot.
        /// </summary>
        private class MyServicesCore : StickyHeaderNavigatorCore
        {
            public MyServicesCore(Navigator2 navigator) : base(navigator)
            {
            }

            protected override async Task PrepareShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
            {
                await base.PrepareShowView(navigationTypeKey, navigationParameter);

                var stickyHeaderView = (IStickyHeaderContainer)CurrentNavigationHistoryElement.View;
                var navElement = NavigationElementService.Get("myServicesRoot");
                // Without a parameter, true is passed as the view's data, as the other sticky
                // cores also do.
                var content = await NavigationViewFactory.GenerateViewWithDataFor(NavigationTypeKey.MyServiceView, navigationParameter ?? true);
                await stickyHeaderView.SetContentView(content, false);

                StickyHeaderContainer = stickyHeaderView;
                CurrentNavigationHistoryElement = new NavigationHistoryElement(navElement, content, NavigationTypeKey.MyServiceView);
            }
        }

    }
}
