/*
 * Drives a full-text search screen: each change to the search text starts a debounced local
 * search, and the result is flattened into a list of group headers, each followed by its items.
 * RequestSearch waits until the text stops changing, AcquireData runs the local engine, and
 * LoadItems filters, orders and trims the groups into ViewItems. LoadItems also inserts a
 * placeholder group whose count only the remote engine fills in, through SearchRemoteCommand. The
 * last local result is kept in _sourceData, so a language change is re-filtered without searching
 * again. Weak events tell the view when local and remote updates start and end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Search;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities;
using Xamarin.Forms;
using static VelbeVik.Services.Language.LanguageExtensions;

namespace VelbeVik.SubViews.FullTextSearch
{
    /// <summary>
    /// Implements IBackable and INavigable, so the navigator hands it the initial phrase on arrival
    /// and calls it when the user goes back.
    /// </summary>
    public class FullTextSearchViewModel : FullTextSearchViewModelBase, IBackable, INavigable
    {
        #region fields

        private readonly IUserCurrentSettings _userCurrentSettings;
        /// <summary>
        /// Set by every RequestSearch call and cleared by the debounce loop; the loop keeps waiting
        /// while it is set again.
        /// </summary>
        private bool _anotherSearchRequested;
        private bool _isSearching;
        /// <summary>
        /// True while a search cycle is running, so later calls only raise _anotherSearchRequested
        /// and leave the work to that cycle.
        /// </summary>
        private bool _searchRequested;
        private string _textToSearch;
        /// <summary>
        /// Rows shown per group before a load-more button; also the page size asked of the remote
        /// engine.
        /// </summary>
        private const int VisibleItemsCount = 3;
        /// <summary>
        /// Matched against the lowercased, trimmed header text, that is, after localization.
        /// </summary>
        private const string ProductGroupName = "products";
        /// <summary>
        /// Each new search cancels the previous source and replaces it, so only the latest search
        /// keeps a live token.
        /// </summary>
        private CancellationTokenSource _remoteSearchTokenSource;
        private CancellationTokenSource _localSearchTokenSource;
        /// <summary>
        /// Holds the weak subscriptions; the event name passed to InvokeHandlers must match the
        /// name used when unsubscribing.
        /// </summary>
        private readonly ConnectWeakEventManager _eventManager = new ConnectWeakEventManager();
        private readonly INavigator _navigator = Resolver.Resolve<INavigator>();
        private readonly object _syncObject = new object();
        private readonly INetworkManager _networkManager = Resolver.Resolve<INetworkManager>();
        private readonly ISearchEngine _localSearchEngine = new LocalSearchEngine();
        private readonly ISearchEngine _remoteSearchEngine = new RemoteSearchEngine();
        /// <summary>
        /// Default keeps only documents and trainings in the user's language; All applies no
        /// language filter.
        /// </summary>
        private DocumentLanguage _selectedDocumentLanguage = AppConstants.IsChinaDashboard ? DocumentLanguage.Default : DocumentLanguage.All;
        /// <summary>
        /// Last local result given to LoadItems; SelectLanguageAction and SearchMore read it again
        /// later.
        /// </summary>
        private FullTextSearchResult _sourceData = new FullTextSearchResult();

        #endregion

        public FullTextSearchViewModel(
            INavigator navigator,
            IUrlGenerator urlGenerator,
            ILocalDocumentService localDocumentService,
            Utilities.Icons.IIconProvider iconProvider,
            INavigationElementService navigationElementService,
            IMailComposer mailComposer,
            ISubProductService subProductService,
            IUserCurrentSettings userCurrentSettings) : base(
            navigator,
            urlGenerator,
            localDocumentService,
            iconProvider,
            navigationElementService,
            mailComposer,
            subProductService)
        {
            // The async lambdas let DelegateCommand start the remote search and the show-more
            // navigation without blocking the command call.
            SelectLanguageCommand = new DelegateCommand<DocumentLanguage>(SelectLanguageAction);
            SearchRemoteCommand =
                new DelegateCommand(
                    async () => {await RemoteSearchAction();});
            SearchMoreCommand =
                new DelegateCommand<SearchGroupViewItem>(async
                    (groupViewItem) => { await SearchMoreAction(groupViewItem); });

            _userCurrentSettings = userCurrentSettings;
        }


        #region events

        public event EventHandler AttachEvents;

        public event EventHandler DetachEvents;

        public event EventHandler CleanupView;

        /// <summary>
        /// Subscriptions are weak: removal goes by the handler's target object and the event name.
        /// </summary>
        public event EventHandler LocalUpdateStarted
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target,nameof(LocalUpdateStarted));
        }

        public event EventHandler LocalUpdateEnded
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target, nameof(LocalUpdateEnded));
        }

        /// <summary>
        /// The argument is true only when the remote search found results and updated the
        /// placeholder.
        /// </summary>
        public event EventHandler<bool> RemoteUpdateEnded
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target, nameof(RemoteUpdateEnded));
        }

        public event EventHandler SearchRequested
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target, nameof(SearchRequested));
        }

        #endregion

        #region commands

        public DelegateCommand SelectLanguageCommand { get; }

        public DelegateCommand SearchRemoteCommand { get; }

        public DelegateCommand<SearchGroupViewItem> SearchMoreCommand { get; }

        #endregion

        #region props

        public bool HasLocalItems
        {
            get => ViewItems.OfType<SearchViewItem>().Any();
        }

        /// <summary>
        /// Flat list in display order; LoadItems replaces it with a new list each time instead of
        /// changing it in place.
        /// </summary>
        public ICollection<ContextMenuViewItem<FullTextSearchResultItem>> ViewItems { get; private set; } = new List<ContextMenuViewItem<FullTextSearchResultItem>>();

        private ISearchEngine RemoteSearcher => _remoteSearchEngine;

        private ISearchEngine LocalSearcher => _localSearchEngine;

        public string TextToSearch
        {
            get => _textToSearch;
            set
            {
                // Setting the same text again starts no search; any other value, null included,
                // goes through the debounce.
                if (value == _textToSearch)
                {
                    return;
                }

                _textToSearch = value;

                RequestSearch();
            }
        }

        public bool IsSearching
        {
            get => _isSearching;
            set => Set(ref _isSearching, value);
        }

#endregion

        #region public methods

        /// <summary>
        /// Cancels both pending searches so their results are not applied after leaving, and raises
        /// AttachEvents again for the screen being returned to.
        /// </summary>
        public Task OnBackAsync()
        {
            RaiseUpdateScrollPosition();
            _localSearchTokenSource?.Cancel();
            _remoteSearchTokenSource?.Cancel();
            AttachEvents?.Invoke(this, EventArgs.Empty);
            return Task.FromResult(true);
        }

        /// <summary>
        /// A parameter that is not a string becomes null; if the text was already null, no search
        /// is started.
        /// </summary>
        public Task OnNavigatedTo(object parameter)
        {
            TextToSearch = parameter as string;
            return Task.FromResult(true);
        }

        #endregion

        #region base methods

        /// <summary>
        /// Appearing raises AttachEvents, disappearing raises DetachEvents, and removal raises
        /// CleanupView, so the view can pair its own handlers with the screen lifecycle.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            AttachEvents?.Invoke(this, EventArgs.Empty);
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            DetachEvents?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unlike the two overrides above, this one does not call the base method.
        /// </summary>
        public override void OnViewRemoved()
        {
            CleanupView?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Builds the header-plus-items list from a search result, or from _sourceData when the
        /// language changes. LocalUpdateEnded is raised on both success and failure, so it always
        /// follows LocalUpdateStarted. After an exception, ViewItems and _sourceData keep their old
        /// values.
        /// </summary>
        private void LoadItems(FullTextSearchResult searchResult)
        {
            try
            {
                _eventManager.InvokeHandlers(nameof(LocalUpdateStarted), this, EventArgs.Empty);

                List<FullTextSearchResultGroup> groups;

                // With imperial units selected, product-like groups are dropped from display but
                // are still localized below.
                if (_selectedDocumentLanguage == DocumentLanguage.ImperialUnites)
                {
                    groups = searchResult.Groups.Where(e => !e.IsProductLike).ToList();
                }
                else
                {
                    groups = searchResult.Groups.ToList();
                }

                // Names are localized in place on the group objects, so re-running on the same
                // _sourceData would localize names that are already localized.
                if (!ReferenceEquals(searchResult, _sourceData))
                {
                    LocalizeGroupsNames(searchResult.Groups.ToList());
                }

                var viewItems = new List<ContextMenuViewItem<FullTextSearchResultItem>>();
                var orderedGroups = OrderGroups(groups);

                foreach (var group in orderedGroups)
                {
                    if (group.IsEmpty)
                    {
                        continue;
                    }

                    var items = new List<SearchViewItem>();
                    var groupViewItem = new SearchGroupViewItem(new FullTextSearchResultItem())
                    {
                        Text = group.Name,
                        ShowItemCommand = SearchMoreCommand,
                        SearchEngine = LocalSearcher,
                        Guid = group.Guid
                    };

                    // Counting trace: items are shown while the count is 0 to 3, so four are
                    // shown. The fifth eligible item sets overflow and puts the load-more button
                    // on the fourth. Each later item only raises the count, so with 6 eligible
                    // items the header's Count is 6 and 4 rows are shown.
                    var overflow = false;
                    var visibleItemsCount = 0;

                    foreach (var item in group.Items)
                    {
                        if (OmitDocumentOrTrainingInImproperLanguage(item))
                        {
                            continue;
                        }

                        if (overflow)
                        {
                            visibleItemsCount++;
                        }
                        else
                        {
                            if (visibleItemsCount > VisibleItemsCount)
                            {
                                overflow = true;
                                visibleItemsCount++;
                                var lastShownItem = items.LastOrDefault();
                                if (lastShownItem != null)
                                {
                                    lastShownItem.ShowLoadMoreButton = true;
                                }
                            }
                            else
                            {
                                var itemViewModel = CreateViewItem(item);
                                itemViewModel.ParentGroup = groupViewItem;
                                itemViewModel.SearchMoreCommand = SearchMoreCommand;

                                // Trainings get no check button; documents and other items do.
                                itemViewModel.IsCheckButtonEnabled = item.Training == null;

                                items.Add(itemViewModel);

                                visibleItemsCount++;
                            }
                        }
                    }

                    // A group with no item left after language filtering gets no header.
                    if (visibleItemsCount > 0)
                    {
                        groupViewItem.Count = visibleItemsCount;

                        viewItems.Add(groupViewItem);
                        viewItems.AddRange(items);
                    }
                }

                // The sub-products placeholder is added even when the local search returned
                // nothing, for example for a one-character phrase, which CanSearch rejects.
                if (!string.IsNullOrEmpty(TextToSearch))
                {
                    AddSubProductPlaceholders(viewItems);
                }

                ViewItems = viewItems;
                _sourceData = searchResult;
                _eventManager.InvokeHandlers(nameof(LocalUpdateEnded), this, EventArgs.Empty);
            }
            catch (Exception)
            {
                // Any exception leaves the previous list on screen.
                _eventManager.InvokeHandlers(nameof(LocalUpdateEnded), this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mutates the Name of each group passed in.
        /// </summary>
        private static void LocalizeGroupsNames(List<FullTextSearchResultGroup> groups)
        {
            foreach (var group in groups)
            {
                group.Name = DocumentCategoryNameFixer.FixCategoryName(group.Name).Localize();
            }
        }

        /// <summary>
        /// Leading product-like groups keep their input order, the training group goes into them,
        /// and the remaining groups follow sorted by name.
        /// </summary>
        private static IEnumerable<FullTextSearchResultGroup> OrderGroups(List<FullTextSearchResultGroup> groups)
        {
            // TakeWhile stops at the first group that is not product-like; later product-like
            // groups are in neither this list nor rest, so they are left out.
            var productLikeGroups = groups.TakeWhile(x => x.IsProductLike).ToList();
            var rest = groups.Where(x => !x.IsTraining && !x.IsProductLike).OrderBy(x => x.Name);
            // Only the first training group is placed; rest excludes all training groups.
            var trainingGroup = groups.FirstOrDefault(x => x.IsTraining);

            if (trainingGroup != null)
            {
                // The training group goes right after the first group flagged IsProduct. Example:
                // [A, P, C] with P as the product gives idx 1 and [A, P, T, C]. With no product
                // group, or the product group last, it is appended.
                var idx = productLikeGroups.FindIndex(x => x.IsProduct);
                if (idx == -1 || productLikeGroups.Count - 1 < idx + 1)
                {
                    productLikeGroups.Add(trainingGroup);
                }
                else
                {
                    productLikeGroups.Insert(idx + 1, trainingGroup);
                }
            }
            return productLikeGroups.Union(rest);
        }

        /// <summary>
        /// Commands are bound before the item is populated from the result item.
        /// </summary>
        protected SearchViewItem CreateViewItem(FullTextSearchResultItem item)
        {
            var viewItem = new SearchViewItem(item);
            BindViewItemCommands(viewItem);
            PopulateViewItem(viewItem, item);
            return viewItem;
        }

        /// <summary>
        /// Returns true for an item to hide under the selected language. Imperial units hide
        /// anything not in English; Default hides anything outside the user's language. Any other
        /// selection, and an item with neither document nor training, hides nothing.
        /// </summary>
        private bool OmitDocumentOrTrainingInImproperLanguage(FullTextSearchResultItem searchItem)
        {
            var document = searchItem.Document;
            var training = searchItem.Training;
            if (training != null)
            {
                // Training language is compared directly with the user's language setting; for
                // documents, IsUserLanguage decides instead.
                return (_selectedDocumentLanguage == DocumentLanguage.ImperialUnites &&
                        !LocalizationUtil.CompareToString(Languages.English, training.LanguageCode))
                       || (_selectedDocumentLanguage == DocumentLanguage.Default && training.LanguageCode != _userCurrentSettings.Language);
            }
            return document != null &&
                   (_selectedDocumentLanguage == DocumentLanguage.ImperialUnites &&
                    !LocalizationUtil.CompareToString(Languages.English, document.Language) ||
                    _selectedDocumentLanguage == DocumentLanguage.Default && !document.IsUserLanguage);
        }

        /// <summary>
        /// Puts the remote placeholder after the last shown row of the products group, or at the
        /// top when there is no products group. Example: [Products, p1, p2, Other, o1] puts it at
        /// index 3, just before Other.
        /// </summary>
        private void AddSubProductPlaceholders(List<ContextMenuViewItem<FullTextSearchResultItem>> viewItems)
        {
            var placeholderGroup = CreateRemotePlaceholderGroup("SubProducts");
            var productGroup = viewItems.OfType<SearchGroupViewItem>().FirstOrDefault(x => x.Text.Trim().ToLower() == ProductGroupName);

            if (productGroup == null)
            {
                viewItems.Insert(0, placeholderGroup);
                return;
            }

            var lastVisibleItem = viewItems.OfType<SearchViewItem>().LastOrDefault(x => x.ParentGroup == productGroup);
            // If no row of the products group is found, the placeholder goes right after its
            // header.
            var index = lastVisibleItem != null ? viewItems.IndexOf(lastVisibleItem) + 1 : viewItems.IndexOf(productGroup) + 1;
            if (index == viewItems.Count)
            {
                viewItems.Add(placeholderGroup);
                return;
            }

            viewItems.Insert(index, placeholderGroup);
        }

        /// <summary>
        /// The placeholder carries the remote engine, so SearchMore checks connectivity for it and
        /// passes that engine on.
        /// </summary>
        private DownloadableSearchGroupViewItem CreateRemotePlaceholderGroup(string groupName)
        {
            return new DownloadableSearchGroupViewItem(new FullTextSearchResultItem())
            {
                Text = DocumentCategoryNameFixer.FixCategoryName(groupName).Localize(),
                SearchEngine = RemoteSearcher,
                ShowItemCommand = SearchMoreCommand
            };
        }

        /// <summary>
        /// Fills in the placeholder's count from the remote engine and reports the outcome through
        /// RemoteUpdateEnded.
        /// </summary>
        private async Task RemoteSearchAction()
        {
            // Without a placeholder, which LoadItems adds only for non-empty text, no search runs
            // and no end event is raised.
            var placeholderGroup = ViewItems.OfType<DownloadableSearchGroupViewItem>().FirstOrDefault();

            if (placeholderGroup == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(TextToSearch))
            {
                _eventManager.InvokeHandlers(nameof(RemoteUpdateEnded), this, false);
                return;
            }
            try
            {
                _remoteSearchTokenSource?.Cancel();
                // Cancelling first means a slower earlier request cannot land after a newer one.
                _remoteSearchTokenSource = new CancellationTokenSource();

                // Asks only for the first page of VisibleItemsCount results; the placeholder uses
                // the group's TotalCount, not the items.
                var result = await _remoteSearchEngine.SearchAsync(TextToSearch, new DataPage(0, VisibleItemsCount), _remoteSearchTokenSource.Token);

                // No result, or only empty groups, counts as nothing found.
                if (result == null || result.Groups.All(x => x.IsEmpty))
                {
                    _eventManager.InvokeHandlers(nameof(RemoteUpdateEnded), this, false);
                    return;
                }

                // The remote engine is expected to return exactly one group here. Single throws
                // otherwise, and the catch below then ends the update with no results.
                var group = result.Groups.Single();

                placeholderGroup.OnDownloaded(group.TotalCount);
                _eventManager.InvokeHandlers(nameof(RemoteUpdateEnded), this, true);
            }
            catch (Exception e)
            {
                // A search cancelled by a newer search leaves the end event to that search.
                if (!(e is OperationCanceledException) || _remoteSearchTokenSource.IsCancellationRequested)
                {
                    _eventManager.InvokeHandlers(nameof(RemoteUpdateEnded), this, false);
                }
            }
        }

        /// <summary>
        /// Runs the local engine for the phrase, or returns an empty result when the phrase is too
        /// short, so callers always get a non-null result.
        /// </summary>
        private async Task<FullTextSearchResult> AcquireData(string textToSearch = null)
        {
            if (!CanSearch)
            {
                return new FullTextSearchResult();
            }

            try
            {
                // Analytics records the field value, while the search uses the argument;
                // RequestSearch passes the field, so both match.
                GoogleAnalyticsGateway.TrackAction(Actions.TextSearch, _textToSearch);

                _localSearchTokenSource?.Cancel();
                _localSearchTokenSource = new CancellationTokenSource();

                return await _localSearchEngine.SearchAsync(textToSearch, _localSearchTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                // A cancelled search that ends in TaskCanceledException yields an empty result,
                // and LoadItems then shows only the placeholder.
                return new FullTextSearchResult();
            }
        }

        #endregion

        #region commands actions

        /// <summary>
        /// Requires text that is not blank and at least two characters long; "a" yields no local
        /// search.
        /// </summary>
        public bool CanSearch => !string.IsNullOrWhiteSpace(_textToSearch) && _textToSearch.Length >= 2;

        /// <summary>
        /// Re-filters the kept result without a new search; the same reference skips localization
        /// in LoadItems.
        /// </summary>
        private void SelectLanguageAction(DocumentLanguage selectedLanguage)
        {
            _selectedDocumentLanguage = selectedLanguage;
            LoadItems(_sourceData);
        }

        /// <summary>
        /// Debounces typing: the search starts only after 400 ms with no new text. Example: "ab"
        /// then "abc" 200 ms later, where the second call only sets the flag. The loop then waits
        /// another 400 ms and searches "abc" once.
        /// </summary>
        private async void RequestSearch()
        {
            lock (_syncObject)
            {
                _anotherSearchRequested = true;
            }

            // A cycle is already running and will pick up the new text.
            if (_searchRequested)
            {
                return;
            }

            lock (_syncObject)
            {
                _searchRequested = true;
            }

            _eventManager.InvokeHandlers(nameof(SearchRequested), this);

            // Each pass clears the flag before waiting, so text that arrives during the wait
            // forces one more wait.
            while (_anotherSearchRequested)
            {
                lock (_syncObject)
                {
                    _anotherSearchRequested = false;
                }

                await Task.Delay(TimeSpan.FromMilliseconds(400));
            }

            // The field is read after the wait, so the search uses the newest text.
            IsSearching = true;
            var data = await AcquireData(_textToSearch);
            LoadItems(data);

            lock (_syncObject)
            {
                _searchRequested = false;
                IsSearching = false;
            }

            // Text changed while the search ran, so a new cycle starts for it.
            if (_anotherSearchRequested)
            {
                RequestSearch();
            }
        }

        /// <summary>
        /// Clears selection and waits 250 ms before opening the more-results view.
        /// </summary>
        private async Task SearchMoreAction(SearchGroupViewItem groupViewItem)
        {
            UnselectAllItems();

            await Task.Delay(250);

            await SearchMore(groupViewItem);
        }

        private async Task SearchMore(SearchGroupViewItem groupViewItem)
        {
            if (groupViewItem == null)
            {
                return;
            }

            // Only engines that need the network are checked; the local engine opens its results
            // offline.
            if (groupViewItem.SearchEngine.IsNetworkRequired && !_networkManager.IsConnected)
            {
                await PopupManager.DisplayAlert("Search_ProductsShowAll_NoConnection_PopupTitle".Localize(), "Search_ProductsShowAll_NoConnection_PopupBody".Localize(), "OK");
                return;
            }

            // The group is looked up by Guid in the last local result; when nothing matches, the
            // context's Group is null.
            var desiredGroup = _sourceData.Groups.Where(item => item.Guid == groupViewItem.Guid)?.FirstOrDefault();

            // Carries the phrase, engine and selected language, so the more-results view can query
            // the same engine under the same filter.
            var showMoreContext = new SearchShowMoreContext()
            {
                Group = desiredGroup,
                Phrase = TextToSearch,
                SearchEngine = groupViewItem.SearchEngine,
                DocumentLanguage = _selectedDocumentLanguage,
                Name = groupViewItem.Text
            };

            await _navigator.ShowView(NavigationTypeKey.FullTextSearchMoreResultsView, showMoreContext);
        }

        #endregion
    }
}
