/*
 * Holds the search state for the lifecycle screen and runs product searches through the resolved
 * search service. Changing the phrase, grouping or status starts a search; SearchAsync merges
 * requests that arrive close together, waiting in 400 ms steps until a whole step passes with no
 * new request, then filters on a worker thread with IsBusyChanged raised before and after.
 * Listeners read ResultsCount and Results when that event fires. It also opens the lifecycle PDF
 * and tells the view when it is removed.
 */
namespace VelbeVik.SubViews.LifecycleManagement
{
    using VelbeVik.Base.GenericViewModel;
    using VelbeVik.Navigator;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.Document;
    using VelbeVik.Services.Language;
    using VelbeVik.Services.Lifecycle;
    using VelbeVik.Services.StartupAndConfig;
    using VelbeVik.Services.Utilities;
    using DRAVEVIO.DRASALIN.Common.Enums;
    using DRAVEVIO.DRASALIN.Common.Gateways;
    using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
    using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class LifecycleManagementViewModel : ViewModelBase
    {
        private readonly ILifecycleProductsSearchService _searchService;
        private readonly INavigator _navigator;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        private bool _groupResults;
        private string _searchPhrase;
        private string _selectedStatus;
        /// <summary>
        /// _searchQueued records a request made since the last wait step; _searching is true while
        /// one SearchAsync call owns the wait-and-filter loop.
        /// </summary>
        private bool _searchQueued;
        private bool _searching;
        private bool _isBusy;

        private readonly object _syncObj = new ();

        public LifecycleManagementViewModel()
        {
            _searchService = Resolver.Resolve<ILifecycleProductsSearchService>();
            ILifecycleProductsService lifecycleProductsService = Resolver.Resolve<ILifecycleProductsService>();
            _navigator = Resolver.Resolve<INavigator>();
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
            // Computed once here; the list header turns these into its date columns.
            TimePeriods = lifecycleProductsService.ComputeTimePeriods();

            // The four status names come first and the 'all' entry last, which is also the default
            // selection.
            AvailableStatuses = new[]
            {
                FormatStatus(LifecycleStatus.Active),
                FormatStatus(LifecycleStatus.Classic),
                FormatStatus(LifecycleStatus.Limited),
                FormatStatus(LifecycleStatus.Obsolete),
                "LifecycleManagement_StatusAll".Localize()
            };

            _selectedStatus = AvailableStatuses.Last();
            DownloadPdfCommand = new DelegateCommand(DownloadPdfAction);
        }

        public DelegateCommand DownloadPdfCommand { get; }

        private void DownloadPdfAction()
        {
            // The unit of work is disposed when the method returns, after the document has been
            // fetched and shown.
            using var uow = _unitOfWorkFactory.Create();
            var documentRepository = new DocumentItemRepository(uow);
            var appConfigRepository = new AppConfigRepository(uow);
            var appConfig = appConfigRepository.GetByKey(AppConfigKey.LIFE_CYCLE_MANAGEMENT_DOCUMENT_KEY);
            // A missing or empty config value falls back to the built-in document key.
            var pdfKey = string.IsNullOrEmpty(appConfig?.Value) ? AppConstants.DefaultLifeCycleManagementDocumentKey : appConfig.Value;
            var document = documentRepository.Get(pdfKey, string.Empty);
            
            // If no document matches the key, nothing is tracked or shown.
            if (document != null)
            {
                GoogleAnalyticsGateway.TrackAction(Actions.DownloadPdfLifecycleManagement, document.DravevioDocumentId);
                _navigator.ShowDocument(document, false);
            }
        }

        private static string FormatStatus(LifecycleStatus status)
        {
            // The key is built from the enum name, so Limited gives
            // LifecycleManagement_StatusLimited before localising.
            return string.Format("LifecycleManagement_Status{0}", status).Localize();
        }

        public string SearchPhrase
        {
            get { return _searchPhrase; }
            set
            {
                _searchPhrase = value;
                // Every assignment starts a search, even with an unchanged value; SearchAsync
                // merges quick successive changes.
                ExecuteSearchAsyncIfPossible();
            }
        }

        private async void ExecuteSearchAsyncIfPossible()
        {
            await SearchAsync();
        }

        public bool GroupResults
        {
            get
            {
                return _groupResults;
            }

            set
            {
                _groupResults = value;
                ExecuteSearchAsyncIfPossible();
            }
        }

        public string SelectedStatus
        {
            get
            {
                return _selectedStatus;
            }

            set
            {
                _selectedStatus = value;
                ExecuteSearchAsyncIfPossible();
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                // Raised on every assignment, even with the same value, on whichever thread does
                // the assigning.
                IsBusyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerable<string> AvailableStatuses { get; }

        public async Task SearchAsync()
        {
            // There is no Interlocked.Exchange overload for bool.
            lock (_syncObj)
            {
                _searchQueued = true;
            }

            // A running search will see the queued flag and handle this request, so this call
            // returns at once.
            if (_searching)
            {
                return;
            }

            lock (_syncObj)
            {
                _searching = true;
            }

            // Each request during a step sets the flag again and costs another step: requests at
            // 0, 300 and 600 ms start filtering at about 1200 ms.
            while (_searchQueued)
            {
                _searchQueued = false;
                await Task.Delay(400);
            }

            IsBusy = true;

            await Task.Run(FilterItems);

            lock (_syncObj)
            {
                _searching = false;
            }

            IsBusy = false;

            // A request that arrived while filtering ran starts one more search.
            if (_searchQueued)
            {
                await SearchAsync();
            }
        }

        private void FilterItems()
        {
            // Compared with the localised 'all' text, so the selection must be one of the
            // AvailableStatuses strings.
            var somethingSelected = _selectedStatus != "LifecycleManagement_StatusAll".Localize();
            LifecycleStatus selectedStatus = ConvertSelectedStatus();
            if (_groupResults)
            {
                IReadOnlyList<LifecycleItemGroup> results = somethingSelected ? _searchService.FindGroupedProducts(SearchPhrase, selectedStatus) : _searchService.FindGroupedProducts(SearchPhrase);

                // Counts the items inside all groups, not the groups themselves.
                ResultsCount = results.SelectMany(group => group).Count();
                // Results holds either groups or flat items, depending on GroupResults.
                Results = results;
                return;
            }

            IReadOnlyList<LifecycleItem> flatResults = somethingSelected ? _searchService.FindProducts(SearchPhrase, selectedStatus) : _searchService.FindProducts(SearchPhrase);

            ResultsCount = flatResults.Count;
            Results = flatResults;
        }

        private void ClearResults()
        {
            IsBusy = true;
            ResultsCount = 0;
            Results = Enumerable.Empty<LifecycleItem>();
            IsBusy = false;
        }

        public event EventHandler IsBusyChanged;

        public event EventHandler ViewRemoved;

        public int ResultsCount { get; private set; }

        public IEnumerable Results { get; set; }

        public IEnumerable<DateTime> TimePeriods { get; set; }

        private LifecycleStatus ConvertSelectedStatus()
        {
            if (_selectedStatus == FormatStatus(LifecycleStatus.Active))
            {
                return LifecycleStatus.Active;
            }

            if (_selectedStatus == FormatStatus(LifecycleStatus.Classic))
            {
                return LifecycleStatus.Classic;
            }

            if (_selectedStatus == FormatStatus(LifecycleStatus.Limited))
            {
                return LifecycleStatus.Limited;
            }

            // Any other text falls through to Obsolete, including the 'all' entry, whose status
            // FilterItems does not pass to the service.
            return LifecycleStatus.Obsolete;
        }
        
        public override void OnViewRemoved()
        {
            base.OnViewRemoved();
            // Lets the view clean up its list and detach its handlers.
            ViewRemoved?.Invoke(this, EventArgs.Empty);
        }
    }
}
