/*
 * Shows the full result list for one search group and can page in more results from that group's
 * search engine. On navigation it either takes a result group handed in by the caller or runs the
 * first-page search itself. It drops documents whose language does not match the requested one,
 * appends view items with running indexes on the main thread, and then raises SearchItemsLoaded.
 * LoadMoreCommand fetches the next page of 100, cancelling any earlier request, and reports
 * through LoadingMoreStarted and LoadingMoreEnded. Selected items can be added to My Selection,
 * and subproduct results are stored locally first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Search;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Utilities.Icons;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class SearchShowMoreViewModel : FullTextSearchViewModelBase, INavigable, IBackable
    {
        private readonly ISubProductService _subProductService;
        private readonly IPisService _pisService;
        /// <summary>
        /// Holds handlers for the three events below weakly, keyed by event name, so the name
        /// strings in add, remove and InvokeHandlers must match.
        /// </summary>
        private readonly ConnectWeakEventManager _eventManager = new ConnectWeakEventManager();

        public ObservableCollection<SearchMoreViewItem> ViewItems { get; } =
            new ObservableCollection<SearchMoreViewItem>();

        public SearchShowMoreViewModel(INavigator navigator, IUrlGenerator urlGenerator,
            ILocalDocumentService localDocumentService, IIconProvider iconProvider,
            INavigationElementService navigationElementService, IMailComposer mailComposer,
            ISubProductService subProductService, IPisService pisService) : base(navigator, urlGenerator,
            localDocumentService, iconProvider, navigationElementService, mailComposer, subProductService)
        {
            _subProductService = subProductService;
            _pisService = pisService;
            LoadMoreCommand = new DelegateCommand(async () => await LoadMoreAction());
        }

        public string SearchGroupName => Context?.Name;

        /// <summary>
        /// False when there is no context or no search engine, which also makes LoadMoreCommand do
        /// nothing.
        /// </summary>
        public bool IsPagingSupported => Context?.SearchEngine?.IsPagingSupported == true;

        public DelegateCommand LoadMoreCommand { get; }

        public event EventHandler<int> SearchItemsLoaded
        {
            add => _eventManager.WeakSubscribe(value, "SearchItemsLoaded");
            // Removal passes the handler's target object, not the delegate itself.
            remove => _eventManager.Unsubscribe(value.Target, "SearchItemsLoaded");
        }

        public event EventHandler LoadingMoreStarted
        {
            add => _eventManager.WeakSubscribe(value, "LoadingMoreStarted");
            remove => _eventManager.Unsubscribe(value.Target, "LoadingMoreStarted");
        }

        public event EventHandler<int> LoadingMoreEnded
        {
            add => _eventManager.WeakSubscribe(value, "LoadingMoreEnded");
            remove => _eventManager.Unsubscribe(value.Target, "LoadingMoreEnded");
        }

        private SearchShowMoreContext Context { get; set; }

        private ISearchEngine SearchEngine { get; set; }

        /// <summary>
        /// The page number last requested; it is reset to 0 only on the path that runs the first
        /// search itself.
        /// </summary>
        private int ResultPageIndex { get; set; }

        public Task OnBackAsync()
        {
            RaiseUpdateScrollPosition();
            return Task.FromResult(0);
        }

        public Task OnNavigatedTo(object parameter)
        {
            Context = parameter as SearchShowMoreContext;
            // Without a usable context nothing is loaded and SearchItemsLoaded is not raised.
            if (Context == null) return Task.FromResult(true);

            // The returned task does not wait for this work, so results arrive later through
            // ViewItems and SearchItemsLoaded.
            TaskManager.Run(async () =>
            {
                FullTextSearchResultGroup group;
                if (Context.Group == null)
                {
                    SearchEngine = Context.SearchEngine;
                    ResultPageIndex = 0;

                    // Any exception from the search is swallowed, which leaves this null, so no
                    // group and no items follow.
                    FullTextSearchResult searchResult = null;

                    try
                    {
                        searchResult = await SearchEngine.SearchAsync(Context.Phrase,
                            new DataPage(ResultPageIndex, ResultPageSize), CancellationToken.None);
                    }
                    catch (Exception)
                    {
                    }

                    group = GetResultGroup(searchResult);
                }
                else
                {
                    group = Context.Group;
                }

                if (group != null)
                {
                    // Only this first load is filtered by document language; pages added by
                    // LoadMoreAction are not filtered.
                    var items = group.Items.Where(item => !OmitDocumentInImproperLanguage(item, Context.DocumentLanguage));
                    AddSearchItems(items);
                }

                // Handlers receive the last item's Index, or 0 when nothing was added. Queued on
                // the main thread after the item additions so ViewItems is complete.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    _eventManager.InvokeHandlers("SearchItemsLoaded", this, ViewItems.LastOrDefault()?.Index ?? 0));
            });

            return Task.FromResult(true);
        }

        private static bool OmitDocumentInImproperLanguage(FullTextSearchResultItem searchItem,
            DocumentLanguage documentLanguage)
        {
            var document = searchItem.Document;

            // True means omit. A document is dropped when the backend language is requested and
            // its language does not compare equal to English. It is also dropped when the user
            // language is requested and the document is not in that language. Items with no
            // document, and any other DocumentLanguage value, are kept.
            return document != null && ((
                    documentLanguage == DocumentLanguage.BackendLanguage && 
                        !Languages.English.CompareToString(document.Language) )
                ||
                (
                    documentLanguage == DocumentLanguage.UserLanguage && !document.IsUserLanguage));
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            // Only the load-more request uses this token; the first search passes
            // CancellationToken.None and is not cancelled here.
            _remoteSearchTokenSource?.Cancel();
        }

        private int AddSearchItems(IEnumerable<FullTextSearchResultItem> searchResultItems)
        {
            // Numbering continues after the last item, or starts at 0 when the list is empty. For
            // example, with a last Index of 99, three new items get 100, 101 and 102, and the
            // method returns 3.
            var startIndex = ViewItems.LastOrDefault()?.Index + 1 ?? 0;
            var count = 0;

            foreach (var searchResultItem in searchResultItems)
            {
                var viewItem = CreateViewItem(searchResultItem);
                viewItem.Index = startIndex + count;

                // The check button is enabled only for results that have no Training.
                viewItem.IsCheckButtonEnabled = searchResultItem.Training == null;

                // ViewItems is changed only on the main thread; the returned count counts the
                // queued additions.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { ViewItems.Add(viewItem); });
                count++;
            }

            return count;
        }

        protected SearchMoreViewItem CreateViewItem(FullTextSearchResultItem item)
        {
            var searchViewItem = new SearchMoreViewItem(item);
            BindViewItemCommands(searchViewItem);
            PopulateViewItem(searchViewItem, item);
            return searchViewItem;
        }

        #region Load more from remote

        /// <summary>
        /// Page size for both the first search and every further page.
        /// </summary>
        private const int ResultPageSize = 100;
        private CancellationTokenSource _remoteSearchTokenSource;

        private async Task LoadMoreAction()
        {
            if (!IsPagingSupported) return;
            _eventManager.InvokeHandlers("LoadingMoreStarted", this, EventArgs.Empty);

            FullTextSearchResult searchResult = null;

            try
            {
                // Any earlier request is cancelled first. The page index is incremented before the
                // call, so the first load after page 0 asks for page 1.
                _remoteSearchTokenSource?.Cancel();
                _remoteSearchTokenSource = new CancellationTokenSource();
                searchResult = await Context.SearchEngine.SearchAsync(Context.Phrase,
                    new DataPage(++ResultPageIndex, ResultPageSize), _remoteSearchTokenSource.Token);
            }
            catch (Exception)
            {
            }

            // A failed or cancelled search leaves searchResult null, so nothing is added and
            // LoadingMoreEnded reports 0.
            var group = GetResultGroup(searchResult);
            var count = 0;

            if (group != null) 
                count = AddSearchItems(group.Items);

            _eventManager.InvokeHandlers("LoadingMoreEnded", this, count);
        }

        private FullTextSearchResultGroup GetResultGroup(FullTextSearchResult result)
        {
            if (result == null) return null;
            // Only the first group of a result is used.
            return result.Groups.FirstOrDefault();
        }

        #endregion

        #region Add to My Selection

        protected override async Task AddToPortfolio(IEnumerable<FullTextSearchResultItem> items)
        {
            // Items are converted concurrently, and the view opens only if at least one portfolio
            // item was produced.
            var portfolioItems = await Task.WhenAll((from i in items
                    select CreatePortfolioContentBO(i)).ToArray());

            if (portfolioItems.Any())
            {
                var parameter = new Portfolios.MySelectionViewParameter(portfolioItems, false);
                await Navigator.ShowView(NavigationTypeKey.MySelection, parameter, true, true, false, false);
            }
        }

        private async Task<PortfolioContentBO> CreatePortfolioContentBO(FullTextSearchResultItem item)
        {
            if (item is PisSearchItem pisSearchItem)
            {
                // A failure here only shows an alert; the portfolio item is still created.
                await AddSubProductToLocalDatabaseIfNotExists(pisSearchItem.PisId);

                return new PortfolioContentBO(null, pisSearchItem.Title, pisSearchItem.PisId,
                    LinkedItemType.ContentPackage, false, false, PortfolioKind.Own, ContentType.SubProduct, false, null);
            }

            // Content is preferred, and Document is used only when Content is missing.
            if (item.Content == null && item.Document != null)
            {
                return CreatePortfolioItem(item.Document);
            }

            return CreatePortfolioItem(item.Content);
        }

        private async Task AddSubProductToLocalDatabaseIfNotExists(string id)
        {
            var success = true;

            try
            {
                // Looks locally first, and only a missing subproduct is fetched and stored. A null
                // fetch result or any exception shows the error alert.
                var subProduct = _subProductService.Restore(id);

                if (subProduct == null)
                {
                    subProduct = await _pisService.GetSubProductAsync(id);

                    if (subProduct != null)
                    {
                        await _subProductService.Store(subProduct, CancellationToken.None);
                    }
                    else
                    {
                        success = false;
                    }
                }
            }
            catch (Exception)
            {
                success = false;
            }

            if (!success)
            {
                await PopupManager.DisplayErrorAlert("SubProductDetal_AddToMySelectioError".Localize());
            }
        }

        #endregion
    }
}
