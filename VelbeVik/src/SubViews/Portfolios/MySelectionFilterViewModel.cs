/*
 * Drives the screen that lists a user's document sections, predefined portfolios and user
 * portfolios, and also serves as the target picker when content is being added to a portfolio. The
 * constructor loads the special document containers (FillDocuments) and the portfolio list
 * (FillPortfolios), which together build Groups and the flat Items list. A hierarchy filter tree
 * made from portfolios and their folders feeds selected entries into _filterEntries, and
 * FilterFolders turns them into a flat list of matching documents. OnNavigatedTo with a
 * MySelectionViewParameter switches AddContentMode on, so tapping a container adds the pending
 * items (after a duplicate check) instead of opening it. Back handling either clears an active
 * filter, returns to the previous page, or rebuilds the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Base.HierarchyFilter;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Clipboard;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Icons;
using VelbeVik.VmServices.Portfolio;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Portfolios
{
    public class MySelectionFilterViewModel : MenuActionViewModel<IMySelectionFilterItem>, IBackable, ISortableViewModel, INavigable
    {
        /// <summary>
        /// Ids given to the three groups built in FillPortfolios: documents, predefined portfolios
        /// and user portfolios.
        /// </summary>
        private const string PredefinedPortfolioId = "Predef";
        private const string DocumentsId = "Docs";
        private const string UserPortfolioId = "User";

        private readonly IAuthenticationManager _authenticationManager;
        private readonly IClipboardService _clipboardService;
        private readonly IDocumentService _documentService;
        /// <summary>
        /// Filter tree entries the user has selected. They are added and removed through their
        /// SelectionChanged events, and FilterFolders reads them in Order sequence.
        /// </summary>
        private readonly List<HierarchyViewItem<SimpleHierarchyItem>> _filterEntries;
        private readonly IIconProvider _iconProvider;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IMySelectionDocumentsHelper _mySelectionDocumentsHelper;
        private readonly INavigationElementService _navigationElementService;
        private readonly INavigator _navigator;
        private readonly INotificationServiceProxy _notificationsService;
        private readonly IPortfolioMenuActionsHelper _portfolioMenuActionsHelper;
        private readonly IPortfolioService _portfolioService;
        private readonly ISubProductService _subProductService;
        private readonly ITrackingService _trackingService;
        /// <summary>
        /// _addingContent is true while pending items are being written, and ShowItemCommand's
        /// CanExecute returns false during that time so a second tap cannot start another add.
        /// </summary>
        private bool _addContentMode;
        private bool _addingContent;
        /// <summary>
        /// Running counter handed out as Order by CreateFilterEntry. GetRootFilterViewItems resets
        /// it, so entries are numbered in the order they are created.
        /// </summary>
        private int _currentOrder;
        private List<PortfolioContentBO> _filteredContent;
        private bool _isExtensionFilterActive;
        private bool _isFilterActive;
        /// <summary>
        /// Items waiting to be added to a portfolio or folder, taken from the navigation parameter.
        /// The duplicate check may shrink this list.
        /// </summary>
        private List<PortfolioContentBO> _portfolioItemToAdd;
        /// <summary>
        /// Combined with the login state in ExclusivesVisible. Add mode clears it, so exclusives
        /// are hidden while choosing a target.
        /// </summary>
        private bool _exclusivesVisibility = true;
        private List<string> _sortOrderLabels;
        private PortfolioSortOrders _sortOrder = PortfolioSortOrders.Natural;

        public string FavoritesTitle { get; } = "Portfolios_FavoriteDocuments_Label".Localize();

        public string KeyDocumentsTitle { get; } = "Portfolios_KeyDocuments_Label".Localize();

        public string PersonalDocumentsTitle { get; } = "Local_Pdfs_Label".Localize();

        public string StoredDocumentsTitle { get; } = "Stored_Pdfs_Label".Localize();

        public string AddNewTitle { get; } = "MySelection_Section_Portfolios_AddPortfolio".Localize();

        public string ImportedDocumentsTitle { get; } = "MySelection_Section_Imported_Documents".Localize();

        public string FavouriteProductsAndDocumentsTitle { get; } = "Dashboard_Favourites".Localize();

        public bool AddNewVisible { get; set; } = true;

        private bool ImportedDocumentsVisible { get; set; } = true;

        private bool StoredDocumentsVisible { get; set; } = true;

        /// <summary>
        /// -1 means no category or format is chosen. AddPortfolioContent and AddFolderContent skip
        /// that filter in that case.
        /// </summary>
        public int CategoryFilterSelectedIndex { get; set; } = -1;

        public int FormatFilterSelectedIndex { get; set; } = -1;

        public MySelectionFilterViewModel(INavigator navigator, IIconProvider iconProvider,
            IDocumentService documentService, IPortfolioService portfolioService, ISubProductService subProductService,
            INavigationElementService navigationElementService, ILocalDocumentService localDocumentService,
            IPortfolioMenuActionsHelper portfolioMenuActionsHelper, IPresentationService presentationService,
            IAuthenticationManager authenticationManager, IMySelectionDocumentsHelper mySelectionDocumentsHelper,
            IClipboardService clipboardService, INotificationServiceProxy notificationService, ITrackingService trackingService)
        {
            _navigator = navigator;
            _iconProvider = iconProvider;
            _trackingService = trackingService;
            _documentService = documentService;
            _portfolioService = portfolioService;
            _clipboardService = clipboardService;
            _subProductService = subProductService;
            _authenticationManager = authenticationManager;
            _notificationsService = notificationService;
            _navigationElementService = navigationElementService;
            _localDocumentService = localDocumentService;
            _portfolioMenuActionsHelper = portfolioMenuActionsHelper;
            _mySelectionDocumentsHelper = mySelectionDocumentsHelper;

            // Unless the presentation service is paused, the sales-mode cleanup runs in the
            // background without being awaited. The constructor carries on at once.
            if (!presentationService.Paused)
                TaskManager.Run(async () =>
                {
                    await portfolioService.CleanDataConnectedWithSalesMode();
                });

            _portfolioService.SetDownloadedToHidden();

            _filterEntries = new List<HierarchyViewItem<SimpleHierarchyItem>>();

            ClearFilterCommand = new DelegateCommand(ClearFilter);
            ShowFilteredItemCommand =
                new DelegateCommand<ContextMenuViewItem<IMySelectionFilterItem>>(
                    async x => { await ShowItemAction(x); });
            ShowItemCommand =
                new DelegateCommand<ContextMenuViewItem<IMySelectionFilterItem>>(
                    async viewItem => { await SwitchShowItemAction(viewItem); }, _ => !_addingContent);
            AddItemCommand = new DelegateCommand(async () => await AddPortfolioAsync());

            // Order matters here: FillDocuments creates the containers, the AddContentMode setter
            // sets the visibility flags, and FavoritesVisible is set before FillPortfolios,
            // because CreateDocumentGroup reads all of those values.
            _currentOrder = 0;
            CategoryFilterList = _documentService.GetCategoryFilterList();
            FormatFilterList = _documentService.GetFormatFilterList();

            FillDocuments();

            AddContentMode = false;
            FavoritesVisible = true;

            FillPortfolios();
        }

        private PortfolioContainer KeyDocuments { get; set; }

        private PortfolioContainer Favorites { get; set; }

        private PortfolioContainer ImportedDocuments { get; set; }

        private PortfolioContainer PersonalDocuments { get; set; }

        private PortfolioContainer ExclusivesDocuments { get; set; }

        private PortfolioContainer StoredDocuments { get; set; }

        public DelegateCommand AddItemCommand { get; }

        public DelegateCommand ShowFilteredItemCommand { get; }

        public DelegateCommand ClearFilterCommand { get; }

        public bool CanFilter => true;

        public bool FoldersVisible { get; set; }

        private bool PersonalDocumentsVisible { get; set; }

        private bool KeyDocumentsVisible { get; set; }

        private bool FavoritesVisible { get; set; }

        /// <summary>
        /// Exclusive documents appear only for a logged-in user and only outside add mode.
        /// </summary>
        private bool ExclusivesVisible => _authenticationManager.IsUserLoggedIn && _exclusivesVisibility;

        private bool ContextMenusVisible { get; set; }

        /// <summary>
        /// When true, the next back action leaves the page instead of just resetting the lists.
        /// </summary>
        protected bool AddedPortfolioContentToNewPortfolio;

        /// <summary>
        /// Switching add mode flips every section's visibility at once. Folders are shown only in
        /// add mode, while key, personal, imported, stored and exclusive documents and the
        /// container check buttons are shown only outside it. FavoritesVisible is not touched here.
        /// </summary>
        protected bool AddContentMode
        {
            get => _addContentMode;
            set
            {
                _addContentMode = value;
                FoldersVisible = _addContentMode;
                KeyDocumentsVisible = !_addContentMode;
                PersonalDocumentsVisible = !_addContentMode;
                ContextMenusVisible = !_addContentMode;
                ImportedDocumentsVisible = !_addContentMode;
                StoredDocumentsVisible = !_addContentMode;
                _exclusivesVisibility = !_addContentMode;
            }
        }

        public IEnumerable<Tuple<string, DocumentCategory>> CategoryFilterList { get; }

        public DocumentCategory CategoryFilterSelectedCategory { get; set; }

        public IEnumerable<string> FormatFilterList { get; }

        public string FormatFilterSelectedFormat { get; set; }

        /// <summary>
        /// The event is raised only when this flag actually changes. Its argument is true if either
        /// this filter or the extension filter is on.
        /// </summary>
        public bool IsFilterActive
        {
            get => _isFilterActive;
            set
            {
                var oldIsFilterActive = _isFilterActive;
                _isFilterActive = value;

                if (oldIsFilterActive != value)
                    WeakEventManager.InvokeHandlers(nameof(FilterIsActiveChanged), this,
                        _isFilterActive || _isExtensionFilterActive);
            }
        }

        /// <summary>
        /// Same change-only notification as IsFilterActive. AddFolderContent uses this flag to
        /// decide whether to apply the category and format filters.
        /// </summary>
        public bool IsExtensionFilterActive
        {
            get => _isExtensionFilterActive;
            set
            {
                var oldIsExtensionFilterActive = _isExtensionFilterActive;
                _isExtensionFilterActive = value;

                if (oldIsExtensionFilterActive != value)
                    WeakEventManager.InvokeHandlers(nameof(FilterIsActiveChanged), this,
                        _isFilterActive || _isExtensionFilterActive);
            }
        }

        public IList<PortfolioContainerGroup> Groups { get; protected set; }

        private IList<PortfolioContainer> PortfolioContainers { get; set; }

        /// <summary>
        /// Handlers are kept through the weak event manager, so subscribers are not held alive by
        /// this view model.
        /// </summary>
        public event EventHandler<bool> FilterIsActiveChanged
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(FilterIsActiveChanged));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(FilterIsActiveChanged));
        }

        /// <summary>
        /// Builds one root filter entry per container that can hold folders, keyed by the container
        /// Gid, and hangs that portfolio's folder tree under it. The Select is deferred, so entries
        /// and their Order numbers are created when the result is enumerated, not when this method
        /// returns.
        /// </summary>
        public IEnumerable<IHierarchyViewItem> GetRootFilterViewItems()
        {
            _currentOrder = 0;
            return Groups
                .SelectMany(x => x)
                .Where(x => x.Item.CanContainSubFolder())
                .Select(x =>
                {
                    IMySelectionFilterItem item = x.Item;
                    var filterEntry = CreateFilterEntry(item.Gid.ToString(), item.Name);
                    LoadFirstLevelFilterEntries(item, filterEntry);
                    return filterEntry;
                });
        }

        /// <summary>
        /// Fills a root entry with the portfolio's top-level folders, which are those whose
        /// ParentGuid is Guid.Empty. Each child is then expanded recursively from the same item
        /// list, so the service is queried once per portfolio. Nothing is attached if the portfolio
        /// cannot hold folders or the service returns null.
        /// </summary>
        private void LoadFirstLevelFilterEntries(IMySelectionFilterItem portfolio,
            HierarchyViewItem<SimpleHierarchyItem> filterEntry)
        {
            if (portfolio == null)
                return;

            if (portfolio.CanContainSubFolder())
            {
                var portfolioItems = _portfolioService.GetPortfolioItems(portfolio.Gid, portfolio.IsPredefined);
                if (portfolioItems == null)
                    return;

                var childFilterEntries = portfolioItems
                    .Where(x => x.IsFolder && x.ParentGuid == Guid.Empty)
                    .Select(x =>
                    {
                        var childFilterEntry = CreateFilterEntry(x.ContentKey, x.GetDisplayName());
                        LoadNextLevelsFilterEntries(childFilterEntry, portfolioItems);
                        return childFilterEntry;
                    });
                filterEntry.SetChildViewItems(childFilterEntries);
            }
        }

        /// <summary>
        /// Recursively attaches the folders whose ParentGuid equals this entry's id. Entry ids come
        /// from ContentKey, so an id that does not parse as a Guid ends the recursion at that
        /// entry.
        /// </summary>
        private void LoadNextLevelsFilterEntries(HierarchyViewItem<SimpleHierarchyItem> filterEntry,
            IList<PortfolioContentBO> portfolioItems)
        {
            if (filterEntry == null)
                return;
            if (!Guid.TryParse(filterEntry.Item.Id, out var folderGuid))
                return;

            var childFilterEntries = portfolioItems
                .Where(x => x.ParentGuid == folderGuid && x.IsFolder)
                .Select(x =>
                {
                    var childFilterEntry = CreateFilterEntry(x.ContentKey, x.GetDisplayName());
                    LoadNextLevelsFilterEntries(childFilterEntry, portfolioItems);
                    return childFilterEntry;
                });
            filterEntry.SetChildViewItems(childFilterEntries);
        }

        /// <summary>
        /// Keeps _filterEntries in step with the tree selection, then sets IsFilterActive to
        /// whether any entry is still selected. Senders that are not filter entries are ignored.
        /// </summary>
        private void FilterEntryOnSelectionChanged(object sender, bool isSelected)
        {
            var filterEntry = sender as HierarchyViewItem<SimpleHierarchyItem>;
            if (filterEntry == null)
                return;

            if (isSelected)
                AddToFilterEntries(filterEntry);
            else
                RemoveFromFilterEntries(filterEntry);

            IsFilterActive = _filterEntries.Any();
        }

        /// <summary>
        /// Filtering is rebuilt only when the tree reports that selection is finished, not on every
        /// single toggle.
        /// </summary>
        private void FilterEntryOnSelectionFinished(object sender, EventArgs e) => FilterFolders();

        private void AddToFilterEntries(HierarchyViewItem<SimpleHierarchyItem> filterEntry)
        {
            if (filterEntry == null)
                return;


            // Guards against adding the same entry twice if it reports selection again.
            if (!_filterEntries.Contains(filterEntry))
                _filterEntries.Add(filterEntry);
        }

        private void RemoveFromFilterEntries(HierarchyViewItem<SimpleHierarchyItem> filterEntry) =>
            _filterEntries.Remove(filterEntry);

        private void ClearFilter()
        {
            // Iterates over a copy because deselecting an entry goes through its SelectionChanged
            // handler, which can remove it from _filterEntries while the loop is still running.
            foreach (var filterEntry in _filterEntries.ToList())
                filterEntry.IsSelected = false;
        }

        /// <summary>
        /// Every entry gets the next Order number and is wired to the selection handlers, so any
        /// entry created here takes part in filtering.
        /// </summary>
        private HierarchyViewItem<SimpleHierarchyItem> CreateFilterEntry(string id, string title)
        {
            var filterViewItem = new HierarchyViewItem<SimpleHierarchyItem>(new SimpleHierarchyItem(id) { Title = title })
            {
                Order = _currentOrder++
            };

            filterViewItem.SelectionChanged += FilterEntryOnSelectionChanged;
            filterViewItem.SelectionFinished += FilterEntryOnSelectionFinished;

            return filterViewItem;
        }

        /// <summary>
        /// With a selection, each selected entry is expanded in tree order. Roots add their
        /// portfolio's top-level content and folders add their own content, while ids that are not
        /// Guids are skipped. Only non-folder items become view items, so folder and header rows in
        /// _filteredContent do not appear. With no selection, Items goes back to the full grouped
        /// list.
        /// </summary>
        public void FilterFolders()
        {
            _filteredContent = new List<PortfolioContentBO>();
            if (_filterEntries.Any())
            {
                foreach (var filterEntry in _filterEntries.OrderBy(x => x.Order))
                    if (Guid.TryParse(filterEntry.Item.Id, out var guid))
                    {
                        if (filterEntry.IsRoot)
                            AddPortfolioContent(_filteredContent, guid);
                        else
                            AddFolderContent(_filteredContent, guid);
                    }

                var viewItems = new List<ContextMenuViewItem<IMySelectionFilterItem>>();
                foreach (var item in _filteredContent)
                    if (!item.IsFolder)
                    {
                        var viewItem = CreateViewItem(item);
                        viewItems.Add(viewItem);
                    }

                Items = viewItems;
            }
            else
            {
                Items = Groups.SelectMany(viewItem => viewItem);
            }

            RaisePropertyChanged(nameof(Items));
        }

        /// <summary>
        /// Container items and content items get different single-item menus, and any other item
        /// type gets an empty menu.
        /// </summary>
        protected override IEnumerable<MenuAction> SingleItemActionSelector(IMySelectionFilterItem item)
        {
            if (item is PortfolioContentBO portfolioContentBO)
                return ActionSelector.PortfolioSingleActions(portfolioContentBO);

            if (item is PortfolioContainer portfolioContainer)
                return ActionSelector.MySelectionSingleActions(portfolioContainer);

            return new List<MenuAction>();
        }

        /// <summary>
        /// If any selected item converts to portfolio content, the content menu is used. Otherwise
        /// the menu is built from the selected containers alone.
        /// </summary>
        protected override IEnumerable<MenuAction> MultipleItemsActionSelector(IEnumerable<IMySelectionFilterItem> items)
        {
            var content = _portfolioMenuActionsHelper.ConvertMySelectionFilterToPortfolioContentBO(items).ToList();
            if (content.Any())
                return ActionSelector.PortfolioMultipleActions(content);

            var portfolioContainers=new List<PortfolioContainer>();
            
            foreach (var item in items)
            {
                if (item is PortfolioContainer portfolioContainer) 
                    portfolioContainers.Add(portfolioContainer);
            }
            return ActionSelector.MySelectionMultipleActions(portfolioContainers);

        }

        /// <summary>
        /// Favorites is replaced only when the service returns one, so a null result keeps the
        /// previous container. KeyDocuments, by contrast, becomes null. Imported, personal and
        /// stored document containers are always created and carry no Gid.
        /// </summary>
        private void FillDocuments()
        {
            var favorites = _portfolioService.GetFavorites();
            if (favorites != null)
                Favorites = new PortfolioContainer
                { Name = FavoritesTitle, Type = PortfolioContainerType.Favourite, Gid = favorites.Gid, IsPredefined = false };

            var keyDocuments = _portfolioService.GetKeyDocuments();
            KeyDocuments = keyDocuments == null
                ? null
                : new PortfolioContainer
                { Name = KeyDocumentsTitle, Type = PortfolioContainerType.KeyDocuments, Gid = keyDocuments.Gid, IsPredefined = true };

            ImportedDocuments = new PortfolioContainer
            { Name = ImportedDocumentsTitle, Type = PortfolioContainerType.ImportedDocuments, IsPredefined = false };

            PersonalDocuments = new PortfolioContainer
            { Name = PersonalDocumentsTitle, Type = PortfolioContainerType.PersonalDocuments, IsPredefined = false };

            StoredDocuments = new PortfolioContainer
            { Name = StoredDocumentsTitle, Type = PortfolioContainerType.StoredDocuments, IsPredefined = false };

            var exclusives = _portfolioService.GetExclusiveDocuments();
            if (exclusives != null)
                ExclusivesDocuments = new PortfolioContainer
                {
                    Name = FavouriteProductsAndDocumentsTitle,
                    Type = PortfolioContainerType.ExclusiveDocuments,
                    IsPredefined = true,
                    Gid = exclusives.Gid
                };
        }

        /// <summary>
        /// Groups are added in the order documents, predefined, user portfolios, and any group with
        /// no items is left out. Items is the flattened list of all groups, and it is announced so
        /// the view refreshes.
        /// </summary>
        protected void FillPortfolios()
        {
            FillPortfolioContainers();
            var groups = new List<PortfolioContainerGroup>();

            var documentGroup = CreateDocumentGroup();
            if (documentGroup.Any())
                groups.Add(documentGroup);

            var predefinedGroup = CreatePredefinedPortfolioGroup();
            if (predefinedGroup.Any())
                groups.Add(predefinedGroup);

            var userPortfolio = CreateUserPortfolioGroup();
            if (userPortfolio.Any())
                groups.Add(userPortfolio);

            Groups = groups;
            Items = groups.SelectMany(viewItem => viewItem);

            RaisePropertyChanged(nameof(Items));
        }

        /// <summary>
        /// Predefined portfolios cannot be checked for multi-select. In add mode
        /// FillPortfolioContainers has already removed them, so this group is empty and
        /// FillPortfolios drops it.
        /// </summary>
        private PortfolioContainerGroup CreatePredefinedPortfolioGroup()
        {
            var viewItems = PortfolioContainers
                .Where(p => p.IsPredefined)
                .Select(x =>
                {
                    var viewItem = CreateViewItem(x);
                    viewItem.IsCheckButtonEnabled = false;
                    return viewItem;
                });

            return CreateItemGroup("MySelection_Section_Predefined_Portfolios_Title".Localize(), PredefinedPortfolioId,
                viewItems.ToList());
        }

        /// <summary>
        /// Each special container is added only if it exists and its visibility flag allows it. The
        /// result is the fixed sequence key documents, favorites, personal, exclusives, stored,
        /// imported.
        /// </summary>
        private PortfolioContainerGroup CreateDocumentGroup()
        {
            var documentGroup = CreateItemGroup("MySelection_Section_Documents_Title".Localize(), DocumentsId);
            if (KeyDocuments != null && KeyDocumentsVisible)
                documentGroup.Add(CreateSpecialPortfolioViewItem(KeyDocuments));

            if (Favorites != null && FavoritesVisible)
                documentGroup.Add(CreateSpecialPortfolioViewItem(Favorites));

            if (PersonalDocuments != null && PersonalDocumentsVisible)
                documentGroup.Add(CreateSpecialPortfolioViewItem(PersonalDocuments));

            if (ExclusivesDocuments != null && ExclusivesVisible)
                documentGroup.Add(CreateSpecialPortfolioViewItem(ExclusivesDocuments));

            if (StoredDocuments != null && StoredDocumentsVisible)
                documentGroup.Add(CreateSpecialPortfolioViewItem(StoredDocuments));

            if (ImportedDocuments != null && ImportedDocumentsVisible)
                documentGroup.Add(CreateSpecialPortfolioViewItem(ImportedDocuments));

            return documentGroup;
        }

        /// <summary>
        /// Special containers always use the shared ShowItemCommand, so taps on them are blocked
        /// while content is being added, and they never offer a check button.
        /// </summary>
        private ContextMenuViewItem<IMySelectionFilterItem> CreateSpecialPortfolioViewItem(PortfolioContainer item) =>
            new ContextMenuViewItem<IMySelectionFilterItem>(item ??
                                                            throw new ArgumentNullException(nameof(item)))
            {
                Text = item.Name,
                Icon = _iconProvider.GetIconByPortfolioType(item.Type),
                ShowItemCommand = ShowItemCommand,
                IsCheckButtonEnabled = false
            };

        /// <summary>
        /// A null item list gives an empty group that callers fill afterwards.
        /// </summary>
        private static PortfolioContainerGroup CreateItemGroup(string name, string id,
            IList<ContextMenuViewItem<IMySelectionFilterItem>> viewItems = null)
        {
            var group = viewItems != null
                ? new PortfolioContainerGroup(viewItems, id)
                : new PortfolioContainerGroup(id);
            group.Name = name;
            return group;
        }

        /// <summary>
        /// In add mode the service is told the mode, and predefined containers are filtered out
        /// again here so only user-owned targets remain.
        /// </summary>
        private void FillPortfolioContainers()
        {
            var containers = _portfolioService.GetPortfolioContainers(AddContentMode);
            IEnumerable<PortfolioContainer> containersEnumeration;

            if (!AddContentMode)
                containersEnumeration = containers;
            else
                containersEnumeration = containers.Where(x => !x.IsPredefined);

            PortfolioContainers = new List<PortfolioContainer>(containersEnumeration);
        }

        private PortfolioContainerGroup CreateUserPortfolioGroup()
        {
            // Containers named "Downloaded" are left out of the user portfolio group.
            var viewItems = PortfolioContainers
                .Where(p => !p.IsPredefined && p.Name != "Downloaded")
                .ToList()
                .OfType<IMySelectionFilterItem>()
                .Select(CreateViewItem)
                .ToList();

            return CreateItemGroup("MySelection_Section_Portfolios_Title".Localize(), UserPortfolioId, viewItems);
        }

        /// <summary>
        /// Finds the portfolio among the displayed groups. SingleOrDefault throws if two displayed
        /// containers share the Gid. Category and format filters are applied only when an index is
        /// set. If the filters leave nothing, the portfolio is skipped entirely, but with no
        /// filters an empty portfolio still adds its header. The header is a synthetic Folder item
        /// named after the portfolio, followed by the portfolio's top-level documents only.
        /// </summary>
        private void AddPortfolioContent(List<PortfolioContentBO> filteredContent, Guid portfolioId)
        {
            var filterEntry = Groups.SelectMany(x => x).Select(x => x.Item)
                .SingleOrDefault(x => x.CanContainSubFolder() && x.Gid == portfolioId);
            if (filterEntry == null)
                return;
            var portfolioItems = _portfolioService.GetPortfolioItems(portfolioId, filterEntry.IsPredefined);
            if (portfolioItems == null)
                return;
            if (CategoryFilterSelectedIndex != -1)
                portfolioItems = portfolioItems
                    .Where(x => x.DocumentCategory == CategoryFilterSelectedCategory)
                    .ToList();
            if (FormatFilterSelectedIndex != -1)
                portfolioItems = portfolioItems
                    .Where(x => x.FileExtension == FormatFilterSelectedFormat)
                    .ToList();
            if (portfolioItems.Count == 0)
                if (FormatFilterSelectedIndex != -1 || CategoryFilterSelectedIndex != -1)
                    return;

            var portfolioGroupItem = new PortfolioContentBO
            {
                PortfolioGid = portfolioId,
                Type = LinkedItemType.Folder,
                Name = filterEntry.Name
            };
            filteredContent.Add(portfolioGroupItem);
            filteredContent.AddRange(portfolioItems.Where(x => !x.IsFolder && x.ParentGuid == Guid.Empty));
        }

        /// <summary>
        /// Without the extension filter, the folder and its direct non-folder items are added. With
        /// the filter on, matching items are preceded by the folder's ancestor chain, ordered root
        /// first: for folder C inside B inside A, the loop collects C, B, A, and Reverse gives A,
        /// B, C. If nothing matches, no path is added and only the empty remainder is appended.
        /// </summary>
        private void AddFolderContent(List<PortfolioContentBO> filteredContent, Guid folderGuid)
        {
            var folder = _portfolioService.GetFolder(folderGuid);
            if (folder == null)
                return;
            var folderContent = _portfolioService.GetFolderSubItems(folder);
            if (IsExtensionFilterActive)
            {
                if (CategoryFilterSelectedIndex != -1)
                    folderContent = folderContent
                        .Where(x => x.DocumentCategory == CategoryFilterSelectedCategory)
                        .ToList();
                if (FormatFilterSelectedIndex != -1)
                    folderContent = folderContent
                        .Where(x => x.FileExtension == FormatFilterSelectedFormat)
                        .ToList();
                var path = new List<PortfolioContentBO>();
                if (folderContent.Any())
                {
                    path.Add(folder);
                    while (folder.ParentGuid != Guid.Empty)
                    {
                        var parentFolder = _portfolioService.GetFolder(folder.ParentGuid);
                        path.Add(parentFolder);
                        folder = parentFolder;
                    }

                    path.Reverse();
                    filteredContent.AddRange(path);
                }
            }
            else
            {
                filteredContent.Add(folder);
            }

            filteredContent.AddRange(folderContent.Where(x => !x.IsFolder));
        }

        /// <summary>
        /// Fills one row. Content gets its icon, offline and update badges, and the filtered show
        /// command. The icon stays enabled for anything that is not a document, is a folder, was
        /// created by the user, or is available offline. An unavailable document keeps its name
        /// with a localized marker appended and loses its subtext. Containers get their icon and
        /// name, and check buttons are shown only outside add mode.
        /// </summary>
        protected override void PopulateViewItem(ContextMenuViewItem<IMySelectionFilterItem> viewItem,
            IMySelectionFilterItem item)
        {
            // PortfolioContentBO => Document or group
            if (item is PortfolioContentBO portfolioContentBO)
            {
                viewItem.Icon = _iconProvider.GetIcon(portfolioContentBO);
                var iconAdditionalElementModel = _iconProvider.GetAdditionalElementsIcon(portfolioContentBO);
                viewItem.IsAvailableOffline = iconAdditionalElementModel.IsAvailableOffline;
                viewItem.IsIconEnabled = !portfolioContentBO.IsDocument || portfolioContentBO.IsFolder ||
                                         portfolioContentBO.IsUserCreated ||
                                         iconAdditionalElementModel.IsAvailableOffline;
                viewItem.IsUpdated = iconAdditionalElementModel.IsUpdated;
                viewItem.IsInternal = portfolioContentBO.IsInternal;

                if (portfolioContentBO.IsUnavailable)
                {
                    viewItem.Text = $"{portfolioContentBO.GetDisplayName()} ({"DocumentUnavailable".Localize()})";
                }
                else
                {
                    viewItem.Text = portfolioContentBO.GetDisplayName();
                    viewItem.SubText = portfolioContentBO.Subtext;
                }

                viewItem.ShowItemCommand = ShowFilteredItemCommand;
                viewItem.AddToSelectedCommand = AddToSelectedCommand;
                viewItem.RemoveFromSelectedCommand = RemoveFromSelectedCommand;
            }

            // PortfolioContainer => Portfolio
            if (item is PortfolioContainer portfolioContainer)
            {
                viewItem.Icon = _iconProvider.GetIcon(portfolioContainer);
                viewItem.Text = portfolioContainer.Name;
                viewItem.IsCheckButtonEnabled = ContextMenusVisible;
            }
        }

        /// <summary>
        /// Run when the sort order changes: clears the selection, then rebuilds Items through
        /// FilterFolders.
        /// </summary>
        private void ReorderItems()
        {
            UnselectAllItems();
            FilterFolders();
        }

        /// <summary>
        /// Three cases. After content was added to a new portfolio, both filter flags are cleared
        /// and the page is left. With an active filter, the filtered list is rebuilt and listeners
        /// are told a filter is on. Otherwise the lists are reset by NavigateBackAction.
        /// </summary>
        public virtual async Task OnBackAsync()
        {
            if (AddedPortfolioContentToNewPortfolio)
            {
                IsFilterActive = false;
                IsExtensionFilterActive = false;
                await NavigateBackAction();
            }
            else if (IsFilterActive || IsExtensionFilterActive)
            {
                FilterFolders();
                WeakEventManager.InvokeHandlers(nameof(FilterIsActiveChanged), this, true);
            }
            else
            {
                await NavigateBackAction();
            }
        }

        /// <summary>
        /// Only the post-add case actually navigates back. The other path restores the add-new
        /// button, reloads containers and portfolios, and asks for a scroll-position update on
        /// every platform except iOS.
        /// </summary>
        private async Task NavigateBackAction()
        {
            if (AddedPortfolioContentToNewPortfolio)
            {
                AddedPortfolioContentToNewPortfolio = false;
                await _navigator.NavigateBack();
            }
            else
            {
                AddNewVisible = true;
                FillDocuments();
                FillPortfolios();
                if (Device.RuntimePlatform != Device.iOS)
                    RaiseUpdateScrollPosition();
            }
        }

        public override void OnViewAppearing() {
            base.OnViewAppearing();
            _trackingService.TrackEvent(VelbeVik.Services.Tracking.EventsToTrack.AllFavoritesScreen.GetDescription() );
        }

        /// <summary>
        /// Receiving content to add turns this page into a target picker. If none of the pending
        /// items is a document, favorites is shown only when it exists. Then add mode is entered
        /// and the groups are rebuilt with the new visibility.
        /// </summary>
        public Task OnNavigatedTo(object parameter)
        {
            if (parameter is MySelectionViewParameter mySelectionViewParameter)
            {
                _portfolioItemToAdd = mySelectionViewParameter.Content.ToList();

                if (_portfolioItemToAdd.All(item => !item.IsDocument))
                    FavoritesVisible = Favorites != null;

                AddContentMode = true;
                FillPortfolios();
            }

            return Task.FromResult(true);
        }

        #region Sorting

        /// <summary>
        /// Negative indexes are ignored. Any other index maps to a sort order, with Natural as the
        /// fallback, and items are reordered only if the order really changed.
        /// </summary>
        public int CurrentSortIndex
        {
            get => _sortOrder.GetIndex<PortfolioSortOrders>();
            set
            {
                if (value < 0)
                    return;

                var oldSortOrder = _sortOrder;
                _sortOrder = value.GetEnum(PortfolioSortOrders.Natural);
                if (oldSortOrder != _sortOrder)
                    ReorderItems();
            }
        }

        /// <summary>
        /// Labels are built once and cached, ordered by their key so their position matches the
        /// index used by CurrentSortIndex.
        /// </summary>
        public IEnumerable<string> AvailableSortOrders => _sortOrderLabels ?? (_sortOrderLabels =
            PortfolioSortOrderHelper.GetTranslations()
                .OrderBy(x => x.Key)
                .Select(x => x.Value)
                .ToList());

        /// <summary>
        /// Sorting is offered only outside add mode.
        /// </summary>
        public bool CanSort => !AddContentMode;

        #endregion Sorting

        #region Groups and FilterFolder

        /// <summary>
        /// Content rows are routed by kind. Folder rows, including the synthetic portfolio headers
        /// from AddPortfolioContent, open their portfolio. Documents open in the viewer and local
        /// files open by Guid. Product versions, sub-products, links and navigation elements each
        /// open their own view. Container rows add the pending content in add mode and open the
        /// container otherwise.
        /// </summary>
        protected override async Task ShowItemAction(ContextMenuViewItem<IMySelectionFilterItem> viewItem)
        {
            if (viewItem == null)
                return;

            var item = viewItem.Item;
            if (item is PortfolioContentBO portfolioContent)
            {
                if (portfolioContent.IsFolder)
                {
                    await ShowPortfolioAsync(portfolioContent.PortfolioGid);
                    return;
                }

                UnselectAllItems();

                if (portfolioContent.IsDocument)
                {
                    if (portfolioContent.Type == LinkedItemType.Document)
                    {
                        // After the viewer returns, the offline flag is read again and the row
                        // repopulated, so an offline badge gained while viewing shows up at once.
                        var doc = _documentService.GetContentItemCorrespondingDocument(portfolioContent.ContentKey,
                            portfolioContent.DravevioDocumentPartId);
                        if (doc.IsUnavailable) //document is unavailable so do nothing
                            return;
                        await _navigator.ShowDocument(doc);
                        portfolioContent.IsOfflineAvailable =
                            _localDocumentService.IsOfflineAvailable(doc.DravevioDocumentId, doc.DravevioDocumentPartId);
                        PopulateViewItem(viewItem, portfolioContent);
                    }
                    else if (portfolioContent.Type == LinkedItemType.LocalFile)
                    {
                        // Local files and product versions store a Guid in ContentKey, and
                        // Guid.Parse throws if it does not parse.
                        await _navigator.ShowLocalFile(Guid.Parse(portfolioContent.ContentKey));
                    }
                }
                else if (portfolioContent.ContentType == ContentType.PisProductVersion)
                {
                    await _navigator.ShowView(NavigationTypeKey.ProductAndDetailMaster, Guid.Parse(portfolioContent.ContentKey));
                }
                else if (portfolioContent.Type == LinkedItemType.SubProduct)
                {
                    var helper = new OpenProductHelper(_navigator, PopupManager, _subProductService,
                        _navigationElementService);
                    await helper.OpenSubProduct(portfolioContent.ContentKey);
                }
                else if (portfolioContent.Type == LinkedItemType.Url)
                {
                    await _navigator.ShowBrowser(portfolioContent.Url);
                }
                else
                {
                    var navigationElement = _navigationElementService.GetForContentKey(portfolioContent.ContentKey, false, false);
                    // Navigation nodes open a fixed root view chosen by their key. Any other
                    // element opens as itself.
                    if (navigationElement.ContentItem.Type == DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.NavigationNode)
                    {
                        await _navigator.ShowView(RootElementNames.ToNavigationTypeKey(navigationElement.ContentItem.Key));
                    }
                    else
                    {
                        await _navigator.ShowView(navigationElement);
                    }
                }
            }

            if (viewItem.Item is PortfolioContainer item2)
            {
                UnselectAllItems();

                if (AddContentMode)
                    await AddContentAsync(item2);
                else
                    await ShowAsync(item2);
            }
        }

        /// <summary>
        /// Favorites opens the portfolio view with the favorites flag set. Key documents opens
        /// using the stored KeyDocuments Gid and logs a tracking event. Personal, stored and
        /// imported documents open their own views. Any other listed type opens by the container's
        /// own Gid. Unlisted types do nothing.
        /// </summary>
        private async Task ShowAsync(PortfolioContainer item)
        {
            switch (item.Type)
            {
                case PortfolioContainerType.PersonalDocuments:
                    await ShowLocalPdfAsync();
                    break;
                case PortfolioContainerType.KeyDocuments:
                    _trackingService.TrackEvent(VelbeVik.Services.Tracking.EventsToTrack.KeyDocumentsScreen.GetDescription() );
                    await ShowPortfolioAsync(KeyDocuments.Gid);
                    break;
                case PortfolioContainerType.Favourite:
                    await ShowPortfolioAsync(Favorites.Gid, true);
                    break;
                case PortfolioContainerType.ImportedDocuments:
                    await ShowImportedDocumentsAsync();
                    break;
                case PortfolioContainerType.Portfolio:
                case PortfolioContainerType.User:
                case PortfolioContainerType.UserFavourite:
                    await ShowPortfolioAsync(item.Gid);
                    break;
                case PortfolioContainerType.ExclusiveDocuments:
                    await ShowPortfolioAsync(item.Gid);
                    break;
                case PortfolioContainerType.StoredDocuments:
                    await ShowStoredPdfAsync();
                    break;
            }
        }

        private async Task ShowLocalPdfAsync() => await _navigator.ShowView(NavigationTypeKey.LocalPdfDetail);

        private async Task ShowStoredPdfAsync() => await _navigator.ShowView(NavigationTypeKey.StoredPdfDetail);

        private async Task ShowImportedDocumentsAsync()
        {
            // Imported documents open only when that section is visible, which is never the case
            // in add mode.
            if (ImportedDocumentsVisible)
                await _navigator.ShowView(NavigationTypeKey.ImportedDocumentDetail);
        }

        /// <summary>
        /// The portfolio view receives a pair of the portfolio Gid and whether it is the favorites
        /// portfolio.
        /// </summary>
        protected async Task ShowPortfolioAsync(Guid parameter, bool isFavorites = false) =>
            await _navigator.ShowView(NavigationTypeKey.PortfolioContent,
                new Tuple<Guid, bool>(parameter, isFavorites));

        #endregion Groups and FilterFolder

        #region +ContentCommand

        /// <summary>
        /// Folder targets go through the folder path. Every other container type is treated as a
        /// whole portfolio.
        /// </summary>
        private async Task AddContentAsync(PortfolioContainer item)
        {
            if (item.Type == PortfolioContainerType.Folder)
                await AddContentToFolderAsync(item);
            else
                await AddContentToPortfolioAsync(item);
        }

        /// <summary>
        /// The duplicate check may remove items. If nothing remains, the page just goes back.
        /// Folders are copied with their whole content, and other items are added one by one.
        /// Analytics gets the content keys joined with underscores, for example keys a and b become
        /// "a_b", and favorites are tracked a second time. The page then goes back, notifications
        /// are marked dirty, and the adding flag is cleared.
        /// </summary>
        private async Task AddContentToPortfolioAsync(PortfolioContainer item)
        {
            await CheckIfDuplicatesNotFoundOrAllowToDuplicate(item);
            if (_portfolioItemToAdd == null || _portfolioItemToAdd.Count == 0)
            {
                await _navigator.NavigateBack();
                return;
            }

            _addingContent = true;
            foreach (var portfolioContentBO in _portfolioItemToAdd)
            {
                if (portfolioContentBO.IsFolder)
                    await CopyFolderWithContent(portfolioContentBO, item.Gid);
                else
                    await _portfolioService.AddContentToPortfolioAsync(portfolioContentBO, item.Gid);
            }

            GoogleAnalyticsGateway.TrackAction(Actions.MySelection,
                string.Join("_", _portfolioItemToAdd.Select(p => p.ContentKey)));

            if (item.Type == PortfolioContainerType.Favourite)
            {
                GoogleAnalyticsGateway.TrackAction(Actions.Favorites,
                    string.Join("_", _portfolioItemToAdd.Select(p => p.ContentKey)));
            }

            await _navigator.NavigateBack();
            _notificationsService.MarkAsDirty();
            _addingContent = false;
        }

        /// <summary>
        /// Same flow as adding to a portfolio, but items land in the folder. The folder's Gid is
        /// passed in the "N" format, 32 hex digits without hyphens, and its PortfolioGid identifies
        /// the portfolio. Copied folders are nested under the target folder.
        /// </summary>
        private async Task AddContentToFolderAsync(PortfolioContainer folder)
        {
            await CheckIfDuplicatesNotFoundOrAllowToDuplicate(folder, true);
            if (_portfolioItemToAdd == null || _portfolioItemToAdd.Count == 0)
            {
                await _navigator.NavigateBack();
                return;
            }

            _addingContent = true;
            foreach (var portfolioContentBO in _portfolioItemToAdd)
            {
                if (portfolioContentBO.IsFolder)
                    await CopyFolderWithContent(portfolioContentBO, folder.PortfolioGid, folder.Gid);
                else
                    await _portfolioService.AddContentToPortfolioFolderAsync(folder.Gid.ToString("N"),
                        portfolioContentBO, folder.PortfolioGid);
            }

            await _navigator.NavigateBack();
            _notificationsService.MarkAsDirty();
            _addingContent = false;
        }

        /// <summary>
        /// The source folder's items are read before the new folder is created, so a folder copied
        /// into itself does not pick up its own copy. The default parent Guid.Empty places the new
        /// folder at the portfolio's top level.
        /// </summary>
        private async Task CopyFolderWithContent(PortfolioContentBO sourceFolder, Guid portfolioGuid, Guid parentFolderGuid =new Guid())
        {
            var subItems = _mySelectionDocumentsHelper.GetFolderContent(sourceFolder);
            var folderGuid = await _portfolioService.CreateFolderAsync(sourceFolder.Name, parentFolderGuid, portfolioGuid);
            await _mySelectionDocumentsHelper.FillFolderContent(subItems, sourceFolder.ContentKey, folderGuid, portfolioGuid);
        }

        /// <summary>
        /// Compares the pending items with the target's existing items by Name, Url and ContentKey
        /// together, since anonymous types compare by value. In a folder, only its direct children
        /// count. In a portfolio, only top-level items count. If any pending item already exists,
        /// the user is asked with a pluralized count. Declining keeps only the new items, and
        /// accepting keeps them all.
        /// </summary>
        private async Task CheckIfDuplicatesNotFoundOrAllowToDuplicate(IMySelectionFilterItem portfolio,
            bool isFolder = false)
        {
            if (_portfolioItemToAdd != null)
            {
                var existingItemList = new List<PortfolioContentBO>();
                if (isFolder)
                {
                    var folder = _portfolioService.GetFolder(portfolio.Gid);
                    if (folder != null)
                        existingItemList.AddRange(_portfolioService.GetFolderSubItems(folder)
                            .Where(p => p.ParentGuid == portfolio.Gid));
                }
                else
                {
                    existingItemList.AddRange(_portfolioService.GetPortfolioItems(new PortfolioMeta
                    {
                        Gid = portfolio.Gid,
                        IsPredefined = portfolio.IsPredefined
                    }).Where(p => p.ParentGuid == Guid.Empty));
                }

                var newPortfolioItems = _portfolioItemToAdd.Select(x => new { x.Name, x.Url, x.ContentKey }).ToList();
                // Except also returns distinct values, so two identical pending items count as one
                // new item, and the difference then counts as a duplicate.
                if (existingItemList.Any())
                    newPortfolioItems = newPortfolioItems
                        .Except(existingItemList.Select(x => new { x.Name, x.Url, x.ContentKey }).ToList()).ToList();
                {
                    var count = _portfolioItemToAdd.Count - newPortfolioItems.Count;
                    if (count == 0)
                        return;

                    if (!await PopupManager.DisplayAlert("Settings_About_Text_ColoredAppName".Localize(),
                        "MySelection_ConfirmDuplicatedContent_Message".LocalizePlural(count),
                        "MySelection_ConfirmDuplicatedContent_Yes".Localize(),
                        "MySelection_ConfirmDuplicatedContent_No".Localize()))
                    {
                        _portfolioItemToAdd = _portfolioItemToAdd.Where(item => newPortfolioItems.Any(portfolioItem =>
                            item.ContentKey == portfolioItem.ContentKey && item.Name == portfolioItem.Name &&
                            item.Url == portfolioItem.Url)).ToList();
                    }
                }
            }
        }

        #endregion +ContentCommand

        #region MenuActions

        /// <summary>
        /// Adding opens the add page with the selection converted to portfolio content, and that
        /// page comes back to this view model through OnNavigatedTo.
        /// </summary>
        protected override bool AddCanExecute() => true;

        protected override async Task AddToPortfolio(IEnumerable<IMySelectionFilterItem> items)
        {
            await _navigator.ShowView(NavigationTypeKey.MySelectionAdd,
                new MySelectionViewParameter(_portfolioMenuActionsHelper.ConvertMySelectionFilterToPortfolioContentBO(items)));
        }

        protected override bool RemoveCanExecute() => true;

        /// <summary>
        /// After removal, both the grouped lists and the current filter result are rebuilt so
        /// deleted items disappear from whichever one is shown.
        /// </summary>
        protected override async Task Remove(IEnumerable<IMySelectionFilterItem> items)
        {
            await _portfolioMenuActionsHelper.Remove(items);
            FillPortfolios();
            FilterFolders();
        }

        protected override bool EditCanExecute() => true;

        protected override async Task Edit(IMySelectionFilterItem item)
        {
            if (item is PortfolioContentBO portfolioContentBO)
                await _portfolioMenuActionsHelper.Edit(portfolioContentBO);
        }

        protected override bool SendEmailCanExecute() => true;

        protected override async Task SendEmail(IEnumerable<IMySelectionFilterItem> items) =>
            await _portfolioMenuActionsHelper.SendEmail(_portfolioMenuActionsHelper.ConvertMySelectionFilterToPortfolioContentBO(items));

        protected override bool OpenInExternalCanExecute() => true;

        protected override async Task OpenInExternal(IMySelectionFilterItem item)
        {
            if (item is PortfolioContentBO portfolioContentBO)
                await _portfolioMenuActionsHelper.OpenInExternal(portfolioContentBO);
        }

        protected override bool ShareCanExecute() => true;

        protected override async Task Share(IMySelectionFilterItem item)
        {
            if (item is PortfolioContentBO portfolioContentBO)
                await _portfolioMenuActionsHelper.Share(portfolioContentBO);
        }

        protected override bool DownloadCanExecute() => true;

        /// <summary>
        /// Opens the documents manager with a parameter built from the selection converted to
        /// portfolio content.
        /// </summary>
        protected override async Task Download(IEnumerable<IMySelectionFilterItem> items) =>
            await _navigator.ShowView(NavigationTypeKey.DocumentsManager,
                CreateDocumentsManagerParameter(_portfolioMenuActionsHelper.ConvertMySelectionFilterToPortfolioContentBO(items)),
                true, true, true);

        protected override bool CopyCanExecute() => true;

        /// <summary>
        /// Only portfolio content goes to the clipboard, and selected containers are ignored. The
        /// work is synchronous, so an already completed task is returned.
        /// </summary>
        protected override Task Copy(IEnumerable<IMySelectionFilterItem> items)
        {
            var contents = new List<PortfolioContentBO>();
            foreach (var item in items)
            {
                if (item is PortfolioContentBO content)
                    contents.Add(content);
            }

            _clipboardService.SetClipboardContent(contents);
            return Task.FromResult(0);
        }
        #endregion MenuActions

        #region RenameOrEditPortfolio

        protected override bool RenameCanExecute() => true;

        /// <summary>
        /// Only containers can be renamed. Other items just lose their selection.
        /// </summary>
        protected override async Task Rename(IMySelectionFilterItem items)
        {
            UnselectAllItems();
            if (items is PortfolioContainer item)
                await _navigator.ShowView(NavigationTypeKey.PortfolioRenameOrEdit, item);
        }

        /// <summary>
        /// The pending items, or null when not in add mode, are passed on so a newly created
        /// portfolio can receive them.
        /// </summary>
        private async Task AddPortfolioAsync()
        {
            _trackingService.TrackEvent(VelbeVik.Services.Tracking.EventsToTrack.AllFavoritesNew.GetDescription() );
            UnselectAllItems();
            await _navigator.ShowView(NavigationTypeKey.PortfolioRenameOrEdit, _portfolioItemToAdd);
        }

        #endregion RenameOrEditPortfolio
    }
}
