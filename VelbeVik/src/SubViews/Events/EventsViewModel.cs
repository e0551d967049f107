/*
 * Loads stored events, filters them by country, industry and accessibility, and exposes the result
 * as Events for EventsView. The constructor blocks until LoadData has read the repository, built
 * the country map from the events' comma-separated country codes and applied the user's country as
 * the first filter. Each filter setter rebuilds Events and raises FiltersChanged so the view
 * rebinds. ShowEventCommand opens event details and then raises OpenDetailsFinished, and Cleanup
 * raises CleanedUp so the view can drop its handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Events;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Events
{
	public class EventsViewModel : ViewModelBase, IBackable, ICleanable
	{
		private readonly IUnitOfWorkFactory _unitOfWorkFactory;

		private readonly IUserCurrentSettings _userCurrentSettings;

		private AccessibilityType _targetAccessibility;

	    private string _targetCountry;

		private string _targetIndustry;

		private List<EventViewItem> _allViewItems;
		
		private readonly ITrackingService _trackingService;

		private readonly string _matchAllText = "Search_Condition_All".Localize();

		/// <summary>
		/// Counts TargetCountry assignments. The first assignment is not tracked, and every later
		/// one sends a region-filter event.
		/// </summary>
		private int _filterUsagesCount;

		public EventsViewModel(INavigator navigator, ITrackingService trackingService, IUnitOfWorkFactory unitOfWorkFactory, IUserCurrentSettings userCurrentSettings, IAuthenticationManager authenticationManager)
		{
		    _trackingService = trackingService;
			_unitOfWorkFactory = unitOfWorkFactory;
			_userCurrentSettings = userCurrentSettings;
			LoggedInAsInternal = authenticationManager.IsInternalUserLoggedIn;

			ShowEventCommand = new DelegateCommand<EventItem>(async (item) =>
			{
				await navigator.ShowView(NavigationTypeKey.EventDetails, item);
			    OpenDetailsFinished?.Invoke(this, EventArgs.Empty);
			    _trackingService.TrackEvent(EventsToTrack.EventDetailView.GetDescription());
			});
			
			// The setting write runs in the background and is not awaited, so it can finish after
			// the constructor returns.
			Task.Run(async () =>
			{
				using (var uow = _unitOfWorkFactory.Create()) {
					await new ClientSettingsRepository(uow).InsertOrReplace(new ClientSetting(){Id = ClientSettingType.BulkValidationSetting, Value = bool.TrueString});
				}
			});

			// Waits for LoadData so that Events, AvailableCountries and UserCountry are filled
			// before the view binds.
			Task.Run(LoadData).Wait();
		}

		public List<EventViewItem> Events { get; private set; }

		public DelegateCommand ShowEventCommand { get; }

		public event EventHandler FiltersChanged;

		public event EventHandler OpenDetailsFinished;

		public event EventHandler CleanedUp;

		public AccessibilityType TargetAccessibility
		{
			get => _targetAccessibility;
			set
			{
				_targetAccessibility = value;
				FilterEvents();
			}
		}

		public string TargetCountry
		{
			get => _targetCountry;
			set
			{
				_targetCountry = value;
				FilterEvents();
				if (_filterUsagesCount > 0)
				{
					_trackingService.TrackEvent(EventsToTrack.EventFilterRegion.GetDescription());
                }

				// Incremented after the check, so the first assignment sees 0 and is not tracked.
				_filterUsagesCount++;
			}
		}

		public string TargetIndustry
		{
			get => _targetIndustry;
			set
			{
				_targetIndustry = value;
				FilterEvents();
			}
		}

		public IDictionary<string, string> AvailableCountries { get; set; }

		private void FilterEvents()
		{
			// Each filter narrows the full list from the last load, not the previous result, so
			// clearing a filter restores the events it had removed.
			IEnumerable<EventViewItem> filteredItems = _allViewItems.AsEnumerable();

			if (TargetCountry != null)
			{
				// TargetCountry is a localized name looked up in AvailableCountries to get its
				// code. An event matches if its country text contains that code or contains "00",
				// which the picker never offers.
				filteredItems = filteredItems?.Where(x => x.Item.Country != null && (x.Item.Country.Contains(AvailableCountries[TargetCountry]) || x.Item.Country.Contains("00")));
			}

			// Industry filtering is skipped when the target is null or equals the localized "all"
			// text.
			if (TargetIndustry != null && TargetIndustry != _matchAllText)
			{
				filteredItems = filteredItems?.Where(x => x.Item.Industry.Contains(TargetIndustry));
			}

			if (TargetAccessibility != AccessibilityType.All)
			{
				// InternalOnly keeps only internal events, and any other value except All keeps
				// only non-internal ones.
				var isInternalRequired = TargetAccessibility == AccessibilityType.InternalOnly;
				filteredItems = filteredItems?.Where(x => x.Item.IsInternal == isInternalRequired);
			}

			// A new list is built each time, so the view receives a fresh collection instead of a
			// modified one.
			Events = new List<EventViewItem>(filteredItems.ApplyStripes());

            RaiseFiltersChanged();
		}

		public bool LoggedInAsInternal { get; set; }
		public string UserCountry { get; set; }

		private void RaiseFiltersChanged()
		{
			FiltersChanged?.Invoke(this, EventArgs.Empty);
		}

		public async Task LoadData()
		{
			var items = await GetItems();
			InitializeEvents(items);
			// InitializeCountries runs before FilterEvents because it sets the target country and
			// the map that the country filter reads.
			InitializeCountries(items);
			FilterEvents();
		}

		public Task OnBackAsync()
		{
			RaiseUpdateScrollPosition();
			return Task.FromResult(true);
		}

		private async Task<List<EventItem>> GetItems()
		{
			using (var uow = _unitOfWorkFactory.Create())
			{
				var repository = new Repository<EventItem>(uow);

				var items = await repository.GetAll();

				// Users not logged in as internal never receive internal events, whatever
				// TargetAccessibility is set to.
				if (!LoggedInAsInternal)
				{
					items = items.Where(e => e.IsInternal == false).ToList();
				}

				// Sorted by start date ascending, and that order carries through to the view
				// items.
				return items.OrderBy(e => e.StartDate).ToList();
			}
		}

		private void InitializeEvents(IEnumerable<EventItem> items)
		{
			_allViewItems = items.Select((x, i) => 
				new EventViewItem
				{
					Item = x, 
					ShowEventCommand =  ShowEventCommand
				}).Where(item=> item.EndDate > DateTime.Today).ToList();

			Events = new List<EventViewItem>(_allViewItems.ApplyStripes());
		}

		private void InitializeCountries(IEnumerable<EventItem> items)
		{
			var availableCountries =
				items
					.Select(e => e.Country)
					.Where(seq => !string.IsNullOrWhiteSpace(seq))
					.SelectMany(seq => seq.Split(new[] { ',' }))
					.Select(str => str.Trim())
					.Where(e => e != "00")
					.Distinct()
					.ToList()
					.Select(code => new { Name = $"Country_Name_{code}".Localize(), Code = code })
					.OrderBy(e => e.Name);

			// Maps localized name to code, with keys in name order, which is the order the view
			// puts into the picker.
			AvailableCountries = availableCountries.ToDictionary(e => e.Name, e => e.Code);

			var country =
				AvailableCountries
                    .FirstOrDefault(e => e.Value == _userCurrentSettings.Country)
					.Key;
			UserCountry = country;
			// Writes the field directly, which skips the setter's filtering and the usage counter;
			// LoadData filters right after.
			_targetCountry = UserCountry;
		}
		
		public void Cleanup()
		{
			CleanedUp?.Invoke(this, EventArgs.Empty);
		}

		private async void TrackEventInGoogleAnalyticsAndAppCenter()
		{
			try
			{
				// Tracking runs on a worker thread, and any exception it throws is swallowed so
				// appearing is not affected.
				await Task.Run(() =>
				{
                    _trackingService.TrackEvent(EventsToTrack.EventsPageView.GetDescription());
					GoogleAnalyticsGateway.TrackAction(Actions.ViewEvents, string.Empty);
                });
			}
			catch (Exception)
			{
				//Do Nothing
			}
		}

		public override void OnViewAppearing()
		{
			// Not awaited, so the base appearing logic runs without waiting for tracking to
			// finish.
			TrackEventInGoogleAnalyticsAndAppCenter(); 
			base.OnViewAppearing();
		}
	}
}
