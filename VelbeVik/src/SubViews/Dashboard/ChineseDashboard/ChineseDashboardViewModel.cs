/*
 * Chinese dashboard view model that forwards every service to BaseDashboardViewModel and adds news
 * indicators. It requests news info when constructed and again whenever the news service raises
 * NewsListChanged. It exposes two functions that read the news service's flags at call time, so
 * the grid's buttons see current values without being rebound. Cleanup removes the news
 * subscription.
 */
using VelbeVik.Navigator;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Utilities;
using VelbeVik.VmServices.News;
using System;
using System.Threading.Tasks;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Language;
using VelbeVik.Services.UserProfile;
using VelbeVik.VmServices.SocialMedia;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Services.Image;
using VelbeVik.Services.Product;
using VelbeVik.SubViews.Dashboard.Abstract;
using VelbeVik.VmServices.Rate;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.DashboardDynamicTiles;
using VelbeVik.Services.PriceList;

namespace VelbeVik.SubViews.Dashboard.ChineseDashboard
{
    public class ChineseDashboardViewModel : BaseDashboardViewModel
    {
        /// <summary>
        /// Evaluated on each call, so it returns the flag's current value rather than a snapshot.
        /// </summary>
        public Func<bool> IsNewNewsContentAvailable { get; }

        public Func<bool> IsNewNewsNotificationContentAvailable { get; }

        public ChineseDashboardViewModel(INavigator navigator, INewsService newsService,
            INetworkManager networkManager, IPortfolioService portfolioService, IMessenger m,
            ISubProductService subProductService, ICountryInfoServiceFactory countryInfoServiceFactory,
            IUserProfileService userProfileService, IOfflineImagesService offlineImagesService,
            INavigationElementService navigationElementService, IProductStatisticsService productStatisticsService,
            IUserCurrentSettings userCurrentSettings, ISocialMediaService socialMediaService,
            IRateRequestService rateRequestService, IAhEventService ahEventService,
            ITimer timer, ITrackingService trackingService,
            IAuthenticationManager authenticationManager, ICountryLanguageService countryLanguageService,
            IPriceListService priceListService, IDashboardUrlTileService dashboardUrlTileService, IAppsFlyerService appsFlyerService) : base(navigator, newsService, networkManager, portfolioService,
            m, subProductService, countryInfoServiceFactory, userProfileService, offlineImagesService, navigationElementService,
            productStatisticsService, userCurrentSettings, socialMediaService, rateRequestService, ahEventService, timer,
            trackingService, authenticationManager, countryLanguageService, priceListService, dashboardUrlTileService, appsFlyerService)
        {

            // Starts a news fetch as soon as the view model is built, before any change event
            // arrives.
            this.NewsService.GetNewsInfo();

            this.IsNewNewsContentAvailable = () => this.NewsService.IsNewNewsAvailable;
            this.IsNewNewsNotificationContentAvailable = () => this.NewsService.IsNewNewsNotificationsAvailable;

            // Subscribed here and removed only in Cleanup.
            NewsService.NewsListChanged += NewsServiceOnNewsListChanged;
        }

        /// <summary>
        /// Requests fresh news info each time the list changes.
        /// </summary>
        private void NewsServiceOnNewsListChanged(object sender, EventArgs e)
        {
            NewsService.GetNewsInfo();
        }

        public override Task OnBackAsync()
        {
            // The base task is not awaited; the task returned is already completed with true.
            base.OnBackAsync();

            return Task.FromResult(true);
        }

        public override void Cleanup()
        {
            // Unsubscribes only when a news service is present.
            if (this.NewsService != null)
            {
                this.NewsService.NewsListChanged -= this.NewsServiceOnNewsListChanged;
            }
        }
    }
}
