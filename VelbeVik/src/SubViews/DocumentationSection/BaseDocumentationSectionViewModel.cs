/*
 * Holds the state and flow that every documentation screen shares. The constructor builds the
 * language options and the commands. The first OnViewAppearing runs LoadItems and then a first
 * search on a worker thread. Every search passes through ExecuteSearchAction, which stores a
 * picked filter index, cancels the search in flight and runs the derived Search with a new token
 * on the thread pool. A Search publishes its results by setting IsSourceChanged; that flag is read
 * and reset under SyncObject, after which Items is made non-null, the flag command is
 * re-evaluated, the messenger is told and SourceChanged is raised. The context-menu overrides map
 * list items to portfolio, mail, share and download-manager actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.DocumentsManager;
using VelbeVik.SubViews.Portfolios;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentationSection
{
    /// <summary>
    /// Shared state of the documentation screens: the category tree, the filters, the caches of
    /// the last search and the list of documents. Derived classes build the tree (LoadItems) and
    /// run one search (Search); ExecuteSearch runs it off the UI thread, cancelling the one before.
    /// </summary>
    public abstract class BaseDocumentationSectionViewModel : MenuActionViewModel<DocumentationListItem>, INavigable, ICleanable
    {
        /// <summary>
        /// A lock shared with derived classes. Here it is taken around the token-source swap, the
        /// IsSourceChanged handoff and the TextToSearch write from navigation.
        /// </summary>
        protected readonly object SyncObject = new object();
        protected readonly INavigator Navigator;
        protected readonly IMessenger Messenger;
        protected readonly IPortfolioService PortfolioService;
        protected readonly IShareService ShareService;
        protected readonly IUrlGenerator UrlGenerator;
        protected readonly IUserCurrentSettings UserCurrentSettings;
        protected readonly IMailComposer MailComposer;
        protected readonly ILocalDocumentService LocalDocumentService;
        protected readonly IDocumentationListItemFactory DocumentationListItemFactory;
        protected readonly IDocumentService DocumentService;
        protected readonly IAuthenticationManager AuthenticationManager;
        protected readonly ITrackingService TrackingService;

        /// <summary>
        /// Pairs of a localized label and a language; the position of a pair in this list is the
        /// value of LanguageFilterSelectedIndex.
        /// </summary>
        private readonly List<Tuple<string, DocumentLanguage>> _filterLanguages;
        /// <summary>
        /// Handed to every list item context; it re-evaluates DeselectFlagsCommand on the main
        /// thread, whatever thread the item runs it from.
        /// </summary>
        private readonly DelegateCommand _flagsChangedCommand;
        /// <summary>
        /// The token source of the search in flight. It is replaced by each new search and
        /// cancelled by Cleanup.
        /// </summary>
        private CancellationTokenSource _searchTokenSource;
        /// <summary>
        /// Starts empty; the setters turn null into an empty list, so the filter lists are never
        /// null.
        /// </summary>
        private IEnumerable<Tuple<string, DocumentCategory>> _categoryFilterList = new List<Tuple<string, DocumentCategory>>();
        private IEnumerable<string> _extensionFilterList = new List<string>();
        /// <summary>
        /// Ensures that only the first appearance loads the tree and runs the initial search.
        /// </summary>
        private bool _initialized;

        protected BaseDocumentationSectionViewModel(INavigator navigator, IMessenger messenger, IPortfolioService portfolioService, IShareService shareService, IUrlGenerator urlGenerator, IUserCurrentSettings userCurrentSettings, IMailComposer mailComposer, ILocalDocumentService localDocumentService, IDocumentationListItemFactory documentationListItemFactory, IDocumentService documentService, IAuthenticationManager authenticationManager, ITrackingService trackingService)
        {
            Navigator = navigator;
            Messenger = messenger;
            PortfolioService = portfolioService;
            ShareService = shareService;
            UrlGenerator = urlGenerator;
            UserCurrentSettings = userCurrentSettings;
            MailComposer = mailComposer;
            LocalDocumentService = localDocumentService;
            DocumentationListItemFactory = documentationListItemFactory;
            DocumentService = documentService;
            AuthenticationManager = authenticationManager;
            TrackingService = trackingService;

            // Same options as the top bar: the user's language, all languages, and English unless
            // the user's language already is English.
            _filterLanguages = new List<Tuple<string, DocumentLanguage>>
            {
                Tuple.Create(("Language_Name_" + userCurrentSettings.Language).Localize(), DocumentLanguage.SelectedLanguage),
                Tuple.Create("Search_Condition_All".Localize(), DocumentLanguage.All)
            };
            // A null language is compared as an empty string. Example: "de" gives three options
            // (German label, All, English), while "en" gives two (English label, All).
            if (!Languages.En.CompareToString(userCurrentSettings.Language ?? string.Empty))
            {
                _filterLanguages.Add(Tuple.Create(("Language_Name_" + nameof(Languages.en)).Localize(), DocumentLanguage.English));
            }
            // The index refers to the list just built: 0 is the user's language and 1 is All.
            LanguageFilterSelectedIndex = GetDefaultLanguageIndex();

            ExecuteSearch = new DelegateCommand<object>(ExecuteSearchAction);
            ResetSelectedCategories = new DelegateCommand(ResetSelectedCategoriesAction);
            // CanExecute is true only when some listed document is flagged; null Items gives
            // false.
            DeselectFlagsCommand = new DelegateCommand(async () => await DeselectFlagsAction(),
                () => Items?.Any(viewItem => viewItem.Item.DocumentItem.IsFlagged) ?? false);
            _flagsChangedCommand = new DelegateCommand(() => Device.BeginInvokeOnMainThread(() => DeselectFlagsCommand.ChangeCanExecute()));
            UnselectAllContextMenuItemsCommand = new DelegateCommand(UnselectAllItems);
            // Toggles the filter and searches again with no argument, so no stored filter index
            // changes.
            FavoriteFilterCommand = new DelegateCommand(() =>
            {
                ShowFavorites = !ShowFavorites;
                ExecuteSearch.Execute(null);
            });
            FlagFilterCommand = new DelegateCommand(() =>
            {
                ShowFlaggedDocuments = !ShowFlaggedDocuments;
                ExecuteSearch.Execute(null);
            });

            // Removed again in Cleanup.
            Messenger.Subscribe(this, MessageKeys.OpenDocumentationFilters, m => OpensFiltersSideMenuEvent?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler InitializeEnded;
        public event EventHandler SearchStarted;
        public event EventHandler<bool> SourceChanged;
        public event EventHandler CleanUpViewEvent;
        public event EventHandler OpensFiltersSideMenuEvent;
        public event EventHandler UncheckFlaggedButton;
        public event EventHandler<IEnumerable<string>> ExtensionFilterListChanged;
        public event EventHandler<IEnumerable<string>> CategoryFilterListChanged;

        public DelegateCommand<object> ExecuteSearch { get; }
        public DelegateCommand ResetSelectedCategories { get; }
        public DelegateCommand DeselectFlagsCommand { get; }
        public DelegateCommand UnselectAllContextMenuItemsCommand { get; }
        public DelegateCommand FavoriteFilterCommand { get; }
        public DelegateCommand FlagFilterCommand { get; }

        public List<CategoryListItemContext> DocumentationTreeItems { get; protected set; } = new List<CategoryListItemContext>();

        public IEnumerable<Tuple<string, DocumentCategory>> CategoryFilterList
        {
            get => _categoryFilterList;
            protected set
            {
                _categoryFilterList = value ?? new List<Tuple<string, DocumentCategory>>();
                // Listeners receive only the labels, as a new list, in the same order as the
                // indices.
                CategoryFilterListChanged?.Invoke(this, _categoryFilterList.Select(category => category.Item1).ToList());
            }
        }

        public IEnumerable<string> ExtensionFilterList
        {
            get => _extensionFilterList;
            protected set
            {
                _extensionFilterList = value ?? new List<string>();
                ExtensionFilterListChanged?.Invoke(this, _extensionFilterList.ToList());
            }
        }

        public List<string> AvailableFilterLanguages => _filterLanguages.Select(language => language.Item1).ToList();

        public bool LanguageFilterVisibility => _filterLanguages.Count > 1;

        public bool IsInternalUserLoggedIn => AuthenticationManager.IsInternalUserLoggedIn;

        /// <summary>
        /// An index of -1 means nothing has been picked in that filter.
        /// </summary>
        public int CategoryFilterSelectedIndex { get; set; } = -1;
        public int ExtensionFilterSelectedIndex { get; set; } = -1;
        public int LanguageFilterSelectedIndex { get; set; }
        public int InternalFilterSelectedIndex { get; set; } = -1;

        public bool ShowFavorites { get; set; }
        public bool ShowFlaggedDocuments { get; set; }
        public bool SortByName { get; set; }

        /// <summary>
        /// Read by Search under SyncObject; set from the navigation parameter or by the view.
        /// </summary>
        public string TextToSearch { get; set; }

        /// <summary>
        /// An out-of-range index such as -1 falls back to All instead of throwing.
        /// </summary>
        protected DocumentLanguage SelectedDocumentsLanguage =>
            LanguageFilterSelectedIndex >= 0 && LanguageFilterSelectedIndex < _filterLanguages.Count
                ? _filterLanguages[LanguageFilterSelectedIndex].Item2
                : DocumentLanguage.All;

        /// <summary>
        /// GetSelectedRecursive only appends to this list and never clears it.
        /// </summary>
        protected List<CategoryListContentKey> ContentKeys { get; } = new List<CategoryListContentKey>();
        protected bool EmptySearch { get; set; }
        protected IEnumerable<ContextMenuViewItem<DocumentationListItem>> EmptySearchDocumentsList { get; set; }
        /// <summary>
        /// Set by a derived Search to publish results; ExecuteSearchAction reads it and resets it
        /// under SyncObject.
        /// </summary>
        protected bool IsSourceChanged { get; set; }
        protected string LastTextToSearch { get; set; }
        protected DocumentAvailabilityType LastDocumentAvailabilityTypeSelected { get; set; }
        protected List<DocumentItem> LastDocumentsTextAndKeysList { get; set; }
        protected List<DocumentItem> LastDocumentsTextList { get; set; }
        protected PortfolioMeta KeyDocumentsPortfolio { get; set; }
        protected PortfolioMeta ExclusiveDocumentsPortfolio { get; set; }

        /// <summary>
        /// Runs on a thread-pool thread from OnViewAppearing, before InitializeEnded is raised.
        /// </summary>
        public abstract void LoadItems();

        /// <summary>
        /// Runs on the thread pool with the token of its request. Its results are published only
        /// when it sets IsSourceChanged and the token has not been cancelled.
        /// </summary>
        protected abstract void Search(CancellationToken ctx);

        /// <summary>
        /// Only a string parameter is used; any other parameter leaves the search text unchanged.
        /// </summary>
        public Task OnNavigatedTo(object parameter)
        {
            if (parameter is string text)
            {
                lock (SyncObject)
                {
                    TextToSearch = text;
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The tree and filters are built the first time the view appears, after the view has
        /// subscribed to the events; then the first (empty) search fills the recent documents.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            if (_initialized)
                return;
            _initialized = true;

            // InitializeEnded is raised on the worker thread after LoadItems and before the first
            // search starts.
            Task.Run(() =>
            {
                LoadItems();
                InitializeEnded?.Invoke(this, EventArgs.Empty);
                ExecuteSearch.Execute(null);
            });
        }

        public void Cleanup()
        {
            // Cancelling here keeps a search still running from publishing its results after
            // cleanup.
            _searchTokenSource?.Cancel();
            Messenger.Unsubscribe(this, MessageKeys.OpenDocumentationFilters);
            CleanUpViewEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A picker pop-out passes ExecuteSearchArgs with the picked index; it is stored in the
        /// matching filter before the search runs.
        /// </summary>
        private void ExecuteSearchAction(object parameter)
        {
            // Only ExecuteSearchArgs with an int value store an index. A null parameter, as sent
            // by the internal commands, reruns the search with the current filters, and an
            // unlisted filter type stores nothing.
            if (parameter is ExecuteSearchArgs args && args.Value is int index)
            {
                switch (args.SearchFilterType)
                {
                    case SearchFilterType.Kind:
                        CategoryFilterSelectedIndex = index;
                        break;
                    case SearchFilterType.Format:
                        ExtensionFilterSelectedIndex = index;
                        break;
                    case SearchFilterType.Language:
                        LanguageFilterSelectedIndex = index;
                        break;
                    case SearchFilterType.DocumentAvailability:
                        InternalFilterSelectedIndex = index;
                        break;
                }
            }

            CancellationToken token;
            // The swap happens under the lock, so when two requests come quickly the older token
            // is always cancelled before the newer one is handed out, and only the latest search
            // can publish.
            lock (SyncObject)
            {
                _searchTokenSource?.Cancel();
                _searchTokenSource = new CancellationTokenSource();
                token = _searchTokenSource.Token;
            }

            // Raised on the caller's thread before the work is queued.
            SearchStarted?.Invoke(this, EventArgs.Empty);
            // Passing the token to Task.Run means a request cancelled before it starts never calls
            // Search.
            Task.Run(() =>
            {
                Search(token);

                bool sourceChanged;
                lock (SyncObject)
                {
                    // Reading and resetting in one locked step publishes each result set once. A
                    // cancelled search still clears the flag, and its results are dropped.
                    sourceChanged = IsSourceChanged;
                    IsSourceChanged = false;
                }

                if (!sourceChanged || token.IsCancellationRequested)
                    return;

                // Items is never null after a publish, so listeners can enumerate it.
                Items = Items ?? new List<ContextMenuViewItem<DocumentationListItem>>();
                _flagsChangedCommand.Execute(null);
                // The message carries true when the search was not empty, while SourceChanged
                // receives EmptySearch itself.
                Messenger.Send(MessageKeys.DocumentationSectionIsAnySearchDone, !EmptySearch);
                SourceChanged?.Invoke(this, EmptySearch);
            }, token);
        }

        /// <summary>
        /// A selected node gives its own key; its children are walked as well when its key does
        /// not already cover them (non-recursive or portfolio keys).
        /// </summary>
        protected void GetSelectedRecursive(CategoryListItemContext item)
        {
            // Example: a selected recursive, non-portfolio key is added and its subtree is
            // skipped. A selected portfolio key is added, and its subfolders are still walked and
            // add their own keys if selected. An unselected node only descends.
            if (item == null)
                return;

            if (item.IsSelected)
            {
                ContentKeys.Add(item.ContentKey);
                if (item.ContentKey.SearchRecursive && !item.ContentKey.IsPortfolioContentKey)
                    return;
            }

            foreach (var element in item.Elements)
            {
                GetSelectedRecursive(element);
            }
        }

        protected IEnumerable<ContextMenuViewItem<DocumentationListItem>> ToViewItems(IEnumerable<DocumentItem> documents)
        {
            // Builds one view item per document. Each context receives the commands that clear the
            // menu selection and report flag changes.
            return documents
                .Select(document => CreateViewItem(DocumentationListItemFactory.CreateContext(document, UnselectAllContextMenuItemsCommand, _flagsChangedCommand)))
                .ToList();
        }

        /// <summary>
        /// Builds the node of a portfolio folder and, below it, the nodes of its subfolders. The
        /// folder Gid in "N" format is the node's portfolio content key.
        /// </summary>
        protected CategoryListItemContext CreateSubfolders(PortfolioContentBO folder, CategoryListItemContext parent)
        {
            // ElementsAlreadyLoaded is true because the children are built eagerly below.
            var element = new CategoryListItemContext
            {
                Title = folder.Name,
                ContentKey = new CategoryListContentKey(folder.Gid.ToString("N"), true, true),
                ExcuteSearch = ExecuteSearch,
                ElementsAlreadyLoaded = true,
                Parent = parent
            };

            // Keeps only the folders directly under this one and excludes the folder itself, so
            // the recursion cannot loop on it. GetPortfolioItems is called once per folder in the
            // tree.
            element.Elements = PortfolioService.GetPortfolioItems(folder.PortfolioGid, folder.IsPredefined)
                .Where(item => item.IsFolder && item.ParentGuid == folder.Gid && item.Gid != folder.Gid)
                .Select(item => CreateSubfolders(item, element))
                .ToList();

            return element;
        }

        /// <summary>
        /// Index 0 is the user's language and 1 is All, in the order of the constructor's list.
        /// </summary>
        protected int GetDefaultLanguageIndex() => AppConstants.InChineseLanguage ? 0 : 1;

        /// <summary>
        /// SelectedLanguage relies on the document's IsUserLanguage flag. English needs a non-null
        /// language equal to En. All and any other value accept every document.
        /// </summary>
        protected bool IsDocumentInProperLanguage(DocumentItem document, DocumentLanguage language)
        {
            switch (language)
            {
                case DocumentLanguage.SelectedLanguage:
                    return document.IsUserLanguage;
                case DocumentLanguage.English:
                    return document.Language != null && Languages.En.CompareToString(document.Language);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Clears both the menu selection and the tree selection without searching, unlike
        /// ResetSelectedCategoriesAction.
        /// </summary>
        protected void RemoveSelectionAction()
        {
            UnselectAllItems();
            ResetSelection(DocumentationTreeItems);
        }

        private void ResetSelectedCategoriesAction()
        {
            ResetSelection(DocumentationTreeItems);
            ExecuteSearch.Execute(null);
        }

        private static void ResetSelection(IEnumerable<CategoryListItemContext> items)
        {
            // Null Elements at any level are treated as empty, so leaves end the recursion.
            foreach (var item in items ?? Enumerable.Empty<CategoryListItemContext>())
            {
                item.IsSelected = false;
                ResetSelection(item.Elements);
            }
        }

        /// <summary>
        /// Clears the flag of every listed document, then unticks the flag filter, which runs the
        /// search again.
        /// </summary>
        private async Task DeselectFlagsAction()
        {
            // Taken as a list before any flag is cleared, so that clearing IsFlagged cannot change
            // what is iterated; null Items give no documents.
            var flaggedDocuments = (Items ?? Enumerable.Empty<ContextMenuViewItem<DocumentationListItem>>())
                .Select(viewItem => viewItem.Item.DocumentItem)
                .Where(document => document.IsFlagged)
                .ToList();

            // One unit of work covers every update. Each in-memory flag is cleared before its
            // repository write is awaited, one document at a time.
            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                var repository = new DocumentItemRepository(unitOfWork);
                foreach (var document in flaggedDocuments)
                {
                    document.IsFlagged = false;
                    await repository.UpdateFlagStatus(document.DocumentId, document.DravevioDocumentId, document.DravevioDocumentPartId, false);
                }
            }

            // Handlers of UncheckFlaggedButton untick the filter; CanExecute is then re-evaluated,
            // since no listed document is flagged anymore.
            UncheckFlaggedButton?.Invoke(this, EventArgs.Empty);
            DeselectFlagsCommand.ChangeCanExecute();
        }

        #region Context menu

        protected override void PopulateViewItem(ContextMenuViewItem<DocumentationListItem> viewItem, DocumentationListItem item)
        {
            viewItem.Text = item.DocumentItem.Title;
            viewItem.Icon = item.DocumentIcon;
            // The icon is enabled exactly when the document is available offline.
            viewItem.IsAvailableOffline = viewItem.IsIconEnabled = item.IsAvailableOffline;
            viewItem.IsUpdated = item.IsUpdated;
            viewItem.IsInternal = item.DocumentItem.IsInternal;
        }

        protected override Task ShowItemAction(ContextMenuViewItem<DocumentationListItem> viewItem)
        {
            // A null view item or a null open command does nothing.
            viewItem?.Item.OpenDocumentCommand?.Execute(null);
            return Task.CompletedTask;
        }

        protected override IEnumerable<MenuAction> SingleItemActionSelector(DocumentationListItem item) =>
            ActionSelector.DocumentDetailSingleActions(item.DocumentItem);

        protected override IEnumerable<MenuAction> MultipleItemsActionSelector(IEnumerable<DocumentationListItem> items) =>
            ActionSelector.DocumentDetailMultipleActions(items.Select(item => item.DocumentItem));

        /// <summary>
        /// Add, SendEmail, Share and Download are always enabled for this list.
        /// </summary>
        protected override bool AddCanExecute() => true;

        protected override async Task AddToPortfolio(IEnumerable<DocumentationListItem> items)
        {
            // Nothing is shown when there are no items; the view receives one portfolio item per
            // document.
            var contentItems = items.Select(item => DocumentsHelpers.CreatePortfolioItem(item.DocumentItem)).ToList();
            if (contentItems.Any())
            {
                await Navigator.ShowView(NavigationTypeKey.MySelection, new MySelectionViewParameter(contentItems, false));
            }
        }

        protected override bool SendEmailCanExecute() => true;

        /// <summary>
        /// All selected documents go into a single compose call, one mail adapter per document.
        /// </summary>
        protected override async Task SendEmail(IEnumerable<DocumentationListItem> items) =>
            await MailComposer.Compose(items.Select(item => new DocumentMailAdapter(item.DocumentItem, UrlGenerator)));

        protected override bool ShareCanExecute() => true;

        protected override async Task Share(DocumentationListItem item) => await ShareService.ShareDocument(item.DocumentItem);

        protected override bool DownloadCanExecute() => true;

        protected override async Task Download(IEnumerable<DocumentationListItem> items)
        {
            // The documents manager opens with the selected documents' ids preselected.
            await Navigator.ShowView(NavigationTypeKey.DocumentsManager, new DocumentsManagerParameter
            {
                PreselectedDocumentIds = items.Select(item => item.DocumentItem.DocumentId).ToList(),
            }, true, true, true);
        }

        #endregion
    }
}
