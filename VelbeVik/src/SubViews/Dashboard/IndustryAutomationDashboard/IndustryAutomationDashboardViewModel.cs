/*
 * Builds the state for a dashboard screen: login state, navigation commands, a news feed, upcoming
 * events and trainings, and two configured URLs. The constructor starts the first news load and
 * subscribes to messenger notifications. It then blocks until events and trainings have been read
 * from local repositories, and reads both URLs from app configuration. News reloads are gated by a
 * flag: the news service's change event sets it and LoadNews clears it, so returning to the screen
 * refetches only after a reported change. Listeners are told about changes through weak-event
 * notifications, and Cleanup detaches the news handler and all three messenger subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.DashboardDynamicTiles;
using VelbeVik.Services.Events;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Pis;
using VelbeVik.Services.PriceList;
using VelbeVik.Services.Product;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Training;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.Dashboard.Abstract;
using VelbeVik.SubViews.Events;
using VelbeVik.SubViews.Trainings;
using VelbeVik.VmServices.News;
using VelbeVik.VmServices.Rate;
using VelbeVik.VmServices.SocialMedia;
using Xamarin.Forms;
using INavigator = VelbeVik.Navigator.INavigator;

namespace VelbeVik.SubViews.Dashboard.IndustryAutomationDashboard
{
	public class IndustryAutomationDashboardViewModel : BaseDashboardViewModel
	{
		/// <summary>
		/// Read once in the constructor and never refreshed, so FillEvents keeps filtering by the
		/// login state at construction time even if the user logs in later.
		/// </summary>
		private readonly bool _loggedOn;
		/// <summary>
		/// Guards _newsLoaded, which is written from the background task in LoadNews and read from
		/// messenger callbacks.
		/// </summary>
		private readonly object _newsLoadedSyncObj = new object();
		private NewsCategoryContext _newsInfo;
		private bool _newsLoaded;
		private bool _redrawNewsList;
		/// <summary>
		/// Set back to true by NewsServiceOnNewsListChanged and cleared by LoadNews before its
		/// fetch starts.
		/// </summary>
		private bool _shouldReloadNews = true; // initial load

		/// <summary>
		/// Assigned once in the constructor from the app-config entries of the same names.
		/// </summary>
		public string LoyaltyOffersUrl;
		public string CalculatorsUrl;

		public IndustryAutomationDashboardViewModel(INavigator navigator, INewsService newsService,
			INetworkManager networkManager, IPortfolioService portfolioService, IMessenger m,
			ISubProductService subProductService, ICountryInfoServiceFactory countryInfoServiceFactory,
			IUserProfileService userProfileService, IOfflineImagesService offlineImagesService,
			INavigationElementService navigationElementService, IProductStatisticsService productStatisticsService,
			IUserCurrentSettings userCurrentSettings, ISocialMediaService socialMediaService,
			IRateRequestService rateRequestService, IAhEventService ahEventService,
			IAuthenticationManager authenticationManager, ITimer timer, ITrackingService trackingService
			, ICountryLanguageService countryLanguageService, IPriceListService priceListService,
			IDashboardUrlTileService dashboardUrlTileService, IAppsFlyerService appsFlyerService
		)
			: base(navigator, newsService, networkManager, portfolioService, m, subProductService,
				countryInfoServiceFactory, userProfileService, offlineImagesService, navigationElementService,
				productStatisticsService, userCurrentSettings, socialMediaService, rateRequestService, ahEventService,
				timer,
				trackingService, authenticationManager, countryLanguageService, priceListService,
				dashboardUrlTileService, appsFlyerService)
		{
			_loggedOn = authenticationManager.IsUserLoggedIn;

			ShowEventCommand = new DelegateCommand<EventItem>(async item =>
			{
				await Navigator.ShowView(NavigationTypeKey.EventDetailView, item);
			});

			ShowMoreNewsCommand = new DelegateCommand(async () =>
			{
				await Navigator.ShowView(NavigationTypeKey.NewsListView);
			});

			TrainingViewContext = new TrainingViewContext(authenticationManager, navigator)
			{
				ShowTrainingsCommand = new DelegateCommand(async () =>
				{
					await Navigator.ShowView(NavigationTypeKey.TrainingListView, string.Empty);
				})
			};


			// Subscribing before the first LoadNews means a change reported during that load sets
			// the reload flag again for the next call.
			NewsService.NewsListChanged += NewsServiceOnNewsListChanged;
			LoadNews();
			SubscribeOnNavigationChanged();

			// Wait() blocks the constructor until the list is filled, so Events and Trainings are
			// set once construction returns; a repository exception surfaces here wrapped in an
			// AggregateException.
			Task.Run(FillEvents).Wait();
			Task.Run(FillTrainings).Wait();


			LoyaltyOffersUrl = GetUrlForLoyaltyOffers();
			CalculatorsUrl = GetUrlForCalculators();

			SocialMediaContext = null;
		}

		public NewsCategoryContext NewsInfo
		{
			get => _newsInfo;
			set => Set(ref _newsInfo, value);
		}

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

		public IEnumerable<EventViewItem> Events { get; private set; }

		public DelegateCommand ShowEventCommand { get; }

		public DelegateCommand ShowMoreNewsCommand { get; }

		public TrainingViewContext TrainingViewContext { get; }

		private void SubscribeOnNavigationChanged()
		{
			// ReSharper disable once UnusedParameter.Local
			MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.SysLocalized.ToString(), sender =>
			{
				// All three notifications are ignored unless the dashboard is the current view.
				if (Navigator.CurrentView != NavigationTypeKey.Dashboard)
					return;
				// LoadNews still returns at once unless the news service has reported a change
				// since the last load.
				if (_redrawNewsList && NewsLoaded) LoadNews();
			});

			// ReSharper disable once UnusedParameter.Local
			MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.DataReloaded.ToString(), sender =>
			{
				if (Navigator.CurrentView != NavigationTypeKey.Dashboard)
					return;

				if (_redrawNewsList && NewsLoaded)
				{
					// Re-raises the change notification without fetching again, then clears the
					// flag so a later DataReloaded does not repeat it.
					WeakEventManager.InvokeHandlers("NewsListChanged", this);
					_redrawNewsList = false;
				}
			});


			// ReSharper disable once UnusedParameter.Local
			MessagingCenter.Subscribe<IMessenger>(this, MessageKeys.TrainingsChanged.ToString(), sender =>
			{
				WeakEventManager.InvokeHandlers("TrainingsChanged", this);
			});
		}

		private string GetUrlForLoyaltyOffers()
		{
			// Each lookup opens its own unit of work, which is disposed as soon as the address is
			// read.
			using (var uow = UnitOfWorkFactory.Create())
			{
				var repository = new AppConfigRepository(uow);
				return repository.GetStaticAddressByKey("LoyaltyOffersUrl");
			}
		}

		private string GetUrlForCalculators()
		{
			using (var uow = UnitOfWorkFactory.Create())
			{
				var repository = new AppConfigRepository(uow);
				return repository.GetStaticAddressByKey("CalculatorsUrl");
			}
		}

		public bool IsExclusivesBannerVisible()
		{
			// The banner shows when there is no profile, no key collection, or an empty one; a
			// profile holding two selected keys hides it.
			var relationShipKeys = UserProfileService.GetCurrentProfile()?.SelectedRelationshipKeys;
			return (relationShipKeys == null) || !relationShipKeys.Any();
		}

		#region overrides

		/// <summary>
		/// Restores the scroll position and refetches news only if the service reported a change
		/// while the user was away, then returns an already completed task.
		/// </summary>
		public override Task OnBackAsync()
		{
			base.OnBackAsync();

			RaiseUpdateScrollPosition();
			LoadNews();
			return Task.FromResult(true);
		}

		public override void Cleanup()
		{
			// The null check lets Cleanup run even when the news service was never assigned.
			if (NewsService != null)
				NewsService.NewsListChanged -= NewsServiceOnNewsListChanged;

			// Unsubscribing stops the messenger from calling back into this instance after
			// cleanup.
			MessagingCenter.Unsubscribe<IMessenger>(this, MessageKeys.SysLocalized.ToString());
			MessagingCenter.Unsubscribe<IMessenger>(this, MessageKeys.DataReloaded.ToString());
			MessagingCenter.Unsubscribe<IMessenger>(this, MessageKeys.TrainingsChanged.ToString());
		}

		#endregion

		private void NewsServiceOnNewsListChanged(object o, EventArgs eventArgs)
		{
			_shouldReloadNews = true;
		}

		private void LoadNews()
		{
			if (!_shouldReloadNews)
				return;

			// The flag is cleared before the main-thread work is queued, so a second call made
			// before the fetch finishes returns early instead of starting another load.
			_shouldReloadNews = false;
			Device.BeginInvokeOnMainThread(async () =>
			{
				// Bound views see an empty context while the fetch runs on a worker thread, and
				// they are notified only after NewsLoaded is set.
				NewsInfo = new NewsCategoryContext(null);
				await Task.Run(() =>
				{
					NewsInfo = NewsService.GetNewsInfo();
					NewsLoaded = true;
				});
				WeakEventManager.InvokeHandlers("NewsListChanged", this);
			});
		}

		private async Task FillEvents()
		{
			using (var uow = UnitOfWorkFactory.Create())
			{
				var countryRepository = new Repository<CountryItem>(uow);
				var eventsRepository = new Repository<EventItem>(uow);

				var events = await eventsRepository.GetAll();
				// Internal events are dropped only for users who were logged out at construction.
				if (!_loggedOn)
					events = events.Where(e => !e.IsInternal).ToList();
				// Only events starting after the current local time are kept, ordered from soonest
				// to latest.
				var eventItems = events.Where(ev => ev.StartDate > DateTime.Now).OrderBy(e => e.StartDate).ToList();
				// Each event's country name is looked up within the same unit of work and is null
				// when no country matches its key.
				var items = eventItems.Select(item => new EventViewItem
				{
					Item = item,
					ShowEventCommand = ShowEventCommand,
					CountryName = countryRepository.GetByKey<string>(item.Country)?.Name
				}).ToList();

				Events = items;
			}
		}

		public event EventHandler TrainingsChanged
		{
			add => WeakEventManager.WeakSubscribe(value, "TrainingsChanged");
			remove => WeakEventManager.Unsubscribe(value.Target, "TrainingsChanged");
		}


		private async Task FillTrainings()
		{
			using (var uow = UnitOfWorkFactory.Create())
			{
				var languageRepository = new Repository<LanguageItem>(uow);
				var trainingRepository = new Repository<TrainingItem>(uow);

				var languages = await languageRepository.GetAll();
				var trainings = await trainingRepository.GetAll();

				// Keeps trainings with no session start or a start after the current UTC time,
				// then splits them by whether a start exists.
				var grouped = trainings
					.Where(t => t.SessionStartUtc == null || t.SessionStartUtc > DateTime.UtcNow)
					.GroupBy(t => t.SessionStartUtc != null)
					.ToList();

				// Dated trainings come first, ordered by start, followed by undated ones in
				// repository order. With A starting tomorrow, B undated, C yesterday and D next
				// week, C is dropped and the list is A, D, B.
				var items = CreateTrainingsViewItem(grouped.Where(t => t.Key).SelectMany(t => t).OrderBy(t => t.SessionStartUtc), languages).ToList();
				items.AddRange(CreateTrainingsViewItem(grouped.Where(t => !t.Key).SelectMany(t => t), languages));
				TrainingViewContext.Trainings = items;
			}
		}

		private IEnumerable<TrainingViewItem> CreateTrainingsViewItem(IEnumerable<TrainingItem> items,
			IEnumerable<LanguageItem> countries)
		{
			// The projection is lazy; the callers' ToList and AddRange materialize it. The name
			// comes from the first language whose LangCode equals the training's language code,
			// and is null when none matches.
			return items.Select(item => new TrainingViewItem
			{
				Item = item,
				ShowEventCommand = ShowEventCommand,
				CountryName = countries.FirstOrDefault(country => country.LangCode == item.LanguageCode)?.Name
			});
		}
	}
}
