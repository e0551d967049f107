/*
 * Drives screen navigation for a Xamarin.Forms app: it replaces the root page when the
 * presentation mode changes, shows views inside the current navigable page, and keeps a back stack
 * of history elements so back navigation can restore earlier views. A forward call pushes the
 * current history element, builds the new view through the view factory and passes it to the
 * page's SwitchView. A back call pops elements and switches to the view each one stored. A nested
 * sticky header container hosts second- and third-level content and is tracked by two flags, while
 * the IsBusy flag and _isNavigationAllowed keep navigations from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Pages;
using VelbeVik.Pages.Base;
using VelbeVik.Pages.Browser;
using VelbeVik.Services;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Update;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.Application;
using VelbeVik.SubViews.BirdsEye;
using VelbeVik.SubViews.Documents;
using VelbeVik.SubViews.News;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using VelbeVik.VmServices.Rate;
using VelbeVik.VmServices.Portfolio;
using VelbeVik.VmServices.UpdateApp;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.SubViews.Industry;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.ProgressReporter;
using VelbeVik.Services.Utilities;
using ContentView = VelbeVik.Base.GenericView.ContentView;
using PresentationMode = VelbeVik.Services.Portfolio.PresentationMode;

namespace VelbeVik.Navigator
{
    /// <summary>
    /// Implements both the general navigator and the sticky header navigator on one instance, so
    /// sticky header content changes and ordinary page navigation share one back stack, one current
    /// history element and one busy flag.
    /// </summary>
    public class Navigator : INavigator, IStickyHeaderNavigator
    {
        /// <summary>
        /// Holds the history elements of earlier views, a separate modal stack and a backup copy
        /// used when entering and leaving sales mode. A Count of zero is how IsInRoot and
        /// IsNavigationBackAvailable recognise the root.
        /// </summary>
        private readonly BackstackManager _backstackManager;
        /// <summary>
        /// Created with a count of one, so only one ChangeApplicationMode call at a time can
        /// rebuild the page structure; a second call waits until the first releases it in its
        /// finally block.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _changeAppModeSemaphore;
        /// <summary>
        /// Every SwitchView, modal push and popout dismissal goes through the page this holder
        /// currently returns, so the holder must be changed before a new root page is shown.
        /// </summary>
        private readonly ICurrentNavigablePageHolder _currentNavigablePageHolder;
        private readonly IMessenger _messenger;
        private readonly INavigationElementService _navigationElementService;
        private readonly INavigationViewFactory _navigationViewFactory;
        private readonly IPopupManager _popupManager;
        private readonly ITitleBarColorService _titleBarService;
        private readonly IUserCurrentSettings _userCurrentSettings;

        /// <summary>
        /// Guards back stack changes and the check-then-set of IsBusy, so two navigation requests
        /// cannot both see IsBusy as false. Where both locks are held, this one is always taken
        /// first and _busyFlagLock inside it.
        /// </summary>
        private readonly object _navigationLock = new object();
        private readonly object _busyFlagLock = new object();

        /// <summary>
        /// History element for the view on screen. It sits outside the back stack until the next
        /// forward navigation pushes it. It is null before the first view and after Reset, and
        /// CurrentView then reports None.
        /// </summary>
        private NavigationHistoryElement _currentNavigationHistoryElement;
        /// <summary>
        /// True once a root whose view is a sticky header container has been shown. It is paired
        /// with _navigatedFromStickyHeader, which is set when a full page view replaces the
        /// container while sticky header mode is still active; InStickyHeader needs the first and
        /// not the second.
        /// </summary>
        private bool _enteredStickyHeader;
        /// <summary>
        /// False from construction until a mode page is set up. NavigationAction clears it while an
        /// action runs and returns a default result when it is false, which rejects overlapping
        /// navigations.
        /// </summary>
        private bool _isNavigationAllowed;
        private bool _navigatedFromStickyHeader;
        private IStickyHeaderContainer _stickyHeaderContainer;
        /// <summary>
        /// Remembers the container that was replaced, so back navigation that leaves a full view
        /// can re-enter that container instead of dropping sticky header mode.
        /// </summary>
        private IStickyHeaderContainer _lastStickyHeaderContainer;
        private IStickyHeaderContainer StickyHeaderContainer
        {
            get
            {
                return _stickyHeaderContainer;
            }

            set
            {
                // The memory changes only when both the new and the old container are non-null.
                // Example: A is shown, then B is assigned, so last becomes A. Assigning A again
                // matches last, so last becomes null. Assigning null never changes it, and direct
                // writes to the backing field skip this rule.
                if (value != null && _stickyHeaderContainer != null)
                {
                    _lastStickyHeaderContainer = ReferenceEquals(value, _lastStickyHeaderContainer) ? null : _stickyHeaderContainer;
                }

                _stickyHeaderContainer = value;
            }
        }

        /// <summary>
        /// Only ActiveMobile, SalesInApp and TabletInApp cause RaiseBeforeEvent and RaiseEvent to
        /// send messages, so nothing is announced during initial loading.
        /// </summary>
        private PresentationMode _currentPresentationMode = PresentationMode.InitialLoading;
        /// <summary>
        /// Resolved lazily on the first ChangeApplicationMode call and then reused; its Paused flag
        /// decides whether the back stack is backed up or restored.
        /// </summary>
        private IPresentationService _presentationService;

        /// <summary>
        /// Resolves every collaborator through the resolver and leaves _isNavigationAllowed false,
        /// so calls that go through NavigationAction do nothing until SetUpInitialMode or
        /// ChangeApplicationMode has set up a page.
        /// </summary>
        public Navigator()
        {
            _navigationViewFactory = Resolver.Resolve<INavigationViewFactory>();
            _navigationElementService = Resolver.Resolve<INavigationElementService>();
            _userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();
            _messenger = Resolver.Resolve<IMessenger>();
            _popupManager = Resolver.Resolve<IPopupManager>();
            _currentNavigablePageHolder = Resolver.Resolve<ICurrentNavigablePageHolder>();
            _titleBarService = Resolver.Resolve<ITitleBarColorService>();
            _changeAppModeSemaphore = new System.Threading.SemaphoreSlim(1, 1);
            _isNavigationAllowed = false;

            _backstackManager = new BackstackManager();

            // SetUpInitialMode and ChangeApplicationMode drop all messenger subscriptions and add
            // this one again, so a language change always leads to RefreshAllViews.
            _messenger.Subscribe(this, MessageKeys.LanguageChanged, messenger => RefreshAllViews());
        }

        /// <summary>
        /// True while the current view lives inside the sticky header container, rather than in a
        /// full view pushed over it.
        /// </summary>
        public bool InStickyHeader => _enteredStickyHeader && !_navigatedFromStickyHeader;

        /// <summary>
        /// Static cache of analytics screen names per navigation key. It is filled lazily from
        /// Task.Run threads, so every access locks on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<NavigationTypeKey, string> NavigationNames = new Dictionary<NavigationTypeKey, string>();

        /// <summary>
        /// Lets other components claim or release the busy flag under the same lock the navigator
        /// uses.
        /// </summary>
        public void SetIsBusy(bool isBusy)
        {
            lock (_busyFlagLock)
            {
                IsBusy = isBusy;
            }
        }

        /// <summary>
        /// Set to true when a navigation method claims it and cleared when its view switch
        /// finishes. Most entry points return false without navigating while it is true.
        /// </summary>
        public bool IsBusy { get; private set; }

        public bool IsBackButtonPressHandled { get; set; }

        /// <summary>
        /// Null when no sticky header container is active.
        /// </summary>
        public string CurrentRootName => _stickyHeaderContainer?.RootName;

        public NavigablePage CurrentNavigablePage => _currentNavigablePageHolder?.CurrentNavigablePage;

        public bool IsNavigationBackAvailable => _backstackManager.Count > 0;

        public bool IsInSales => _currentPresentationMode == PresentationMode.SalesInApp;

        /// <summary>
        /// Clears both stacks and the page, then runs CleanupStickyHeaderBackstack. The current
        /// element is nulled last because that cleanup can assign it.
        /// </summary>
        public void Reset()
        {
            _backstackManager.ClearModalStack();
            _backstackManager.Clear();
            CleanCurrentPage();
            CleanupStickyHeaderBackstack();
            _currentNavigationHistoryElement = null;
        }

        public IEnumerable<BreadcrumbPath> Path
        {
            get
            {
                // Sales mode never shows breadcrumbs, so an empty sequence is returned there.
                if (_currentPresentationMode != PresentationMode.SalesInApp)
                {
                    // If any history element is an Application or AllOffers view, the whole
                    // breadcrumb list is suppressed and only an empty list is processed.
                    var elem = _backstackManager.Elements.Any(e => e.NavigationTypeKey == NavigationTypeKey.Application || e.NavigationTypeKey == NavigationTypeKey.AllOffers)
                                   ? new List<NavigationHistoryElement>()
                                   : _backstackManager.Elements.ToList();
                    // Each history element whose view is a ContentBase adds one BreadcrumbPath
                    // with that view's path reversed. Elements with other views add nothing.
                    var result = new List<BreadcrumbPath>();
                    foreach (var naviElement in elem)
                    {
                        if (naviElement != null)
                        {
                            var viewWithPath = naviElement.View as ContentBase;
                            if (viewWithPath != null)
                            {
                                result.Add(new BreadcrumbPath(viewWithPath.Path.Reverse()));
                            }
                        }
                    }

                    //last element is our current view, so we do not want show it in a breadcrumb
                    if (result.Count > 0)
                    {
                        result.RemoveAt(result.Count - 1);
                    }

                    // Example: three ContentBase elements A, B and C in Elements order give [A, B,
                    // C]. Dropping the last leaves [A, B], and reversing returns [B, A].
                    result.Reverse();

                    return result;
                }

                return Enumerable.Empty<BreadcrumbPath>();
            }
        }

        private void CleanCurrentPage()
        {
            _currentNavigablePageHolder.CleanCurrentNavigablePage();
        }

        /// <summary>
        /// Builds the first root page for a mode without touching the back stack, unlike
        /// ChangeApplicationMode. Culture and constants are refreshed first, so the page and view
        /// model are created with the user's settings.
        /// </summary>
        public async Task SetUpInitialMode(PresentationMode mode)
        {
            SetUpThreadCultureInfo();

            ViewModelBase viewModel = null;

            //-- update constants
            AppConstants.Refresh();

            NavigablePage navigablePage = null;

            // Each mode maps to one page and view model pair. Any mode without a case leaves both
            // null and ends in the ArgumentNullException below.
            switch (mode)
            {
                case PresentationMode.InitialLoading:
                    navigablePage = Resolver.Resolve<InitialLoadPage>();
                    viewModel = Resolver.Resolve<InitialLoadPageModel>();
                    break;
                case PresentationMode.ActiveMobile:
                case PresentationMode.TabletInApp:
                case PresentationMode.ContentUpdateCheck:
                case PresentationMode.BeforeAppUpdateDataUpdate:
                    navigablePage = Resolver.Resolve<DashboardPage>();
                    // The binding context is cleared here and the view model is assigned only
                    // after the page has become MainPage.
                    navigablePage.BindingContext = null;
                    viewModel = Resolver.Resolve<DashboardPageViewModel>();
                    if (viewModel is DashboardPageViewModel dashboardPageViewModel)
                    {
                        // Temporary file cleanup is requested only on this start-up path, not when
                        // ChangeApplicationMode later builds a dashboard.
                        dashboardPageViewModel.CleanupTemporaryFiles = true;
                    }

                    break;
                case PresentationMode.SalesInApp:
                    navigablePage = Resolver.Resolve<SalesPage>();
                    navigablePage.BindingContext = null;
                    viewModel = Resolver.Resolve<SalesPageViewModel>();
                    break;
                case PresentationMode.Exception:
                    navigablePage = Resolver.Resolve<ExceptionPage>();
                    viewModel = Resolver.Resolve<ExceptionPageModel>();
                    break;
                case PresentationMode.AfterAppUpdateDataUpdate:
                    navigablePage = Resolver.Resolve<AfterAppUpdateDataUpdatePage>();
                    viewModel = Resolver.Resolve<AfterAppUpdateDataUpdatePageModel>();
                    break;
            }

            if (navigablePage == null || viewModel == null)
            {
                throw new ArgumentNullException(nameof(mode), @"Cannot resolve Start Page");
            }

            SetCurrentNavigablePageHolder(navigablePage);
            // Dropping every messenger subscription also removes the constructor's one, so the
            // LanguageChanged handler is added again on the next line.
            Utilities.Messaging.Messenger._unsubscribeAll();
            _messenger.Subscribe(this, MessageKeys.LanguageChanged, messenger => RefreshAllViews());
            _isNavigationAllowed = true;

            _titleBarService.SwitchToDefaultColor();
            // The page is wrapped in a CustomNavigationPage, which ChangeApplicationMode later
            // recognises as a NavigationPage so it can insert or push pages instead of replacing
            // MainPage.
            var navPage = new CustomNavigationPage(navigablePage);
            Application.Current.MainPage = navPage;

            _currentPresentationMode = mode;
            navigablePage.BindingContext = viewModel;

            if (mode == PresentationMode.TabletInApp)
            {
                await ShowView(NavigationTypeKey.DemoContentEntry);
            }
            else if (mode == PresentationMode.BeforeAppUpdateDataUpdate)
            {
                // Polls every 100 ms until no navigation holds the busy flag and some view is
                // current, so the notification appears over a real view. The mode is then reported
                // as ActiveMobile.
                while (IsBusy || CurrentView == NavigationTypeKey.None)
                {
                    await Task.Delay(100);
                }

                Resolver.Resolve<IPopupManager>().DisplayNotification(App.Notification.Title, App.Notification.Message, App.Notification.UrlTitle, App.Notification.UrlLink, App.Notification.Products);
                _currentPresentationMode = PresentationMode.ActiveMobile;
            }
            else if (mode == PresentationMode.ContentUpdateCheck)
            {
                // The check runs only when no update is in progress. The progress reporter is
                // shown while the availability data refreshes. The Updates view opens when there
                // is a content update or any document update; otherwise an alert says no update is
                // needed.
                var updateService = Resolver.Resolve<IUpdateService>();
                if (!updateService.IsDuringUpdate)
                {
                    Resolver.Resolve<IProgressReporterService>().Enable();
                    await updateService.RefreshContentAvailableDataAsync();
                    var contentAvailableData = updateService.ContentAvailableData;
                    Resolver.Resolve<IProgressReporterService>().Disable();

                    if (contentAvailableData.ContentUpdateAvailable || contentAvailableData.DocumentUpdates.Any())
                    {
                        await ShowView(NavigationTypeKey.Updates, contentAvailableData);
                    }
                    else
                    {
                        await Resolver.Resolve<IPopupManager>().DisplayAlert(App.Notification.Title, "Notification_Application_No_Need_to_Update".Localize(), "OK");
                    }
                }
            }
        }

        private void SetCurrentNavigablePageHolder(NavigablePage navigablePage)
        {
            _currentNavigablePageHolder.ChangeCurrentNavigablePage(navigablePage);
        }

        /// <summary>
        /// Returns false without changes when the current view model vetoes leaving, or when sales
        /// mode is requested while a navigation is busy. Otherwise it returns true once the new
        /// root page is in place.
        /// </summary>
        public async Task<bool> ChangeApplicationMode(PresentationMode mode)
        {
            bool allowed = await CheckIfNavigationAllowed();
            if (!allowed)
            {
                return false;
            }

            if (mode == PresentationMode.SalesInApp && IsBusy)
            {
                return false;
            }

            //-- it is very important to wait for the previous call to complete
            //-- as this method is asynchronous and also changes the visual 
            //-- structures, this can cause an inconsistent state
            await _changeAppModeSemaphore.WaitAsync();

            // The finally block releases the semaphore even when page resolution throws, so later
            // mode changes are not blocked.
            try
            {
                SetUpThreadCultureInfo();

                lock (_navigationLock)
                {
                    // The current element is pushed before it is nulled. This lets the sales
                    // branch back it up and lets the return from sales peek it back as the current
                    // element.
                    _backstackManager.Push(_currentNavigationHistoryElement);
                }

                CallOnViewDisappearing();
                _currentNavigationHistoryElement = null;

                ViewModelBase viewModel = null;

                var isBackstackRestored = false;
                var wasPreviousModeTablet = false;
                var startPage = _currentNavigablePageHolder.CurrentNavigablePage;
                // Any popout on the outgoing page is dismissed before the page's view is cleaned.
                startPage.DismissPopOut();

                // -- update constants
                AppConstants.Refresh();

                //-- clean up the view so all the references to the previous view model are gone
                CleanCurrentPage();

                NavigablePage navigablePage = null;

                if (_presentationService == null)
                {
                    _presentationService = Resolver.Resolve<IPresentationService>();
                }

                switch (mode)
                {
                    case PresentationMode.InitialLoading:
                        navigablePage = Resolver.Resolve<InitialLoadPage>();
                        viewModel = Resolver.Resolve<InitialLoadPageModel>();
                        break;

                    case PresentationMode.ActiveMobile:
                    case PresentationMode.TabletInApp:

                        // -- recreate backstack if the app is not resuming
                        if (!_presentationService.Paused)
                        {
                            // Only a fresh return to app mode restores the backed-up stack. A
                            // resume from pause keeps the stack as it is, and the result chooses
                            // between clearing the stack and rebuilding views below.
                            isBackstackRestored = RestoreNavigationStackFromBackup();
                        }

                        navigablePage = Resolver.Resolve<DashboardPage>();
                        navigablePage.BindingContext = null;
                        viewModel = Resolver.Resolve<DashboardPageViewModel>();

                        Resolver.Resolve<IRateRequestService>().OnResume();
                        Resolver.Resolve<IUpdateAppRequestService>().OnResume();

                        break;

                    case PresentationMode.SalesInApp:

                        // -- save the backstack to backup if the app is not resuming
                        if (!_presentationService.Paused)
                        {
                            // Backing up instead of unwinding lets the app history return after
                            // sales mode. wasPreviousModeTablet also makes the sales page go on
                            // top of the existing navigation page instead of replacing it.
                            _backstackManager.CreateBackup();
                            wasPreviousModeTablet = true;
                        }

                        navigablePage = Resolver.Resolve<SalesPage>();
                        navigablePage.BindingContext = null;
                        viewModel = Resolver.Resolve<SalesPageViewModel>();

                        // Rate and app update prompts are paused while sales mode is shown and
                        // resumed by the ActiveMobile and TabletInApp branch.
                        Resolver.Resolve<IRateRequestService>().OnSleep();
                        Resolver.Resolve<IUpdateAppRequestService>().OnSleep();

                        break;

                    case PresentationMode.Exception:
                        navigablePage = Resolver.Resolve<ExceptionPage>();
                        viewModel = Resolver.Resolve<ExceptionPageModel>();
                        break;

                    case PresentationMode.AfterAppUpdateDataUpdate:
                        navigablePage = Resolver.Resolve<AfterAppUpdateDataUpdatePage>();
                        viewModel = Resolver.Resolve<AfterAppUpdateDataUpdatePageModel>();
                        break;
                }

                if (!wasPreviousModeTablet)
                {
                    // On a fresh exit from sales mode, the element pushed above is peeked back as
                    // current, and sticky header mode is left.
                    if (_currentPresentationMode == PresentationMode.SalesInApp
                        && !Resolver.Resolve<IPresentationService>().Paused)
                    {
                        _enteredStickyHeader = false;
                        _currentNavigationHistoryElement = _backstackManager.Peek();
                    }
                    else
                    {
                        // In every other case, elements are popped toward the dashboard. The
                        // current element is null on the first pass, so at least one pop happens
                        // when two or more remain. Each later pass first tells the previous
                        // element's view model it is removed.
                        while (_backstackManager.Count > 1 && _currentNavigationHistoryElement?.NavigationTypeKey != NavigationTypeKey.Dashboard)
                        {
                            CallOnViewRemoved();
                            _currentNavigationHistoryElement = _backstackManager.Pop();
                        }

                        _currentNavigationHistoryElement = null;
                    }
                }

                // When nothing was restored, the stack is emptied. This covers both the unwinding
                // case and the entry into sales mode, after its backup was taken.
                if (!isBackstackRestored)
                {
                    // -- clear backstack, because sales app shouldn't remember the app navigation history
                    lock (_navigationLock)
                    {
                        _backstackManager.Clear();
                    }
                }
                else
                {
                    // A restored stack supplies the visible view through ChangeActualViewBack
                    // below, so the new page is told to skip its own OnViewReady.
                    navigablePage.SuppressOnViewReady();
                }

                if (navigablePage == null || viewModel == null)
                {
                    throw new ArgumentNullException(nameof(mode), @"Cannot resolve Start Page");
                }

                // -- set up the new current page
                SetCurrentNavigablePageHolder(navigablePage);

                Utilities.Messaging.Messenger._unsubscribeAll();
                _messenger.Subscribe(this, MessageKeys.LanguageChanged, messenger => RefreshAllViews());
                _isNavigationAllowed = true;
                _currentPresentationMode = mode;
                navigablePage.BindingContext = viewModel;

                // -- if the app is resuming and in sales mode, a portion of the navigation structure is regenerated
                if (isBackstackRestored)
                {
                    // -- regenerate the structure
                    RefreshAllViews();

                    // If the restored top element is sticky header content and a container exists,
                    // that container becomes the page's start view, and the flag is cleared so the
                    // next back step goes into the container.
                    if (_backstackManager.Count > 0 && _backstackManager.Peek().View is IStickyHeaderContent
                                                    && StickyHeaderContainer != null)
                    {
                        _currentNavigablePageHolder.CurrentNavigablePage.SetStartView((ContentView)StickyHeaderContainer);
                        _navigatedFromStickyHeader = false;
                    }

                    // With changingAppMode true, the top element is always popped and its view is
                    // placed through UpdateContentView, not the animated SetContentView.
                    await ChangeActualViewBack(true, true);
                }

                var mainPage = Application.Current.MainPage;
                // A MainPage that is not a NavigationPage is replaced outright with a new
                // CustomNavigationPage around the mode page.
                if (!(mainPage is NavigationPage multiNavigationPage))
                {
                    var nav = new CustomNavigationPage(navigablePage);
                    Application.Current.MainPage = nav;
                }
                else if (wasPreviousModeTablet)
                {
                    // Entering sales mode pushes the page without animation, so the app pages stay
                    // underneath.
                    await multiNavigationPage.PushAsync(navigablePage, false);
                }
                else
                {
                    // Otherwise the new page is inserted below all existing pages, which are then
                    // popped. Example: [Dashboard, Sales] becomes [New, Dashboard, Sales], and two
                    // pops leave [New].
                    var initialCount = multiNavigationPage.Navigation.NavigationStack.Count;
                    multiNavigationPage.Navigation.InsertPageBefore(navigablePage, multiNavigationPage.Navigation.NavigationStack.First());

                    while (initialCount > 0)
                    {
                        await multiNavigationPage.PopAsync(false);
                        initialCount--;
                    }
                }

                if (mode == PresentationMode.TabletInApp)
                {
                    await ShowView(NavigationTypeKey.DemoContentEntry);
                }
            }
            finally
            {
                _changeAppModeSemaphore.Release();
            }

            return true;
        }

        /// <summary>
        /// Sets the default culture for new threads from the user's settings, so views and view
        /// models built later format with that culture.
        /// </summary>
        private void SetUpThreadCultureInfo()
        {
            try
            {
                var cultureInfo = _userCurrentSettings.CultureInfo;
                CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
                CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
            }
            catch (Exception)
            {
                // no need to do anything on error, user will always have a proper configuration
            }
        }

        private bool RestoreNavigationStackFromBackup()
        {
            lock (_navigationLock)
            {
                return _backstackManager.RestoreFromBackup();
            }
        }

        public NavigationTypeKey CurrentView => _currentNavigationHistoryElement?.NavigationTypeKey ?? NavigationTypeKey.None;

        /// <summary>
        /// A new dictionary is built on every call, so the ProductList entry follows the country
        /// set at call time: China maps to ChinaProductLineView, any other country to
        /// ProductLineView. Content types missing here make GetViewType throw.
        /// </summary>
        private static Dictionary<ContentType, Type> ContentTypeToViewTypeDictionary() => new Dictionary<ContentType, Type>
            {
                // Data model
                { ContentType.ProductLine, typeof(ProductLineView) },
                { ContentType.Product, typeof(ProductView) },
                { ContentType.ProductList, LocalizationUtil.CompareToString(Countries.China, Resolver.Resolve<IUserCurrentSettings>().Country) ? typeof(ChinaProductLineView) : typeof(ProductLineView) },
                { ContentType.Industry, typeof(IndustryView) },

                // Channel content
                { ContentType.MyBusiness, typeof(MyBusinessView) },
                { ContentType.ProductFamily, typeof(IndustryView) },
                { ContentType.Application, typeof(ApplicationItemView) },
                { ContentType.ServiceOffering, typeof(ServiceOfferingView) },
                { ContentType.InstallBase, typeof(InstallBaseView) },
                { ContentType.NewsOverview, typeof(NewsOverviewListView) },
                { ContentType.NewsNotifications, typeof(NewsNotificationsOverviewListView) }
            };

        /// <summary>
        /// Rebuilds views after a language change. The rebuild is posted to the main thread while
        /// the navigation lock is held, and the post happens with _isNavigationAllowed cleared.
        /// </summary>
        public void RefreshAllViews()
        {
            _isNavigationAllowed = false;
            lock (_navigationLock)
            {
                AppConstants.Refresh();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The current element is rebuilt first. Inside the container, the container's
                    // content is replaced. Otherwise the page refreshes with the new view, and its
                    // view model gets OnViewAppearing again.
                    if (_currentNavigationHistoryElement != null)
                    {
                        await RefreshNavigationHistoryElementAsync(_currentNavigationHistoryElement);

                        if (_enteredStickyHeader && _currentNavigationHistoryElement.NavigationTypeKey != NavigationTypeKey.ContentEntry)
                        {
                            StickyHeaderContainer.UpdateContentView(_currentNavigationHistoryElement.View);
                        }
                        else
                        {
                            var view = _currentNavigationHistoryElement.View;
                            _currentNavigablePageHolder.CurrentNavigablePage.RefreshView(view);
                            (_currentNavigationHistoryElement.View.BindingContext as ViewModelBase)?.OnViewAppearing();
                        }
                    }

                    //-- refresh start page
                    if (_currentNavigablePageHolder.CurrentNavigablePage is IRefreshable currentPage)
                    {
                        // The start page is refreshed with the current view model, which is null
                        // when there is no current element or view.
                        var viewModel = _currentNavigationHistoryElement?.View?.BindingContext;
                        currentPage.Refresh(viewModel as ViewModelBase);
                    }

                    //-- Updates navigation history element for references to names that have changed
                    foreach (var navigationHistoryElement in _backstackManager.Elements)
                    {
                        // Each history element is rebuilt through the async void wrapper, so these
                        // rebuilds are started but not awaited.
                        RefreshNavigationHistoryElement(navigationHistoryElement);
                    }
                });
                _isNavigationAllowed = true;
            }

            RaiseEvent();
        }

        /// <summary>
        /// The async void wrapper lets the refresh loop start each rebuild without awaiting it.
        /// Exceptions from these rebuilds do not reach the caller.
        /// </summary>
        private async void RefreshNavigationHistoryElement(NavigationHistoryElement navigationHistoryElement)
        {
            await RefreshNavigationHistoryElementAsync(navigationHistoryElement);
        }

        /// <summary>
        /// Rebuilds an element's view after the old view model has been cleaned. The navigation
        /// element is reloaded by content key, and its product line type and view type are derived
        /// again, so the new view uses current names.
        /// </summary>
        private async Task RefreshNavigationHistoryElementAsync(NavigationHistoryElement navigationHistoryElement)
        {
            if (navigationHistoryElement == null)
            {
                return;
            }

            if (navigationHistoryElement.View != null)
            {
                (navigationHistoryElement.View.BindingContext as ICleanable)?.Cleanup();
            }

            if (navigationHistoryElement.NavigationElement?.ContentItem != null)
            {
                navigationHistoryElement.NavigationElement = _navigationElementService.GetForContentKey(navigationHistoryElement.NavigationElement.ContentItem.Key, true, false);
                SetNavigationElementForProductLine(navigationHistoryElement.NavigationElement);

                var viewLookUpDictionary = ContentTypeToViewTypeDictionary();
                if (viewLookUpDictionary.ContainsKey(navigationHistoryElement.NavigationElement.ContentItem.Type))
                {
                    navigationHistoryElement.NavigationElement.ViewType = viewLookUpDictionary[navigationHistoryElement.NavigationElement.ContentItem.Type];
                }
            }

            ContentView newView;
            // Elements keyed None come from ShowView with a navigation element and are rebuilt
            // from it. ContentEntry is rebuilt with an empty string. Other keys use the navigation
            // element, or the model element when there is none.
            if (navigationHistoryElement.NavigationTypeKey == NavigationTypeKey.None)
            {
                newView = await _navigationViewFactory.GenerateViewWithDataFor(navigationHistoryElement.NavigationElement);
            }
            else if (navigationHistoryElement.NavigationTypeKey == NavigationTypeKey.ContentEntry)
            {
                newView = await _navigationViewFactory.GenerateViewWithDataFor(navigationHistoryElement.NavigationTypeKey, string.Empty);
            }
            else
            {
                newView = await _navigationViewFactory.GenerateViewWithDataFor(navigationHistoryElement.NavigationTypeKey,
                                                                               navigationHistoryElement.NavigationElement ?? navigationHistoryElement.ModelElement);
            }

            navigationHistoryElement.View = newView;
        }

        private void RaiseBeforeEvent()
        {
            if (_currentPresentationMode == PresentationMode.ActiveMobile
                || _currentPresentationMode == PresentationMode.SalesInApp
                || _currentPresentationMode == PresentationMode.TabletInApp)
            {
                _messenger.Send(MessageKeys.NavigationChanging);
            }
        }

        private void RaiseEvent()
        {
            if (_currentPresentationMode == PresentationMode.ActiveMobile
                || _currentPresentationMode == PresentationMode.SalesInApp
                || _currentPresentationMode == PresentationMode.TabletInApp)
            {
                _messenger.Send(MessageKeys.NavigationChanged);
            }
        }

        /// <summary>
        /// Takes one step back only when the stack has an element; otherwise it does nothing.
        /// </summary>
        public async Task NavigateBack()
        {
            if (IsNavigationBackAvailable)
            {
                await NavigateBack(1);
            }
        }

        public PresentationMode CurrentPresentationMode => _currentPresentationMode;

        /// <summary>
        /// A key found in history is reached by going back that many steps. A position of 0, which
        /// GetElementPositionInHistory returns when the key is absent, opens the view fresh
        /// instead.
        /// </summary>
        public async Task NavigateBackOrShow(NavigationTypeKey navigationTypeKey, object parameter = null)
        {
            var elementPosition = GetElementPositionInHistory(navigationTypeKey);
            if (elementPosition > 0)
            {
                await NavigateBack(elementPosition);
            }
            else
            {
                await ShowView(navigationTypeKey, parameter);
            }
        }

        /// <summary>
        /// Leaves the current view and goes back viewCount steps. The view model can veto first.
        /// Intermediate elements are popped here, and ChangeActualViewBack performs the final pop
        /// and the view switch.
        /// </summary>
        public async Task NavigateBack(int viewCount)
        {
            var allowed = await CheckIfNavigationAllowed();
            if (!allowed)
            {
                return;
            }

            await NavigationAction(async () =>
            {
                lock (_navigationLock)
                {
                    // Returns before the disappearing and removed callbacks run on the current
                    // view model.
                    if (IsBusy)
                    {
                        // A false result from inside the action still passes through
                        // NavigationAction's finally block and its CurrentDetailChanged message.
                        return false;
                    }

                    lock (_busyFlagLock)
                    {
                        IsBusy = true;
                    }

                    CallOnViewDisappearing();
                    CallOnViewRemoved();

                    // The count is capped at the stack size, and this loop pops all but one.
                    // Example: viewCount 3 with Count 5 pops twice here, and ChangeActualViewBack
                    // pops the third. viewCount 10 with Count 2 becomes 2 and pops once here.
                    viewCount = Math.Min(viewCount, _backstackManager.Count);
                    while (viewCount > 1)
                    {
                        _currentNavigationHistoryElement = _backstackManager.Pop();
                        viewCount--;
                    }
                }

                await ChangeActualViewBack();

                lock (_busyFlagLock)
                {
                    IsBusy = false;
                }

                return true;
            });
        }

        /// <summary>
        /// Returns 0 when the key is not in history; otherwise it returns the position
        /// BackstackManager reports.
        /// </summary>
        private int GetElementPositionInHistory(NavigationTypeKey navigationTypeKey)
        {
            if (!_backstackManager.Contains(navigationTypeKey))
            {
                return 0;
            }

            return _backstackManager.ElementPosition(navigationTypeKey);
        }

        /// <summary>
        /// Restores the previous view. switchView false pops and runs the back hooks without
        /// swapping views. changingAppMode forces a pop and a quiet content update.
        /// forceCleanUpBackstack drains the modal stack and then pops one main element.
        /// </summary>
        private async Task ChangeActualViewBack(bool switchView = true, bool changingAppMode = false, bool forceCleanUpBackstack = false)
        {
            // True when a sticky header view is current and it is a root-type view, or the
            // container asks to exit.
            var stickyHeaderShouldChangeContent = InStickyHeader && ShouldExitStickyHeaderOnBack(_currentNavigationHistoryElement?.View);

            //-- if we are at root or on way to root, exit sticky header mode
            if (stickyHeaderShouldChangeContent || _backstackManager.Count < 2)
            {
                // Writing the backing field skips the property setter, so
                // _lastStickyHeaderContainer keeps its value for the re-entry branch further down.
                _enteredStickyHeader = false;
                _stickyHeaderContainer = null;
            }

            // Attempt to manually restore second level view
            if (InStickyHeader && _currentNavigationHistoryElement?.NavigationTypeKey == NavigationTypeKey.DocumentDetails)
            {
                // A document details view that recorded the view it came from is restored by
                // showing that content again, without popping the back stack. A ModalClose message
                // is still sent.
                var documentDetailsViewModel = _currentNavigationHistoryElement.View.BindingContext as DocumentsDetailsViewModel;
                if (documentDetailsViewModel?.PreviousViewParameter != null)
                {
                    await ShowStickyHeaderContent(NavigationTypeKey.DocumentDetails, documentDetailsViewModel.PreviousViewParameter);
                    _messenger.Send(MessageKeys.ModalClose);
                    return;
                }
            }

            // Because a content change already nulled the container, this pops in every case but
            // one: a container is still set, the last switch did not leave it, no mode change
            // runs, and it is at its third level with no modal showing. Then the current element
            // is shown again.
            if (_navigatedFromStickyHeader || changingAppMode || StickyHeaderContainer == null || !(stickyHeaderShouldChangeContent || (StickyHeaderContainer.CurrentNavigationLevel == NavigationLevel.Third && !StickyHeaderContainer.IsShowingModal)))
            {
                // The modal stack is served before the main stack. With forced cleanup, every
                // modal element is popped, then one main element; otherwise only the top modal
                // element is popped.
                if (!_backstackManager.IsModalStackEmpty)
                {
                    if (forceCleanUpBackstack)
                    {
                        while (!_backstackManager.IsModalStackEmpty)
                        {
                            _currentNavigationHistoryElement = _backstackManager.PopModal();
                        }
                        _currentNavigationHistoryElement = _backstackManager.Pop();
                    }
                    else
                    {
                        _currentNavigationHistoryElement = _backstackManager.PopModal();
                    }
                }
                else if (StickyHeaderContainer != null && StickyHeaderContainer.IsShowingModal)
                {
                    // When the container shows a modal, the page switches back to the container if
                    // needed and the modal closes. The method returns there, skipping analytics
                    // and the ModalClose message.
                    _currentNavigationHistoryElement = _backstackManager.Pop();
                    if (StickyHeaderContainer.CurrentView != _currentNavigationHistoryElement.View)
                    {
                        _navigatedFromStickyHeader = false;
                        await _currentNavigablePageHolder.CurrentNavigablePage.SwitchView((ContentView)StickyHeaderContainer, false, OnViewChangedBack);
                    }

                    StickyHeaderContainer.CloseModal();
                    return;
                }
                else
                {
                    _currentNavigationHistoryElement = _backstackManager.Pop();
                }
            }

            if (_currentNavigationHistoryElement != null)
            {
                //-- Trace navigation back for google analytics
                if (_currentNavigationHistoryElement.NavigationElement != null)
                {
                    // Back steps are tracked by content type when the element has a navigation
                    // element, and by navigation key otherwise.
                    TraceNavigationToAnalytics(_currentNavigationHistoryElement.NavigationElement);
                }
                else
                {
                    TraceNavigationToAnalyticsAsync(_currentNavigationHistoryElement.NavigationTypeKey);
                }

                if (switchView)
                {
                    // The TaskCompletionSource lets the caller await the main-thread work and
                    // receive any exception it throws.
                    var tcs = new TaskCompletionSource<bool>(); 
                    var newView = _currentNavigationHistoryElement.View;

                    Device.BeginInvokeOnMainThread(async () => 
                    {
                        try
                        {
                            // Three cases are handled. A full view over the container either
                            // returns to the container or switches to another full view. Content
                            // inside the container is replaced in place. Outside sticky header
                            // mode, a remembered container is entered again, otherwise sticky
                            // header mode is left.
                            if (_enteredStickyHeader)
                            {
                                if (_navigatedFromStickyHeader)
                                {
                                    // The page returns to the container when the target is the
                                    // container's current view, a container modal is open, or
                                    // multi-selection is on and the target is not a news item. An
                                    // open modal is shown again on top.
                                    if (ReferenceEquals(StickyHeaderContainer.CurrentView, newView)
                                        || StickyHeaderContainer.IsShowingModal
                                        || (StickyHeaderContainer.MultiSelectionEnabled() && newView.GetType() != typeof(NewsItemView)))
                                    {
                                        await _currentNavigablePageHolder.CurrentNavigablePage.SwitchView((ContentView)StickyHeaderContainer, false, OnViewChangedBack);
                                        if (StickyHeaderContainer.IsShowingModal)
                                        {
                                            await StickyHeaderContainer.ShowModal(StickyHeaderContainer.CurrentView, true);
                                        }

                                        _navigatedFromStickyHeader = false;
                                    }
                                    else
                                    {
                                        await _currentNavigablePageHolder.CurrentNavigablePage.SwitchView(newView, false, OnViewChangedBack);
                                    }
                                }
                                else
                                {
                                    if (changingAppMode)
                                    {
                                        StickyHeaderContainer.UpdateContentView(newView);
                                    }
                                    else
                                    {
                                        //-- set content quietly without animations
                                        await StickyHeaderContainer.SetContentView(newView, true);
                                    }

                                    await OnViewChangedBack();
                                }
                            }
                            else
                            {
                                // Assigning through the property lets its setter rule update
                                // _lastStickyHeaderContainer. The flags mark that a full view now
                                // covers the re-entered container.
                                if (_lastStickyHeaderContainer != null)
                                {
                                    _navigatedFromStickyHeader = true;
                                    _enteredStickyHeader = true;
                                    StickyHeaderContainer = _lastStickyHeaderContainer;
                                }
                                else
                                {
                                    _enteredStickyHeader = false;
                                    StickyHeaderContainer = null;
                                }

                                await _currentNavigablePageHolder.CurrentNavigablePage.SwitchView(newView, false, OnViewChangedBack);
                            }

                            //-- Operation is completed
                            lock (_busyFlagLock)
                            {
                                // Back navigation through this branch ends here, so IsBusy is
                                // cleared before the awaiting caller resumes.
                                IsBusy = false;
                            }

                            tcs.SetResult(true);
                        }
                        catch (Exception ex)
                        {
                            tcs.SetException(ex);
                        }
                    });

                    await tcs.Task;
                }
                else
                {
                    // Without a view switch, the back hooks and navigation events still run.
                    await OnViewChangedBack();
                }

                _messenger.Send(MessageKeys.ModalClose);
            }
        }

        /// <summary>
        /// A null view never forces an exit. With no container, shouldLeave defaults to true, so
        /// any non-null view then counts as a reason to leave.
        /// </summary>
        private bool ShouldExitStickyHeaderOnBack(ContentView currentView)
        {
            if (currentView == null)
            {
                return false;
            }

            var shouldLeave = StickyHeaderContainer?.ShouldExitStickyHeader() ?? true;
            return (currentView.BindingContext is StickyHeaderRootViewModel ||
                currentView is AZView ||
                currentView is BirdsEyeView) || shouldLeave;
        }

        /// <summary>
        /// Runs as the completion callback of SwitchView, or directly after in-container content
        /// changes. It announces the change, reopens navigation and lets an IBackable view model
        /// react before NavigationChanged is sent.
        /// </summary>
        private async Task OnViewChangedBack()
        {
            RaiseBeforeEvent();
            _currentNavigablePageHolder.CurrentNavigablePage.DismissPopOut();
            _isNavigationAllowed = true;
            await ExecuteOnBack();
            RaiseEvent();
        }

        private async Task ExecuteOnBack()
        {
            if (_currentNavigationHistoryElement?.View?.BindingContext is IBackable backable)
            {
                await backable.OnBackAsync();
            }
        }

        /// <summary>
        /// Resolves the navigation element by content id, then follows the same path as a direct
        /// ShowView call.
        /// </summary>
        public async Task<bool> ShowViewByContentId(string cid)
        {
            var navigationElement = Resolver.Resolve<INavigationElementService>().Get(cid);
            return await ShowView(navigationElement);
        }

        /// <summary>
        /// Shows content by navigation element. The current element is pushed and the busy flag is
        /// claimed. If the element's parent chain leads to a known root, that root is shown and the
        /// container navigates straight to the element.
        /// </summary>
        public async Task<bool> ShowView(NavigationElement navigationElement, bool forward = true)
        {
            var allowed = await CheckIfNavigationAllowed();
            if (!allowed)
            {
                return false;
            }

            try
            {
                lock (_navigationLock)
                {
                    // Only allow to navigate view once after another
                    if (IsBusy)
                    {
                        return false;
                    }

                    lock (_busyFlagLock)
                    {
                        IsBusy = true;
                    }

                    _backstackManager.Push(_currentNavigationHistoryElement); // Attention: currentNavigationHistoryElement will later be overwritten by the new value.
                }

                // CallOnViewDisappearing has to be after the _backstackManager.Push(_currentNavigationHistoryElement) to avoid race condition with its usage in the Push method, especially in StickyHeader case 
                CallOnViewDisappearing();

                TraceNavigationToAnalytics(navigationElement);

                bool navigatingFromRoot = false;

                //-- try to get root name
                var parentEl = navigationElement.Parent;
                // The list gets the element and every ancestor except the topmost one. The topmost
                // parent's content key selects the root view. Example: P under F under R gives [P,
                // F], and R's key is mapped to the root.
                var list = new List<NavigationElement> { navigationElement };
                while (parentEl != null)
                {
                    if (parentEl.Parent != null)
                    {
                        list.Add(parentEl);
                        parentEl = parentEl.Parent;
                    }
                    else
                    {
                        try
                        {
                            // If the key does not map to a root or showing it fails,
                            // navigatingFromRoot stays false and the element opens as a normal
                            // full view.
                            var root = RootElementNames.ToNavigationTypeKey(parentEl.ContentKey);
                            await ShowViewInternal(root, null, true);

                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                //Delay in show root view is necessary to avoid crash because in some use cases we navigate back multiple times very fast.
                                await Task.Delay(10);
                            }
                            navigatingFromRoot = true;
                        }
                        catch (Exception)
                        {
                            navigatingFromRoot = false;
                        }

                        break;
                    }
                }

                if (navigatingFromRoot && InStickyHeader && list.Any())
                {
                    list.Reverse();
                    // After reversing, [P, F] becomes [F, P]. Its count of 2 is cast to the level,
                    // and the container jumps to P without animations.
                    var sticky2LevelCount = (NavigationLevel)list.Count;
                    if (StickyHeaderContainer != null)
                    {
                        await StickyHeaderContainer.NavigateWithoutAnimations(list.Last(), sticky2LevelCount);
                    }

                    // The empty action only runs NavigationAction's bookkeeping: it resets the
                    // flag and sends CurrentDetailChanged.
                    return await NavigationAction(async () =>
                    {
                        return await Task.FromResult(true);
                    });
                }

                // A product line may first be retyped to ProductList, so the view type lookup and
                // the screen name use the retyped content.
                SetNavigationElementForProductLine(navigationElement);

                navigationElement.ViewType = GetViewType(navigationElement.ContentItem.Type);

                LogNavigation(navigationElement);

                //Current view must be set before calling OnViewAppearing to enabled proper error handling
                _currentNavigationHistoryElement = new NavigationHistoryElement(navigationElement, null, NavigationTypeKey.None);
                // Elements created here use the key None, which
                // RefreshNavigationHistoryElementAsync relies on to rebuild them from the
                // navigation element.
                var newView = await _navigationViewFactory.GenerateViewWithDataFor(navigationElement);
                _currentNavigationHistoryElement.View = newView;
                CallOnViewAppearing();

                return await NavigationAction(async () =>
                {
                    return await SwitchView(newView, forward);
                });
            }
            catch (Exception)
            {
                //Go back to the previous state of the backstack
                _currentNavigationHistoryElement = _backstackManager.Pop();
                // On any failure the pushed element is popped back as current and told it is
                // appearing again. The busy flag is released, and the exception is rethrown to the
                // caller.
                CallOnViewAppearing();

                lock (_busyFlagLock)
                {
                    IsBusy = false;
                }

                throw;
            }
        }

        /// <summary>
        /// Sends a hit with the current screen name (GA tracking)
        /// </summary>
        /// <param name="navigationElement"></param>
        private void TraceNavigationToAnalytics(NavigationElement navigationElement)
        {
            // A missing content item gives an empty content key and the screen name Other View.
            var screenName = GetScreenNameForNavigationElement(navigationElement);
            var contentKey = string.Empty;
            if (navigationElement.ContentItem != null)
            {
                contentKey = navigationElement.ContentItem.Key;
            }

            GoogleAnalyticsGateway.TrackScreen(screenName, contentKey);
        }

        /// <summary>
        /// Gets the screen name for a navigation type (GA tracking)
        /// </summary>
        /// <param name="navigationType"></param>
        private static string GetScreenNameForNavigationType(NavigationTypeKey navigationType)
        {
            // The name comes from the EnumDescriptionAttribute on the enum field, with Other View
            // as the fallback. Each key is looked up once and then cached. The lock is needed
            // because TraceNavigationToAnalyticsAsync calls this from pool threads.
            string currentScreenName;
            lock (NavigationNames)
            {
                if (!NavigationNames.TryGetValue(navigationType, out currentScreenName))
                {
                    var field = navigationType.GetType().GetRuntimeField(navigationType.ToString());
                    var attribute = field.GetCustomAttribute<EnumDescriptionAttribute>();
                    if (attribute != null)
                    {
                        currentScreenName = attribute.Name;
                    }
                    else
                    {
                        currentScreenName = "Other View";
                    }

                    NavigationNames.Add(navigationType, currentScreenName);
                }
            }

            return currentScreenName;
        }

        /// <summary>
        /// Gets the screen name for a navigation element (GA tracking)
        /// </summary>
        /// <param name="navigationElement"></param>
        private static string GetScreenNameForNavigationElement(NavigationElement navigationElement)
        {
            // Unlisted content types and a null content item keep Other View. ContentType.Null
            // gets Other Navigation instead.
            var currentScreenName = "Other View";
            switch (navigationElement.ContentItem?.Type)
            {
                case ContentType.Product:
                    currentScreenName = "Product Detail View";
                    break;
                case ContentType.ProductFamily:
                    currentScreenName = "Product Family View";
                    break;
                case ContentType.ProductLine:
                    currentScreenName = "Product Line View";
                    break;
                case ContentType.ProductList:
                    currentScreenName = "Product List View";
                    break;
                case ContentType.Root:
                    currentScreenName = "Dashboard View";
                    break;
                case ContentType.MyBusiness:
                    currentScreenName = "Business View";
                    break;
                case ContentType.AllOffers:
                    currentScreenName = "AtoZ View";
                    break;
                case ContentType.DocumentLibrary:
                    currentScreenName = "Document View";
                    break;
                case ContentType.Application:
                    currentScreenName = "Application";
                    break;
                case ContentType.InstallBase:
                    currentScreenName = "Install Base";
                    break;
                case ContentType.ServiceOffering:
                    currentScreenName = "Service Offering";
                    break;
                case ContentType.Null:
                    currentScreenName = "Other Navigation";
                    break;
                case ContentType.LifeCycle:
                    currentScreenName = "Lifecycle Management Family";
                    break;
                case ContentType.NewsOverview:
                    currentScreenName = "News overview list View";
                    break;
            }

            return currentScreenName;
        }

        private void SetNavigationElementForProductLine(NavigationElement navigationElement)
        {
            if (navigationElement?.ContentItem == null)
            {
                return;
            }

            // Only product lines change: the element's own ContentItem is retyped in place, which
            // changes both its view type and screen name for every later use.
            if (navigationElement.ContentItem.Type == ContentType.ProductLine) // only modify in case of product line
            {
                //-- we must trigger the check if the subitem is not loaded yet
                //-- to have the correct data here
                if (navigationElement.SubItems == null || navigationElement.SubItems.Count == 0)
                {
                    // Sub-items are loaded here when missing, because the retype decision needs
                    // the first sub-item.
                    _navigationElementService.FillSubItems(navigationElement);
                }

                if (navigationElement.SubItems?.Count > 0)
                {
                    // Example: a product line whose first sub-item is a Product becomes
                    // ProductList; if the first sub-item is another product line, the type stays
                    // ProductLine.
                    if (navigationElement.SubItems[0]?.ContentItem?.Type == ContentType.Product)
                    {
                        navigationElement.ContentItem.Type = ContentType.ProductList;
                    }
                }
            }
        }

        private static void LogNavigation(NavigationElement navigationElement)
        {
        }

        private Type GetViewType(ContentType type)
        {
            // Any content type missing from the table throws ArgumentException, which ShowView's
            // catch turns into a restored back stack before rethrowing.
            if (!ContentTypeToViewTypeDictionary().TryGetValue(type, out var viewType))
            {
                throw new ArgumentException($"There's no view defined for type {type}");
            }

            return viewType;
        }

        public async Task<bool> ShowView(NavigationTypeKey navigationTypeKey, object navigationParameter = null, bool forward = true, bool addToNavStack = true, bool forceSingleView = false, bool navigationFromSearchHeader = false, bool clearStack = false, bool forceRestart = false)
        {
            // A clear-stack or restart request goes straight to ShowRootView and ignores the other
            // options.
            if (clearStack || forceRestart)
            {
                return await ShowRootView(navigationTypeKey, navigationParameter);
            }

            var allowed = await CheckIfNavigationAllowed();
            if (!allowed)
            {
                return false;
            }

            lock (_navigationLock)
            {
                // Only allow to navigate view once after another
                if (CurrentView == navigationTypeKey && (navigationParameter == null || forceSingleView))
                {
                    // The same key is ignored when no parameter is given or a single view is
                    // forced. With a parameter, the same key can be shown again with new data.
                    return false;
                }

                if (IsBusy)
                {
                    return false;
                }

                lock (_busyFlagLock)
                {
                    IsBusy = true;
                }

                CallOnViewDisappearing();

                if (_currentNavigationHistoryElement != null)
                {
                    if (addToNavStack)
                    {
                        // SelectedContentDetails views are never kept in history, so back skips
                        // over them.
                        if (_currentNavigationHistoryElement.NavigationTypeKey != NavigationTypeKey.SelectedContentDetails)
                        {
                            if (_enteredStickyHeader && !_navigatedFromStickyHeader &&
                                StickyHeaderContainer.IsShowingModal)
                            {
                                // While the container shows a modal, the current element goes on
                                // the modal stack, which ChangeActualViewBack empties before the
                                // main stack.
                                _backstackManager.PushModal(_currentNavigationHistoryElement);
                            }
                            else
                            {
                                _backstackManager.Push(_currentNavigationHistoryElement);

                                // When navigation came from the search header, the element just
                                // pushed is popped again at once, so the view is not kept in
                                // history.
                                if (navigationFromSearchHeader)
                                {
                                    _backstackManager.Pop();
                                }
                            }
                        }
                    }
                    else if (_enteredStickyHeader && !_navigatedFromStickyHeader)
                    {
                        // -- compare 3rd level items and clear backstack 
                        // -- fixes the back navigation from product details to non-matching application search
                        CleanupStickyHeaderBackstack();
                    }
                }
            }

            // If MyBusinessRoot is already in history, a back navigation returns to the existing
            // view instead of building a new one.
            if (navigationTypeKey == NavigationTypeKey.MyBusinessRoot)
            {
                var myBusiness = _backstackManager.Elements.ToList();
                //-- if cached, go back to the cached version
                //-- done to resolve a weird issue with nested fragments
                if (myBusiness.Any(x => x.NavigationTypeKey == navigationTypeKey))
                {
                    // The busy flag claimed above is cleared by ChangeActualViewBack's view
                    // switch.
                    await ChangeActualViewBack();
                    return true;
                }
            }

            return await ShowViewInternal(navigationTypeKey, navigationParameter, forward);
        }

        private void CleanupStickyHeaderBackstack()
        {
            // FindIndex returns -1 when no sticky header root view is in history, and then nothing
            // is popped.
            var firstElementIndex = _backstackManager.Elements.ToList().FindIndex(elem => elem.View is StickyHeaderRootView);
            if (firstElementIndex == -1)
            {
                return;
            }

            // Pops index + 1 elements. For index 2 that is three pops, and the element popped last
            // becomes current.
            for (var i = firstElementIndex + 1; i > 0; i--)
            {
                _currentNavigationHistoryElement = _backstackManager.Pop();
            }
        }

        /// <summary>
        /// Builds a view for a navigation key. Root keys whose view is a sticky header container
        /// also get their second-level content, and the current element is set to that content,
        /// while the page is switched to the container view.
        /// </summary>
        private async Task<bool> ShowViewInternal(NavigationTypeKey navigationTypeKey, object navigationParameter, bool forward)
        {
            TraceNavigationToAnalyticsAsync(navigationTypeKey, navigationParameter);

            var navigationElement = _navigationElementService.Get(navigationTypeKey);

            // Only OurBusinessRoot pushes the current element at this point, before it is replaced
            // below.
            if (navigationTypeKey == NavigationTypeKey.OurBusinessRoot)
            {
                _backstackManager.Push(_currentNavigationHistoryElement);
            }

            _currentNavigationHistoryElement = new NavigationHistoryElement(navigationElement ?? navigationParameter, null, navigationTypeKey);

            var newView = await _navigationViewFactory.GenerateViewWithDataFor(navigationTypeKey, navigationParameter ?? navigationElement);
            _currentNavigationHistoryElement.View = newView;

            if (_currentNavigationHistoryElement.NavigationElement != null)
            {
                _currentNavigationHistoryElement.NavigationElement.ViewType = newView.GetType();
            }

            // For these roots the factory's view is cast to a container, which throws
            // InvalidCastException if the view does not implement it. Without a parameter, the
            // value true is passed as factory data.
            if (navigationTypeKey == NavigationTypeKey.MyServicesRoot)
            {
                var stickyHeaderView = (IStickyHeaderContainer)_currentNavigationHistoryElement.View;
                const NavigationTypeKey servicesType = NavigationTypeKey.BottomMyServices;
                const string rootKey = "myServicesRoot";
                var navigationElemnt = _navigationElementService.Get(rootKey);
                var viewForNav = await _navigationViewFactory.GenerateViewWithDataFor(servicesType, navigationParameter ?? true);
                await stickyHeaderView.SetContentView(viewForNav, false);
                StickyHeaderContainer = stickyHeaderView;
                _enteredStickyHeader = true;
                _currentNavigationHistoryElement = new NavigationHistoryElement(navigationElemnt, viewForNav, servicesType);
            }
            else if (navigationTypeKey == NavigationTypeKey.OurBusinessRoot)
            {
                var stickyHeaderView = (IStickyHeaderContainer)_currentNavigationHistoryElement.View;
                const NavigationTypeKey businessType = NavigationTypeKey.BottomMyBusiness;
                const string rootKey = "ourBusinessRoot";
                var navigationElemnt = _navigationElementService.Get(rootKey);
                var viewForNav = await _navigationViewFactory.GenerateViewWithDataFor(businessType, navigationParameter ?? true);
                await stickyHeaderView.SetContentView(viewForNav, false);
                StickyHeaderContainer = stickyHeaderView;
                _enteredStickyHeader = true;
                _currentNavigationHistoryElement = new NavigationHistoryElement(navigationElemnt, viewForNav, businessType);
            }
            else if (new[] { NavigationTypeKey.EquipmentRoot, NavigationTypeKey.AtoZRoot }.Contains(navigationTypeKey))
            {
                // The second level takes its data from the container's current view model when it
                // provides a navigation element, otherwise true. With multi-selection on, the
                // container is moved to its second level with an empty element.
                var stickyHeaderView = (IStickyHeaderContainer)_currentNavigationHistoryElement.View;
                var contentViewModel = stickyHeaderView.CurrentView.BindingContext as StickyHeaderViewModelBase;
                var secondLevelType = navigationTypeKey == NavigationTypeKey.EquipmentRoot ? NavigationTypeKey.EquipmentGroupingList : NavigationTypeKey.AllOffersAtoZViewSecondLevel;
                var secondLevelView = await _navigationViewFactory.GenerateViewWithDataFor(secondLevelType, contentViewModel?.GetNavigationElement() ?? true);
                await stickyHeaderView.SetContentView(secondLevelView, false);
                StickyHeaderContainer = stickyHeaderView;

                if (StickyHeaderContainer.MultiSelectionEnabled())
                {
                    await StickyHeaderContainer.NavigateWithoutAnimations(new NavigationElement(), NavigationLevel.Second);
                }

                _enteredStickyHeader = true;
                _navigatedFromStickyHeader = false;
                _currentNavigationHistoryElement = new NavigationHistoryElement(null, secondLevelView, secondLevelType);
            }
            else if (navigationTypeKey == NavigationTypeKey.ApplicationList || navigationTypeKey == NavigationTypeKey.ContentList ||
                     navigationTypeKey == NavigationTypeKey.NewsOverviewList)
            {
                // The list roots pass the root view's binding context to the content view and
                // store it as the history element's model.
                var stickyHeaderView = (IStickyHeaderContainer)_currentNavigationHistoryElement.View;
                NavigationTypeKey contentKey;
                if (navigationTypeKey == NavigationTypeKey.ApplicationList)
                {
                    contentKey = NavigationTypeKey.ApplicationContentList;
                }
                else if (navigationTypeKey == NavigationTypeKey.ContentList)
                {
                    contentKey = NavigationTypeKey.CustomNavigationList;
                }
                else
                {
                    contentKey = NavigationTypeKey.NewsOverviewContentList;
                }

                var contentValue = newView.BindingContext;
                var viewForNav = await _navigationViewFactory.GenerateViewWithDataFor(contentKey, navigationParameter ?? contentValue);
                await stickyHeaderView.SetContentView(viewForNav, false);
                StickyHeaderContainer = stickyHeaderView;
                _enteredStickyHeader = true;
                _navigatedFromStickyHeader = false;
                _currentNavigationHistoryElement = new NavigationHistoryElement(contentValue, viewForNav, contentKey);
            }
            else if (navigationTypeKey == NavigationTypeKey.UpdatesRoot)
            {
                // The updates root places its content view inside the container, using the
                // parameter or the navigation element for the key.
                var stickyHeaderView = (IStickyHeaderContainer)_currentNavigationHistoryElement.View;
                const NavigationTypeKey viewTypeKey = NavigationTypeKey.UpdateContent;
                var navigationElemnt = navigationElement;
                var viewForNav = await _navigationViewFactory.GenerateViewWithDataFor(viewTypeKey, navigationParameter ?? navigationElemnt);
                await stickyHeaderView.SetContentView(viewForNav, false);
                StickyHeaderContainer = stickyHeaderView;
                _enteredStickyHeader = true;
                _navigatedFromStickyHeader = false;
                _currentNavigationHistoryElement = new NavigationHistoryElement(navigationElemnt, viewForNav, viewTypeKey);
            }
            else if (_enteredStickyHeader)
            {
                // Any other view shown while in sticky header mode covers the container, so the
                // flag marks it as navigated from the container.
                _navigatedFromStickyHeader = true;
            }

            // For container roots the current element is now the content view, so its view model
            // gets OnViewAppearing, not the container's.
            CallOnViewAppearing();
            return await NavigationAction(async () =>
            {
                return await SwitchView(newView, forward);
            });
        }

        /// <summary>
        /// Changes the content inside the container and keeps the back stack in step by comparing
        /// the container's navigation level before and after. Without a container, only analytics
        /// run.
        /// </summary>
        public async Task ShowStickyHeaderContent(NavigationTypeKey navigationTypeKey, object navigationParameter)
        {
            var element = navigationParameter as NavigationElement;
            var navigationElement = element ?? _navigationElementService.Get(navigationTypeKey);

            if (StickyHeaderContainer is object)
            {
                // Any modal is closed and the modal stack cleared before the content changes, and
                // wasShowingModal remembers whether one was open.
                var wasShowingModal = StickyHeaderContainer.IsShowingModal;
                StickyHeaderContainer.CloseModal();
                _backstackManager.ClearModalStack();

                var preShowNavigationLevel = StickyHeaderContainer.CurrentNavigationLevel;

                // A reusable current view on a container that refreshes views is updated in place
                // with a context from the factory, not rebuilt.
                if (StickyHeaderContainer.RefreshView && IsViewReusable(_currentNavigationHistoryElement.View))
                {
                    var navigationContext = _navigationViewFactory.GenerateStickyHeaderContext(navigationTypeKey, navigationParameter ?? navigationElement);
                    if (navigationContext != null)
                    {
                        await StickyHeaderContainer.UpdateCurrentView(navigationContext, navigationTypeKey, navigationParameter, navigationElement);
                    }
                }
                else
                {
                    if (StickyHeaderContainer.CurrentView.BindingContext is BaseProductViewModel product)
                    {
                        // If the same product is already shown, the method returns early, before
                        // the back stack changes and before analytics.
                        if (product.Element.ContentKey == navigationElement?.ContentKey)
                        {
                            return;
                        }
                    }

                    var newView = await _navigationViewFactory.GenerateViewWithDataFor(navigationTypeKey, navigationParameter ?? navigationElement);
                    if (newView != null)
                    {
                        await StickyHeaderContainer.SetContentView(newView, false);
                    }
                }

                var newNavigationHistoryElement = new NavigationHistoryElement(navigationElement, StickyHeaderContainer.CurrentView, navigationTypeKey) { ModelElement = navigationParameter };

                var navigationLevel = StickyHeaderContainer.CurrentNavigationLevel;

                // Example: the level was Second with a modal that is now closed, so it counts as
                // Third. If the new level is also Third, the stack is neither pushed nor popped.
                if ((wasShowingModal && !StickyHeaderContainer.IsShowingModal) ||
                    StickyHeaderContainer.MultiSelectionEnabled())
                {
                    //-- if container is not presenting a modal, stack has one more element
                    preShowNavigationLevel++;
                }

                // A deeper level pushes the element being left. A shallower one pops once per
                // level of difference, always leaving at least one element. Example: Third to
                // First runs the loop twice.
                if (navigationLevel > preShowNavigationLevel)
                {
                    _backstackManager.Push(_currentNavigationHistoryElement);
                }
                else if (navigationLevel < preShowNavigationLevel && (!StickyHeaderContainer.ShouldExitStickyHeader() || wasShowingModal))
                {
                    //-- Some navigation levels are not pushed on the stack
                    while (preShowNavigationLevel > navigationLevel)
                    {
                        if (_backstackManager.Count > 1)
                        {
                            _backstackManager.Pop();
                        }

                        preShowNavigationLevel--;
                    }
                }

                _currentNavigationHistoryElement = newNavigationHistoryElement;
            }

            GoogleAnalyticsGateway.TrackAction(Actions.SelectFromList, element?.ContentKey);
            TraceNavigationToAnalyticsAsync(navigationTypeKey, navigationParameter);
        }

        /// <summary>
        /// Only the view's own runtime type is checked for ReusableViewAttribute.
        /// </summary>
        private bool IsViewReusable<TView>(TView view)
        {
            if (view.GetType().GetTypeInfo().GetCustomAttribute<ReusableViewAttribute>() != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a root view after unwinding history to one element. Each popped element's view
        /// model is told it is removed, and sticky header mode is left, so back from the root goes
        /// to the remaining element.
        /// </summary>
        public async Task<bool> ShowRootView(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
        {
            var allowed = await CheckIfNavigationAllowed();
            if (!allowed)
            {
                return false;
            }

            lock (_navigationLock)
            {
                // Only allow to navigate view once after another
                if (IsBusy)
                {
                    return false;
                }

                if (CurrentView == navigationTypeKey)
                {
                    return false;
                }

                lock (_busyFlagLock)
                {
                    IsBusy = true;
                }

                CallOnViewDisappearing();

                while (_backstackManager.Count > 1)
                {
                    CallOnViewRemoved(_backstackManager.Pop());
                }

                //-- if backstack is empty and current view is rootview, save backstack
                //-- this is needed when user navigates from dashboard to search or back
                //-- while push of the backstack is done by the back navigation, this previous view is never pushed on the backstack
                if (_backstackManager.Count == 0 && _currentNavigationHistoryElement != null)
                {
                    // When the stack is already empty, the current view is pushed so back from the
                    // new root can return to it.
                    _backstackManager.Push(_currentNavigationHistoryElement);
                }

                // -- leaving sticky header mode
                _enteredStickyHeader = false;
                // The property setter is used here, so the outgoing container is remembered as the
                // last one.
                StickyHeaderContainer = null;
                _navigatedFromStickyHeader = false;
            }

            return await ShowViewInternal(navigationTypeKey, navigationParameter, true);
        }

        /// <summary>
        /// Displays a NavigablePage over the current screen.
        /// </summary>
        /// <param name="navigationTypeKey"></param>
        /// <param name="navigationParameter"></param>
        /// <returns></returns>
        public async Task<bool> ShowModal<TPage>(NavigationTypeKey navigationTypeKey, object navigationParameter = null) where TPage : NavigablePage, new()
        {
            // Shows a modal page over the current one. It checks no veto and refuses while busy or
            // while a modal element is already stacked.
            lock (_navigationLock)
            {
                // Only allow to navigate view once after another
                if (IsBusy || !_backstackManager.IsModalStackEmpty)
                {
                    return false;
                }

                lock (_busyFlagLock)
                {
                    IsBusy = true;
                }
            }

            var modalPage = await _navigationViewFactory.GenerateViewWithDataFor(navigationTypeKey, navigationParameter);
            var page = new TPage();
            // The generated view is placed in a fresh page of type TPage before the page is pushed
            // modally.
            await page.SwitchView(modalPage, true, null);

            _currentNavigablePageHolder.CurrentNavigablePage.DismissPopOut();
            // The current element moves onto the modal stack, but it stays current, so later
            // appearing and back calls act on the view underneath.
            var result = await NavigationAction(async () =>
            {
                RaiseBeforeEvent();
                _backstackManager.PushModal(_currentNavigationHistoryElement);
                await _currentNavigablePageHolder.CurrentNavigablePage.Navigation.PushModalAsync(page);
                return true;
            });

            // The busy flag is cleared even when NavigationAction skipped the action. In that case
            // the page was built but never shown, and the result is false.
            lock (_busyFlagLock)
            {
                IsBusy = false;
            }

            CallOnViewAppearing();
            RaiseEvent();
            return result;
        }

        /// <summary>
        /// Displays a ModalPage over the current screen.
        /// </summary>
        /// <param name="navigationTypeKey"></param>
        /// <param name="navigationParameter"></param>
        /// <returns></returns>
        public async Task<bool> ShowModal(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
        {
            // The flag is set before the modal is attempted and cleared only by CloseModal.
            IsInModal = true;
            return await ShowModal<ModalPage>(navigationTypeKey, navigationParameter);
        }

        public bool IsInModal { get; private set; }

        public async Task CloseModal()
        {
            var allowed = await CheckIfNavigationAllowed();
            if (!allowed)
            {
                return;
            }

            // Closes the topmost modal page if one exists. The popped modal's view model is told
            // it is disappearing, and the underlying view's IBackable hook runs. IsInModal is
            // cleared either way.
            await NavigationAction<Page>(async () =>
            {
                if (_currentNavigablePageHolder.CurrentNavigablePage.Navigation.ModalStack.Any())
                {
                    // Browser and media pages are not ModalPages, so the cast gives null and the
                    // disappearing call does nothing for them.
                    var modalPage = await _currentNavigablePageHolder.CurrentNavigablePage.Navigation.PopModalAsync() as ModalPage;
                    _backstackManager.PopModal();
                    CallOnModalDisappearing(modalPage);
                    await ExecuteOnBack();
                    _messenger.Send(MessageKeys.ModalClose);
                }

                IsInModal = false;

                return null;
            });
        }

        private static void CallOnModalDisappearing(ModalPage modalNavigationHistoryElement)
        {
            if (modalNavigationHistoryElement?.CurrentView?.BindingContext is ViewModelBase vm)
            {
                vm.OnViewDisappearing();
            }
        }

        private async void TraceNavigationToAnalyticsAsync(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
        {
            // Runs on a pool thread. Callers do not await it, because it is async void. Inside
            // sticky header mode, the container's navigation level is added to the screen name.
            await Task.Run(() =>
            {
                var currentScreenName = GetScreenNameForNavigationType(navigationTypeKey);

                if (InStickyHeader)
                {
                    currentScreenName += $" {StickyHeaderContainer?.CurrentNavigationLevel}";
                }

                // The content key is read from the parameter's ContentKey property by the
                // analytics helper.
                GoogleAnalyticsGateway.TrackScreen(currentScreenName, GoogleAnalyticsHelper.GetPropertyValue(navigationParameter, "ContentKey"));
            });
        }

        private async Task<bool> SwitchView(ContentView newView, bool forward)
        {
            // Forward navigation ends here. The page swaps views between the two navigation
            // events, and the busy flag claimed by the caller is released.
            RaiseBeforeEvent();

            _currentNavigablePageHolder.CurrentNavigablePage.DismissPopOut();
            await _currentNavigablePageHolder.CurrentNavigablePage.SwitchView(newView, forward, null);

            RaiseEvent();

            lock (_busyFlagLock)
            {
                IsBusy = false;
            }

            return true;
        }

        /// <summary>
        /// Returns to the dashboard by popping history. Nothing happens when the stack is already
        /// empty, and switchView false updates the state without swapping views.
        /// </summary>
        public async Task GoBackToTheDashboard(bool switchView)
        {
            var allowed = await CheckIfNavigationAllowed();
            if (!allowed)
            {
                return;
            }

            await NavigationAction(async () =>
            {
                lock (_navigationLock)
                {
                    if (_backstackManager.Count <= 0)
                    {
                        //Do not navigate back, because it is already on the dashboard
                        return false;
                    }

                    lock (_busyFlagLock)
                    {
                        IsBusy = true;
                    }

                    CallOnViewDisappearing();

                    // Pops until one element remains or the dashboard is current.
                    // ChangeActualViewBack then drains the modal stack and pops once more.
                    // Example: Count 4 with no dashboard gives three pops here and one there.
                    while (_backstackManager.Count > 1 && _currentNavigationHistoryElement.NavigationTypeKey != NavigationTypeKey.Dashboard)
                    {
                        CallOnViewRemoved();
                        _currentNavigationHistoryElement = _backstackManager.Pop();
                    }
                }

                await ChangeActualViewBack(switchView, false, true);

                lock (_busyFlagLock)
                {
                    IsBusy = false;
                }

                return true;
            });
        }

        private void CallOnViewAppearing()
        {
            // Views without a view model that derives from ViewModelBase get no appearing call.
            if (_currentNavigationHistoryElement?.View is null)
            {
                return;
            }

            if (_currentNavigationHistoryElement.View.BindingContext is ViewModelBase viewModel)
            {
                viewModel.OnViewAppearing();
            }
        }

        private void CallOnViewDisappearing()
        {
            if (_currentNavigationHistoryElement?.View?.BindingContext is ViewModelBase viewModel)
            {
                viewModel.OnViewDisappearing();
            }
        }


        /// <summary>
        /// Signal the viewModel that the specific view is about to be removed (backstack navigation)
        /// This allows the viewModel to clean up its references (such as image request streams.)
        /// </summary>
        private void CallOnViewRemoved()
        {
            // All tasks in the task manager are cancelled before the null check, so this happens
            // even when there is no view model.
            var viewModel = _currentNavigationHistoryElement?.View?.BindingContext as ViewModelBase;
            Services.TaskManager.TaskManager.CancelAllTasks();
            if (viewModel == null)
            {
                return;
            }

            viewModel.OnViewRemoved();
        }

        /// <summary>
        /// Signal the viewModel that the specific view is about to be removed (backstack navigation)
        /// (version for historyElements)
        /// This allows the viewModel to clean up its references (such as image request streams.)
        /// </summary>
        private static void CallOnViewRemoved(NavigationHistoryElement historyElement)
        {
            var viewModel = historyElement?.View?.BindingContext as ViewModelBase;
            // Same as the overload above, but for an element that is leaving history rather than
            // the current one.
            Services.TaskManager.TaskManager.CancelAllTasks();
            if (viewModel == null)
            {
                return;
            }

            viewModel.OnViewRemoved();
        }

        private async Task<bool> CheckIfNavigationAllowed()
        {
            // With no current view, nothing can veto, so navigation is allowed.
            if (_currentNavigationHistoryElement?.View == null)
            {
                return true;
            }

            if (!(_currentNavigationHistoryElement.View.BindingContext is INavigationCancelable viewModel))
            {
                return true;
            }

            // A view model that implements INavigationCancelable can refuse to be left, and the
            // caller then returns without navigating.
            return await viewModel.OnNavigatedFrom();
        }

        public bool IsInRoot
        {
            get
            {
                lock (_navigationLock)
                {
                    return _backstackManager.Count == 0;
                }
            }
        }

        public async Task<bool> NavigateBackBreadcrumb(int breadcrumbLevel)
        {
            // In quick access mode, level 0 first goes back Path.Count() - 1 steps toward the
            // root. The Path is computed again for each use below.
            if (AppRuntimeSettings.IsQuicksAccessPath && breadcrumbLevel == 0)
            {
                // Back to root                    
                await NavigateBack(Path.Count() - 1);

            }

            if (Path.Count() != 0)
            {
                // Portfolio folder views are in history but not in the Path, so each one found
                // among the inspected elements adds a step. Example: Path count 3, level 1, first
                // element a folder: elements 0 to 2 are inspected, negation is 1, and
                // NavigateBack(3).
                int negation = 0;
                //-- If Portfolio Folders are not included in Path, but included in backstack, it will fail, so we need to check routes, and increase negation
                var counter = Path.Count() - breadcrumbLevel;
                for (var i = 0; i < counter; i++)
                {
                    if (_backstackManager.Elements.ElementAt(i + negation).View is PortfolioFolderView)
                    {
                        negation++;
                        i--;
                    }
                }
                await NavigateBack(Path.Count() - breadcrumbLevel + negation);
            }

            return true;
        }

        public async Task ShowHamburgerMenu()
        {
            // The hamburger menu exists only on the dashboard page. Any other page makes this
            // throw InvalidOperationException.
            if (!(_currentNavigablePageHolder.CurrentNavigablePage is DashboardPage dashboardPage))
            {
                throw new InvalidOperationException($"Only dashboard supports hamburger menu");
            }

            await dashboardPage.ShowHamburgerMenu();
        }

        public async Task<object> CreateProductModel(NavigationElement element)
        {
            // A null element or missing content type counts as a product and builds product
            // details. Any other type builds product line details.
            var isContentTypeProduct = (element?.ContentItem?.Type ?? ContentType.Product) == ContentType.Product;
            var productType = isContentTypeProduct ? NavigationTypeKey.ProductDetails : NavigationTypeKey.ProductLineDetails;

            return await _navigationViewFactory.GenerateStickyHeaderContext(productType, element);
        }

        public async Task ShowModalInStickyHeader(NavigationTypeKey navigationTypeKey, object navigationParameter = null)
        {
            // Opens a view as a modal inside the container. It checks no veto and only refuses
            // while busy.
            lock (_navigationLock)
            {
                // Only allow to navigate view once after another
                if (IsBusy)
                {
                    return;
                }

                lock (_busyFlagLock)
                {
                    IsBusy = true;
                }
            }

            TraceNavigationToAnalyticsAsync(navigationTypeKey, navigationParameter);
            var element = navigationParameter as NavigationElement;
            var navigationElement = element ?? _navigationElementService.Get(navigationTypeKey);

            var newView = await _navigationViewFactory.GenerateViewWithDataFor(navigationTypeKey, navigationParameter ?? navigationElement);

            // If a container modal is already open, the element being left goes on the modal
            // stack. Otherwise it goes on the main stack, which CloseModalInStickyHeader pops.
            if (StickyHeaderContainer.IsShowingModal)
            {
                _backstackManager.PushModal(_currentNavigationHistoryElement);
            }
            else
            {
                _backstackManager.Push(_currentNavigationHistoryElement);
            }

            await StickyHeaderContainer.ShowModal(newView, false);

            _currentNavigationHistoryElement = new NavigationHistoryElement(navigationElement, newView, navigationTypeKey);

            lock (_busyFlagLock)
            {
                IsBusy = false;
            }
        }

        public void CloseModalInStickyHeader()
        {
            // A stacked modal element is popped first. The main stack is then popped as well, and
            // that pop gives the final current element.
            if (!_backstackManager.IsModalStackEmpty)
            {
                _currentNavigationHistoryElement = _backstackManager.PopModal();
            }

            StickyHeaderContainer?.CloseModal();
            _currentNavigationHistoryElement = _backstackManager.Pop();
        }

        public async Task<bool> ShowBrowser(string address, bool openInExternalBrowserAvailable = true)
        {
            // A null address returns true with nothing shown. On iOS an address starting with http
            // opens in the system browser.
            if (address is null)
            {
                return true;
            }

            if (Device.RuntimePlatform == Device.iOS && address.StartsWith("http"))
            {
                Device.OpenUri(new Uri(address));
                return true;
            }

            var networkService = Resolver.Resolve<INetworkManager>();
            // Online, a modal browser page opens and the trimmed address is set after the push.
            // Offline, an alert is shown instead. Both return true; false comes only when
            // NavigationAction skips the action.
            if (networkService.IsConnected)
            {
                GoogleAnalyticsGateway.TrackScreen("In App Browser View", "");
                return await NavigationAction(async () =>
                {
                    var browserPage = new BrowserPage();
                    var vm = Resolver.Resolve<BrowserPageViewModel>();
                    vm.OpenInExternalAvailable = openInExternalBrowserAvailable;
                    browserPage.BindingContext = vm;
                    await _currentNavigablePageHolder.CurrentNavigablePage.Navigation.PushModalAsync(browserPage);
                    vm.Address = address.Trim();
                    vm.LabelAddress = address.Trim();
                    return true;
                });
            }

            await _popupManager.DisplayAlert("MessageBox_NotOnlineTitle".Localize(),
                                             "MessageBox_NotOnlineContent".Localize(),
                                             "MessageBox_NotOnlineOkButton".Localize());

            return true;
        }

        public bool IsAnyKeyCurrentOrHistorical(params NavigationTypeKey[] navigationTypeKeys)
        {
            // Checks the current view and then the whole back stack. An empty key list returns
            // false.
            return navigationTypeKeys.Any(k => CurrentView == k) ||
                   navigationTypeKeys.Any(_backstackManager.Contains);
        }

        public async Task<bool> ShowDocument(DocumentItem item, bool isExternalDocument = false)
        {
            // The busy check here is made without the navigation lock. The result is false when
            // busy or when the media page could not be pushed.
            if (IsBusy)
            {
                return false;
            }

            lock (_busyFlagLock)
            {
                IsBusy = true;
            }

            // The document is handed to the media view model only after its page is on screen.
            MediaViewModel vm = await CreateMediaVM();

            if (vm != null)
            {
                RaiseBeforeEvent();
                GoogleAnalyticsGateway.TrackScreen($"Show Document: {item.DravevioDocumentId}", "");
                vm.ShowFile(item, isExternalDocument);
            }

            lock (_busyFlagLock)
            {
                IsBusy = false;
            }

            return vm != null;
        }

        public async Task<bool> ShowLocalFile(Guid guid)
        {
            if (IsBusy)
            {
                return false;
            }

            lock (_busyFlagLock)
            {
                IsBusy = true;
            }

            // Same flow as ShowDocument, for a personal file identified by its guid.
            MediaViewModel vm = await CreateMediaVM();

            if (vm != null)
            {
                RaiseBeforeEvent();
                GoogleAnalyticsGateway.TrackScreen($"Show Personal Document: {guid}", "");
                vm.ShowFile(guid);
            }

            lock (_busyFlagLock)
            {
                IsBusy = false;
            }

            return vm != null;
        }

        /// <summary>
        /// Creates a MediaPage (browser may show pdfs, videos and images) as a modal view.
        /// </summary>
        private async Task<MediaViewModel> CreateMediaVM()
        {
            // The lambda assigns the view model, which stays null when NavigationAction skips the
            // action.
            MediaViewModel vm = null;
            bool result = await NavigationAction(async () =>
            {
                var mediaPage = new MediaPage();
                vm = Resolver.Resolve<MediaViewModel>();
                mediaPage.BindingContext = vm;
                await _currentNavigablePageHolder.CurrentNavigablePage.Navigation.PushModalAsync(mediaPage);
                return true;
            });

            return result ? vm : null;
        }

        /// <summary>
        /// Navigation logic while leaving the current view, including locking and notifying other parties.
        /// </summary>
        private async Task<T> NavigationAction<T>(Func<Task<T>> action)
        {
            //-- do not allow
            if (!_isNavigationAllowed)
            {
                // A disallowed navigation returns default(T), which is false for bool and null for
                // reference types.
                return default(T);
            }

            lock (_navigationLock)
            {
                // Clearing the flag for the length of the action makes any nested or parallel
                // navigation through this method return default.
                _isNavigationAllowed = false;
            }

            // The flag is reset even if the action throws, and busy is cleared in that case, so
            // later navigation is not blocked.
            T result;
            try
            {
                result = await action();
            }
            catch
            {
                // On failure the busy flag is released before the exception is rethrown.
                lock (_busyFlagLock)
                {
                    IsBusy = false;
                }

                throw;
            }
            finally
            {
                lock (_navigationLock)
                {
                    _isNavigationAllowed = true;
                }
            }

            // Sent only when the action completes normally, including when the action itself
            // returns false.
            _messenger.Send(MessageKeys.CurrentDetailChanged);
            return result;
        }
    }
}
