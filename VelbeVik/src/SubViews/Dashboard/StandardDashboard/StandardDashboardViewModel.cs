/*
 * Backs the standard dashboard screen. It loads news, favourite and recently viewed products,
 * upcoming events, trainings and exclusive portfolio documents, using base-class services and a
 * unit of work for repository reads. The constructor starts every load. It blocks only on events
 * and trainings; news and the product lists finish later on the main thread or a background
 * thread. MessagingCenter navigation, user and portfolio messages refresh the lists or re-announce
 * them. Views learn of changes through weak, string-keyed events such as NewsListChanged and
 * FavoritesProductsChanged. Cleanup must run to drop the news-service handler and the four message
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.DashboardDynamicTiles;
using VelbeVik.Services.Document;
using VelbeVik.Services.Events;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.PriceList;
using VelbeVik.Services.Product;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Training;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.Application;
using VelbeVik.SubViews.Dashboard.Abstract;
using VelbeVik.SubViews.Events;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Icons;
using VelbeVik.VmServices.News;
using VelbeVik.VmServices.Rate;
using VelbeVik.VmServices.SocialMedia;
using VelbeVik.Navigator;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Dashboard.StandardDashboard
{
    /// <summary>
    /// Dashboard view model that combines the shared dashboard services from its base class with
    /// the document service, icon provider and tracking used for exclusive items and command
    /// tracking.
    /// </summary>
    public class StandardDashboardViewModel : BaseDashboardViewModel
    {
        private readonly INavigator _navigator;
        private readonly IDocumentService _documentService;
        private readonly IIconProvider _iconProvider;
        /// <summary>
        /// Guards _newsLoaded, which is written on a background task in LoadNews and read from
        /// message handlers.
        /// </summary>
        private readonly object _newsLoadedSyncObj = new object();
        /// <summary>
        /// Guards _recentlyViewedLoaded, which is set on a background task and read from navigation
        /// handlers.
        /// </summary>
        private readonly object _recentlyViewedLoadedSyncObj = new object();
        /// <summary>
        /// Login state read once at construction. FillEvents uses it, while other checks read
        /// AuthenticationManager on each call.
        /// </summary>
        private readonly bool _loggedOn;
        /// <summary>
        /// Starts true so that the first LoadNews call loads. LoadNews clears it, and the news
        /// service's NewsListChanged event sets it again.
        /// </summary>
        private bool _shouldReloadNews = true;

        private readonly ITrackingService _trackingService;
        private IList<DashboardExclusiveItemModel> _exclusiveItems;
        private IList<DashboardNewProductItem> _recentlyViewedProducts;
        private IList<DashboardNewProductItem> _favoritesProducts;
        private NewsCategoryContext _newsInfo;


        private bool _newsLoaded;
        private bool _recentlyViewedLoaded;
        private bool _redrawNewsList;
        /// <summary>
        /// Set when FillFavoritesProducts replaces the list. The NavigatedBackView handler clears
        /// it after raising FavoritesProductsChanged once.
        /// </summary>
        private bool _shouldReloadFavoritesProducts;
        /// <summary>
        /// Stays null unless the current language matches the single code checked in the
        /// constructor.
        /// </summary>
        public string GermanSwissWebinarsUrl;

        public StandardDashboardViewModel(
            INavigator navigator,
            INewsService newsService,
            INetworkManager networkManager,
            IPortfolioService portfolioService,
            IMessenger m,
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
            ITrackingService trackingService,
            IAuthenticationManager authenticationManager,
            ITimer timer,
            IDocumentService documentService,
            IIconProvider iconProvider,
            ICountryLanguageService countryLanguageService,
            IPriceListService priceListService,
            IDashboardUrlTileService dashboardUrlTileService,
            IAppsFlyerService appsFlyerService)
            : base(navigator, newsService, networkManager, portfolioService, m, subProductService,
                  countryInfoServiceFactory, userProfileService, offlineImagesService, navigationElementService,
                  productStatisticsService, userCurrentSettings, socialMediaService, rateRequestService,
                  ahEventService, timer, trackingService, authenticationManager,
                  countryLanguageService, priceListService, dashboardUrlTileService, appsFlyerService)
        {
            _navigator = navigator;
            _documentService = documentService;
            _iconProvider = iconProvider;
            _trackingService = trackingService;
            // Captured before any loading so FillEvents, which runs later in this constructor,
            // filters with the state at creation.
            _loggedOn = authenticationManager.IsUserLoggedIn;

            ShowEventCommand = new DelegateCommand<EventItem>(async item =>
            {
                await Navigator.ShowView(NavigationTypeKey.EventDetailView, item, true, true, false, false);

                trackingService.TrackEvent(EventsToTrack.OpenAUpcomingEvent.GetDescription());
            });

            ShowMoreNewsCommand = new DelegateCommand(async () =>
            {
                await Navigator.ShowView(NavigationTypeKey.NewsListView, null, true, true, false, false);

                trackingService.TrackEvent(EventsToTrack.OpenInNewsFeed.GetDescription());
            });


            ShowMoreFavoritesProductsCommand = new DelegateCommand(async () =>
            {
                // Opens the favourites portfolio folder, passing its Gid and false as a tuple
                // argument for that view.
                await Navigator.ShowView(NavigationTypeKey.MyPortfolioFolder, new Tuple<Guid, bool>(PortfolioService.GetFavorites().Gid, false), true, true, false, false);
            });

            TrainingViewContext = new TrainingViewContext(AuthenticationManager, navigator)
            {
                ShowTrainingsCommand = new DelegateCommand(async () =>
                {
                    await Navigator.ShowView(NavigationTypeKey.LearningCenter, string.Empty, true, true, false, false);

                    trackingService.TrackEvent(EventsToTrack.TrainingsBannerClicked.GetDescription());
                })
            };

            // Equals is called on Language directly, so the setting must be non-null when the view
            // model is built.
            if (UserCurrentSettings.Language.Equals("dech"))
            {
                GermanSwissWebinarsUrl = "https://webinars.example/low-voltage/de-ch/erfolgsgeschichten";
            }

            GoToMyProfileCommand = new DelegateCommand(GoToMyProfileAction);

            // Subscribed before LoadNews so that a news change during loading sets
            // _shouldReloadNews again.
            NewsService.NewsListChanged += NewsServiceOnNewsListChanged;

            LoadNews();
            LoadFavoritesProductsAsync();
            LoadRecentlyViewedProductsAsync();
            SubscribeOnNavigationChanged();

            // Both fills are awaited synchronously, so Events and TrainingViewContext.Trainings
            // are populated before the constructor returns. News and the product lists are still
            // loading at that point.
            Task.Run(FillEvents).Wait();
            Task.Run(FillTrainings).Wait();

            // Runs last and raises ExclusivesChanged, so subscribers attached later will not see
            // this first notification.
            FillExclusiveDocuments();
        }

        public NewsCategoryContext NewsInfo
        {
            get => _newsInfo;
            set => Set(ref _newsInfo, value);
        }

        /// <summary>
        /// Thread-safe flag that turns true once the background news fetch in LoadNews has
        /// completed. The setter ignores writes that leave the value unchanged.
        /// </summary>
        private bool NewsLoaded
        {
            get
            {
                lock (_newsLoadedSyncObj)
                {
                    return _newsLoaded;
                }
            }
            set
            {
                lock (_newsLoadedSyncObj)
                {
                    if (value == _newsLoaded)
                        return;

                    _newsLoaded = value;
                }
            }
        }

        /// <summary>
        /// Read-only view of _recentlyViewedLoaded. The only writer is
        /// LoadRecentlyViewedProductsAsync, which takes the same lock.
        /// </summary>
        private bool RecentlyViewedLoaded
        {
            get
            {
                lock (_recentlyViewedLoadedSyncObj)
                {
                    return _recentlyViewedLoaded;
                }
            }
        }

        public bool IsUserLoggedIn => AuthenticationManager.IsUserLoggedIn;

        public IList<DashboardNewProductItem> RecentlyViewedProducts
        {
            get => _recentlyViewedProducts;
            set => Set(ref _recentlyViewedProducts, value);
        }


        public IList<DashboardNewProductItem> FavoritesProducts
        {
            get => _favoritesProducts;
            set => Set(ref _favoritesProducts, value);
        }

        public IList<DashboardExclusiveItemModel> ExclusiveItems
        {
            get => _exclusiveItems;
            set => Set(ref _exclusiveItems, value);
        }

        public IEnumerable<EventViewItem> Events { get; private set; }

        public DelegateCommand ShowEventCommand { get; }
        public DelegateCommand ShowMoreNewsCommand { get; }
        public TrainingViewContext TrainingViewContext { get; }
        public DelegateCommand ShowMoreFavoritesProductsCommand { get; set; }

        /// <summary>
        /// Registers four MessagingCenter handlers keyed by message-name strings; Cleanup must
        /// remove each of them. Only the two navigation handlers check that the dashboard is the
        /// current view.
        /// </summary>
        private void SubscribeOnNavigationChanged()
        {
            MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.NavigatedToView.ToString(), sender =>
            {
                // Navigating forward to the dashboard rebuilds data. Favourites and exclusives are
                // refilled every time, while news and recently viewed are refilled only after
                // their first load has finished.
                if (Navigator.CurrentView == NavigationTypeKey.DashboardView)
                {
                    if (_redrawNewsList && NewsLoaded)
                    {
                        LoadNews();
                    }

                    if (RecentlyViewedLoaded)
                    {
                        FillRecentlyViewedProducts();
                    }

                    FillFavoritesProducts();
                    FillExclusiveDocuments();
                }
            }, null);
            MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.NavigatedBackView.ToString(), sender =>
            {
                // Navigating back only re-announces existing data through events instead of
                // rebuilding it. The exception is favourites, which are announced only when the
                // last fill changed them.
                if (Navigator.CurrentView == NavigationTypeKey.DashboardView)
                {
                    if (RecentlyViewedLoaded)
                    {
                        WeakEventManager.InvokeHandlers("RecentlyViewedProductsChanged", this);
                    }

                    if (_redrawNewsList && NewsLoaded)
                    {
                        WeakEventManager.InvokeHandlers("NewsListChanged", this);

                        _redrawNewsList = false;
                    }

                    if (_shouldReloadFavoritesProducts)
                    {
                        // Cleared before raising so each change to the favourites list is
                        // announced at most once on a back navigation.
                        _shouldReloadFavoritesProducts = false;
                        WeakEventManager.InvokeHandlers("FavoritesProductsChanged", this);
                    }
                }
            }, null);
            MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.CurrentUserChanged.ToString(), sender =>
            {
                FillExclusiveDocuments();
            });
            // A portfolio change only re-announces exclusives and trainings; neither list is
            // rebuilt here.
            MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.PortfolioChanged.ToString(), sender =>
            {
                WeakEventManager.InvokeHandlers("ExclusivesChanged", this);
                WeakEventManager.InvokeHandlers("TrainingsChanged", this);
            });
        }

        /// <summary>
        /// Returns false when the current profile has any selected relationship or industry key.
        /// Returns true when there is no profile or both key lists are null or empty.
        /// </summary>
        public bool IsExclusivesBannerVisible()
        {
            var currentProfile = UserProfileService.GetCurrentProfile();
            if (currentProfile != null)
            {
                var selectedRelationshipKeysInProfile = currentProfile.SelectedRelationshipKeys;
                if (selectedRelationshipKeysInProfile != null && selectedRelationshipKeysInProfile.Any())
                {
                    return false;
                }

                var selectedIndustryKeysInProfile = currentProfile.SelectedIndustryKeys;
                if (selectedIndustryKeysInProfile != null && selectedIndustryKeysInProfile.Any())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Restores the scroll position and reloads news. LoadNews does nothing unless the news
        /// service reported a change since the last load.
        /// </summary>
        public override Task OnBackAsync()
        {
            base.OnBackAsync();

            RaiseUpdateScrollPosition();

            LoadNews();

            return Task.FromResult(true);
        }

        public DelegateCommand GoToMyProfileCommand { get; set; }
        /// <summary>
        /// Logged-in users go to the generic user profile view and anonymous users to the profile
        /// info view.
        /// </summary>
        private void GoToMyProfileAction()
        {
            Navigator.ShowView(
                AuthenticationManager.IsUserLoggedIn ? NavigationTypeKey.GenericUserProfileView : NavigationTypeKey.ProfileInfoView,
                null, true, true);
        }

        /// <summary>
        /// Removes the news-service handler and all four message subscriptions made in
        /// SubscribeOnNavigationChanged. The weak event subscriptions are not touched here.
        /// </summary>
        public override void Cleanup()
        {
            if (NewsService != null)
            {
                NewsService.NewsListChanged -= NewsServiceOnNewsListChanged;
            }
            MessagingCenter.Unsubscribe<IMessenger>(this, MessageKeys.NavigatedBackView.ToString());
            MessagingCenter.Unsubscribe<IMessenger>(this, MessageKeys.NavigatedToView.ToString());
            MessagingCenter.Unsubscribe<IMessenger>(this, MessageKeys.CurrentUserChanged.ToString());
            MessagingCenter.Unsubscribe<IMessenger>(this, MessageKeys.PortfolioChanged.ToString());
        }

        /// <summary>
        /// Only marks news as stale; the reload happens on the next LoadNews call from OnBackAsync,
        /// the constructor or a forward navigation.
        /// </summary>
        private void NewsServiceOnNewsListChanged(object o, EventArgs eventArgs)
        {
            _shouldReloadNews = true;
        }

        

        /// <summary>
        /// Clears the stale flag before dispatching, so repeated calls before the fetch finishes
        /// queue only one load. The dispatched work first shows an empty news context on the main
        /// thread, then fetches news on a background task. NewsListChanged is raised after that
        /// fetch has finished.
        /// </summary>
        private void LoadNews()
        {
            if (!_shouldReloadNews)
                return;

            _shouldReloadNews = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                NewsInfo = new NewsCategoryContext(null);
                await Task.Run(() =>
                {
                    NewsInfo = NewsService.GetNewsInfo();
                    // Set after NewsInfo so navigation handlers that check NewsLoaded never see it
                    // true with the placeholder context.
                    NewsLoaded = true;
                });
                WeakEventManager.InvokeHandlers("NewsListChanged", this);
            });
        }

        /// <summary>
        /// Assigns an empty list first because FillRecentlyViewedProducts clears and adds to
        /// RecentlyViewedProducts in place and needs it non-null. The loaded flag is set only after
        /// the fill, and the change event is raised after the background task completes.
        /// </summary>
        private async void LoadRecentlyViewedProductsAsync()
        {
            RecentlyViewedProducts = new List<DashboardNewProductItem>();
            await Task.Run(() =>
            {
                FillRecentlyViewedProducts();
                lock (_recentlyViewedLoadedSyncObj)
                {
                    _recentlyViewedLoaded = true;
                }
            });

            WeakEventManager.InvokeHandlers("RecentlyViewedProductsChanged", this);
        }

        /// <summary>
        /// Starts from an empty, non-null list so the comparison in FillFavoritesProducts has
        /// existing keys to compare with. The change event is raised from inside the background
        /// task.
        /// </summary>
        private async void LoadFavoritesProductsAsync()
        {
            FavoritesProducts = new List<DashboardNewProductItem>();
            await Task.Run(() =>
            {
                FillFavoritesProducts();

                WeakEventManager.InvokeHandlers("FavoritesProductsChanged", this);
            });
        }

        /// <summary>
        /// Reads all events and drops internal ones when the user was anonymous at construction.
        /// Keeps only events starting after the local current time, sorted by start date. Each kept
        /// event gets the country name found by its Country key, or null when no country matches.
        /// </summary>
        private async Task FillEvents()
        {
            using (var uow = UnitOfWorkFactory.Create())
            {
                var countryRepository = new Repository<CountryItem>(uow);
                var events = (await new Repository<EventItem>(uow).GetAll());

                if (!_loggedOn)
                {
                    events = events.Where(e => !e.IsInternal).ToList();
                }

                var items = events
                    .Where(ev => ev.StartDate > DateTime.Now)
                    .OrderBy(e => e.StartDate)
                    .ToList()
                    .Select(item => new EventViewItem
                    {
                        Item = item,
                        ShowEventCommand = ShowEventCommand,
                        CountryName = countryRepository.GetByKey<string>(item.Country)?.Name
                    }).ToList();

                Events = items;
            }
        }

        /// <summary>
        /// Refills the existing list in place without raising a property change. Asks the
        /// statistics service for up to six recently viewed products, and null entries in the
        /// result are skipped.
        /// </summary>
        private void FillRecentlyViewedProducts()
        {
            RecentlyViewedProducts.Clear();

            var recentlyViewedProducts = ProductStatisticsService.GetRecentlyViewedProducts(6, IsUserLoggedIn);
            
            foreach (var product in recentlyViewedProducts)
            {
                if (product == null)
                {
                    continue;
                }

                RecentlyViewedProducts.Add(new DashboardNewProductItem
                {
                    Title = product.Title,
                    SubTitle = product.Headline,
                    ImagePath = OfflineImagesService.GetImagePathFor(product),
                    ContentKey = product.Key
                });
            }
        }

        /// <summary>
        /// Builds up to six favourite tiles from favourites portfolio entries that are neither
        /// folders nor documents, in SortOrder. Each key is resolved as a content item, or, when
        /// that lookup returns null, as sub-product data. Keys that resolve to neither are skipped.
        /// </summary>
        private void FillFavoritesProducts()
        {
            var favoriteItems = PortfolioService.GetPortfolioItems(PortfolioService.GetFavorites())
                .Where(item => !item.IsFolder && !item.IsDocument)
                .OrderBy(i => i.SortOrder)
                .ToList();

            var newFavoritesProducts = new List<DashboardNewProductItem>();
            using (var uow = UnitOfWorkFactory.Create())
            {
                var repo = new ContentItemRepository(uow);
                var productsKeysToDisplay = favoriteItems.Select(c => c.ContentKey).ToArray();
                // Keeps one lookup result per key, null included, so position i here matches
                // productsKeysToDisplay[i] in the fallback below.
                var productsContentItems = productsKeysToDisplay.Select(ck => repo.GetBy(ck)).ToArray();

                // Counts every position, including skipped ones. Example: for keys [A, B, C], if B
                // has no content item, itemIndex is 1 at that point and B is looked up as
                // sub-product data.
                var itemIndex = 0;
                foreach (var productContent in productsContentItems.Take(6))
                {
                    if (productContent != null)
                    {
                        newFavoritesProducts.Add(new DashboardNewProductItem
                        {
                            Title = productContent.Title,
                            SubTitle = productContent.Headline,
                            ImagePath = OfflineImagesService.GetImagePathFor(productContent),
                            ContentKey = productContent.Key
                        });   
                    }
                    else
                    {
                        var subProductData = new Repository<SubProductData>(uow).GetByKey<string>(productsKeysToDisplay[itemIndex]);
                        if (subProductData != null)
                        {
                            newFavoritesProducts.Add(new DashboardNewProductItem
                            {
                                Title = subProductData.DisplayName,
                                ImageUrl = subProductData.ImageUrl,
                                ContentKey = subProductData.Id,
                            });
                        }
                    }

                    itemIndex++;
                }
            }
            
            var currentFavoritesProductsKeys = FavoritesProducts?.Select(e => e.ContentKey);
            var newFavoritesProductsKeys = newFavoritesProducts.Select(e => e.ContentKey);

            // Replaces the list only when the sequence of content keys differs, order included.
            // Example: current [A, B] and new [A, B] keeps the old list and leaves the flag unset;
            // new [B, A] replaces it and sets _shouldReloadFavoritesProducts.
            if (FavoritesProducts == null || !currentFavoritesProductsKeys.SequenceEqual(newFavoritesProductsKeys))
            {
                FavoritesProducts = newFavoritesProducts;
                _shouldReloadFavoritesProducts = true;
            }
        }

        /// <summary>
        /// Rebuilds ExclusiveItems from scratch. For logged-in users it takes at most eight
        /// entries: top-level exclusive documents that are not CoreStudio items, then sub-items of
        /// folders named after the profile's relationship and industry keys. It then appends
        /// entries visible to anonymous users whose Id is not already present.
        /// </summary>
        private void FillExclusiveDocuments()
        {
            ExclusiveItems = new List<DashboardExclusiveItemModel>();
            if (AuthenticationManager.IsUserLoggedIn)
            {
                var exclusiveDocuments = PortfolioService.GetExclusiveDocuments();
                if (exclusiveDocuments == null)
                {
                    // A logged-in user without an exclusive-documents portfolio gets an empty
                    // list. Returning here also skips the anonymous-visible entries and the
                    // ExclusivesChanged event.
                    return;
                }

                var items = PortfolioService.GetPortfolioItems(exclusiveDocuments).ToList();

                using (var uow = UnitOfWorkFactory.Create())
                {
                    var repo = new ContentItemRepository(uow);

                    var selectedIndustryKeysInProfile = UserProfileService.GetCurrentProfile()?.SelectedIndustryKeys;
                    var selectedRelationshipKeysInProfile = UserProfileService.GetCurrentProfile()?.SelectedRelationshipKeys ?? new List<string>();
                    if (selectedIndustryKeysInProfile != null && selectedIndustryKeysInProfile.Count > 0)
                    {
                        // AddRange is called on the list obtained from the profile, so the
                        // industry keys are added to that same list object.
                        selectedRelationshipKeysInProfile.AddRange(selectedIndustryKeysInProfile);
                    }
                    var portfolioContentBos = items.Where(i => i.ContentType != DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.CoreStudio && i.ParentGuid == Guid.Empty).ToList();
                    foreach (var selectedKey in selectedRelationshipKeysInProfile)
                    {
                        // Only the first folder whose Name equals the key is expanded, and its
                        // sub-items are appended after the top-level entries.
                        var userProfileFolder = items.FirstOrDefault(i => i.IsFolder && i.Name == selectedKey);
                        if (userProfileFolder != null)
                        {
                            var profilefolders = PortfolioService.GetFolderSubItems(userProfileFolder);
                            portfolioContentBos.AddRange(profilefolders);
                        }
                    }

                    // The cap applies after folder expansion, so top-level entries take the first
                    // of the eight slots.
                    portfolioContentBos = portfolioContentBos.Take(8).ToList();
                    var productsContentItems = portfolioContentBos.Select(ck => repo.GetBy(ck.ContentKey));
                    portfolioContentBos.ForEach(c =>
                    {
                        // Finds the content item whose Key equals this entry's ContentKey. A
                        // missing item leaves the tile without an image path.
                        var contentItem = productsContentItems.FirstOrDefault(p => p != null && p.Key.Equals(c.ContentKey));
                        // Items are matched by ContentKey when it is set and by Id otherwise. An
                        // entry that is not among the exclusive-document items, such as a folder
                        // sub-item, is shown as itself.
                        var portfolioContent = items.FirstOrDefault(i => !string.IsNullOrEmpty(c.ContentKey) ? c.ContentKey == i.ContentKey : c.Id == i.Id);
                        var item = new DashboardExclusiveItemModel(_navigator, _documentService, _iconProvider)
                        {
                            PortfolioContent = portfolioContent ?? c
                        };
                        if (contentItem != null)
                        {
                            item.ImagePath = OfflineImagesService.GetImagePathByConnectImageId(contentItem.ConnectImageId);
                        }
                        ExclusiveItems.Add(item);
                    });
                }
            }

            var exclusiveDocumentsNonLogged = PortfolioService.GetExclusiveDocumentsVisibleInFavoritesForNonLogged();
            // Runs for anonymous and logged-in users alike. An entry is skipped when an item with
            // the same portfolio Id is already in the list.
            foreach (var portfolioContentBo in exclusiveDocumentsNonLogged)
            {
                var item = new DashboardExclusiveItemModel(_navigator, _documentService, _iconProvider)
                {
                    PortfolioContent = portfolioContentBo
                };
                if (ExclusiveItems.ToList().FirstOrDefault(x => x.PortfolioContent.Id == portfolioContentBo.Id) == null)
                {
                    ExclusiveItems.Add(item);
                }
            }

            // Announces the rebuilt list; views subscribed through ExclusivesChanged refresh from
            // ExclusiveItems.
            WeakEventManager.InvokeHandlers("ExclusivesChanged", this);
        }

        /// <summary>
        /// Subscriptions go through WeakEventManager under a name string. The add and remove names
        /// must match the strings passed to InvokeHandlers elsewhere in this class.
        /// </summary>
        public event EventHandler ExclusivesChanged
        {
            add => WeakEventManager.WeakSubscribe(value, "ExclusivesChanged");
            remove => WeakEventManager.Unsubscribe(value.Target, "ExclusivesChanged");
        }

        public event EventHandler TrainingsChanged
        {
            add => WeakEventManager.WeakSubscribe(value, "TrainingsChanged");
            remove => WeakEventManager.Unsubscribe(value.Target, "TrainingsChanged");
        }

        public event EventHandler RecentlyViewedProductsChanged
        {
            add => WeakEventManager.WeakSubscribe(value, "RecentlyViewedProductsChanged");
            remove => WeakEventManager.Unsubscribe(value.Target, "RecentlyViewedProductsChanged");
        }

        public event EventHandler FavoritesProductsChanged
        {
            add => WeakEventManager.WeakSubscribe(value, "FavoritesProductsChanged");
            remove => WeakEventManager.Unsubscribe(value.Target, "FavoritesProductsChanged");
        }

        /// <summary>
        /// Keeps trainings that have no session start or start after the current UTC time, grouped
        /// by whether a start exists. Dated sessions come first, sorted by start, followed by
        /// undated ones in repository order. Example: starts at now+2d, none and now+1d give +1d,
        /// +2d, then the undated one.
        /// </summary>
        private async Task FillTrainings()
        {
            using (var uow = UnitOfWorkFactory.Create())
            {
                var languages = await new Repository<LanguageItem>(uow).GetAll();
                var items = (await new Repository<TrainingItem>(uow).GetAll())
                    .Where(t => !t.SessionStartUtc.HasValue || t.SessionStartUtc > DateTime.UtcNow)
                    .GroupBy(t => t.SessionStartUtc.HasValue)
                    .ToList();

                var upcomingEvents = CreateTrainingsViewItem(items
                    .Where(t => t.Key)
                    .SelectMany(t => t)
                    .OrderBy(t => t.SessionStartUtc), languages)
                    .ToList();

                upcomingEvents.AddRange(CreateTrainingsViewItem(items
                    .Where(t => !t.Key)
                    .SelectMany(t => t), languages));

                TrainingViewContext.Trainings = upcomingEvents;
            }
        }

        /// <summary>
        /// Wraps each training with the shared command and the name of the language whose LangCode
        /// equals the training's LanguageCode, or null when none matches. The result is a lazy
        /// query, evaluated when the caller lists it.
        /// </summary>
        private IEnumerable<TrainingViewItem> CreateTrainingsViewItem(IEnumerable<TrainingItem> items, IEnumerable<LanguageItem> countries)
        {
            return items
            .Select(item => new TrainingViewItem
            {
                Item = item,
                ShowEventCommand = ShowEventCommand,
                CountryName = countries.FirstOrDefault(country => country.LangCode == item.LanguageCode)?.Name
            });
        }

        /// <summary>
        /// Sends the tracking call on a background task and discards any exception it throws, so a
        /// tracking failure never reaches the caller.
        /// </summary>
        public async Task TrackEventInAppCenterUserOpensProductFromRecentlyViewedSection()
        {
            try
            {
                await Task.Run(() => { _trackingService.TrackEvent(EventsToTrack.ProductFromRecentlyViewedSection.GetDescription()); });
            }
            catch (Exception)
            {
            }
        }
    }
}
