/*
 * Shows the documents of one product, or a loose list of documents, as a filterable list with
 * context menu actions. OnNavigatedTo takes one of two paths. For a product item it fetches the
 * documents if the item has none yet and builds the unfiltered groups in _sourceGroups. It then
 * runs SelectLanguageAction, which filters those groups into Items. For a plain document list it
 * sorts the documents into Items straight away. A ReloadDocuments message, Remove and navigating
 * back re-run the same filter with the stored SelectedLanguage. Cleanup must be called to drop the
 * message subscription made on each navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Utilities.Icons;
using VelbeVik.SubViews.DocumentsManager;
using VelbeVik.SubViews.Portfolios;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Gateways;

namespace VelbeVik.SubViews.Documents
{
    public class DocumentsDetailsViewModel : MenuActionViewModel<DocumentItem>, INavigable, ICleanable
    {
        /// <summary>
        /// Raised by RaiseDocumentsLoaded after every filter pass and after the plain-list load, so
        /// it can fire many times per instance.
        /// </summary>
        public event EventHandler OnDocumentsLoaded;
        public DelegateCommand SelectLanguageCommand { get; }
        public DelegateCommand<ContextMenuViewItem<DocumentItem>> ShowGroupedDocumentsCommand { get; }
        public IProductDocumentsItem DocumentInformationItem { get; set; }

        /// <summary>
        /// Set to true on the first load and never reset here; SelectLanguageCommand cannot execute
        /// before it is true.
        /// </summary>
        public bool DocumentsLoaded { get; private set; }
        public bool HideFilterOptions { get; set; }
        public string ProductTitle { get; set; }
        public string ProductCid { get; set; }
        public string DocumentKind { get; set; }
        /// <summary>
        /// Computed once in the constructor; true when the user's country is NU or CA.
        /// </summary>
        public bool EnglishDocuments { get; }

        protected override bool ShowSelectionMode => true;
        public DocumentLanguage SelectedLanguage { get; set; }
        /// <summary>
        /// Builds a new array on each read. The user's language is matched against it with default
        /// string equality, so "en" matches but "EN" does not.
        /// </summary>
        private static IEnumerable<string> NoFilterLanguages => new[] { nameof(Languages.en), Languages.KO.ToString(), Languages.KR.ToString(), Languages.CN.ToString() };

        private readonly IDocumentService _documentService;
        private readonly IIconProvider _iconProvider;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IMailComposer _mailComposer;
        private readonly IMessenger _messenger;
        private readonly INavigator _navigator;
        /// <summary>
        /// True when the country is CN; both sorts then order titles by TitlePinyin instead of
        /// Title.
        /// </summary>
        private readonly bool _pinyinLanguage;
        private readonly IShareService _shareService;
        private readonly IStickyHeaderNavigator _stickyHeaderNavigator;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IUserCurrentSettings _userCurrentSettings;

        /// <summary>
        /// Unfiltered groups, replaced whole by the Initialize methods and only read by the filter
        /// pass. Starts empty, so a filter pass before any load yields no rows.
        /// </summary>
        private List<DocumentGroup> _sourceGroups = new List<DocumentGroup>();

        public DocumentsDetailsViewModel(INavigator navigator, IDocumentService documentService, ILocalDocumentService localDocumentService, IMailComposer mailComposer, IStickyHeaderNavigator stickyHeaderNavigator, IUrlGenerator urlGenerator, IUserCurrentSettings userCurrentSettings, IIconProvider iconProvider, IMessenger messenger, IShareService shareService)
        {
            _navigator = navigator;
            _documentService = documentService;
            _localDocumentService = localDocumentService;
            _mailComposer = mailComposer;
            _stickyHeaderNavigator = stickyHeaderNavigator;
            _urlGenerator = urlGenerator;
            _userCurrentSettings = userCurrentSettings;
            _iconProvider = iconProvider;
            _messenger = messenger;
            _shareService = shareService;

            // Read once here, so a later change of country does not switch the sort key.
            _pinyinLanguage = LocalizationUtil.CompareToString(Countries.CN, userCurrentSettings.Country);

            ShowGroupedDocumentsCommand = new DelegateCommand<ContextMenuViewItem<DocumentItem>>(GoToGroupedDocumentsView);

            // Can execute only after the first load, so the filter cannot run before _sourceGroups
            // is built.
            SelectLanguageCommand = new DelegateCommand<DocumentLanguage>(SelectLanguageAction, e => DocumentsLoaded);

            EnglishDocuments = LocalizationUtil.CompareToString(Countries.NU, _userCurrentSettings.Country) || LocalizationUtil.CompareToString(Countries.CA, _userCurrentSettings.Country);
        }

        #region Navigation

        /// <summary>
        /// The parent of the shown product item; set only on the product path.
        /// </summary>
        public IProductDocumentsItem PreviousViewParameter { get; private set; }

        public async Task OnNavigatedTo(object parameter)
        {
            // Subscribes on every navigation; a ReloadDocuments message re-applies the current
            // language filter through OnNavigationBack.
            _messenger.Subscribe(this, MessageKeys.ReloadDocuments, OnNavigationBack);

            if (parameter is IProductDocumentsItem item)
            {
                // Only a LocalizedProductDocumentItem carries a language, as built by
                // GoToGroupedDocumentsView. Any other item leaves SelectedLanguage at the value it
                // already had.
                if (item is LocalizedProductDocumentItem localizedItem)
                {
                    SetLanguage(localizedItem);
                }

                DocumentInformationItem = item;
                PreviousViewParameter = DocumentInformationItem.Parent;

                ProductTitle = DocumentInformationItem.ProductName;
                ProductCid = DocumentInformationItem.ContentKey;
                DocumentKind = DocumentInformationItem.Subtitle;
                HideFilterOptions = NoFilterLanguages.Contains(_userCurrentSettings.Language);

                // Documents are fetched once on a worker thread and stored on the item itself, so
                // navigating to the same item again reuses them.
                if (DocumentInformationItem.Documents == null)
                {
                    DocumentInformationItem.Documents = await Task.Run(() => _documentService.GetAllRecursive(DocumentInformationItem.ContentKey, false).ToList());
                }

                // The source groups must exist before the filter pass below reads them.
                FillDocumentContentItems();

                SelectLanguageAction(SelectedLanguage);
            }
            else if (parameter is IEnumerable<DocumentItem> documents)
            {
                // Materialized once because the documents are enumerated twice: once for the
                // source group and once for the view rows.
                var documentItems = documents.ToList();

                ProductTitle = "AdHoc_DocumentsSectionTitleLabel".Localize();
                DocumentKind = string.Empty;
                HideFilterOptions = true;

                // This path applies no language filter. DocumentInformationItem stays as it was,
                // so later filter passes leave Items untouched when it is null.
                InitializeSingleDocumentsCollection(documentItems);
                Items = ToViewItems(documentItems).ToList();

                RaiseDocumentsLoaded();
            }
        }

        private void SetLanguage(LocalizedProductDocumentItem localizedItem)
        {
            // A null item falls back to DocumentLanguage.All.
            SelectedLanguage = localizedItem?.SelectedLanguage ?? DocumentLanguage.All;
        }

        private void RaiseDocumentsLoaded()
        {
            DocumentsLoaded = true;
            OnDocumentsLoaded?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Cleanup

        public void Cleanup()
        {
            _messenger.Unsubscribe(this, MessageKeys.ReloadDocuments);
        }

        private void OnNavigationBack(IMessenger messenger)
        {
            SelectLanguageAction(SelectedLanguage);
        }

        #endregion

        #region Initialize Collections

        /// <summary>
        /// HasSubFolders decides between one row per category and one flat, sorted list of
        /// documents.
        /// </summary>
        private void FillDocumentContentItems()
        {
            if (DocumentInformationItem.HasSubFolders)
            {
                InitializeGroupedDocumentsCollection();
            }
            else
            {
                InitializeSingleDocumentsCollection();
            }
        }

        private void InitializeGroupedDocumentsCollection()
        {
            // One group per Category, sorted by LocalizedName, which comes from each group's first
            // document. Groups whose first documents localize to "Manuals" and "Brochures" are
            // listed Brochures first.
            var groupedDocumentsByKind = DocumentInformationItem.Documents
                .GroupBy(m => m.Category, (key, g) => new DocumentGroup
                {
                    Category = key,
                    Documents = g.ToList()
                })
                .OrderBy(e => e.LocalizedName)
                .ToList();

            _sourceGroups = new List<DocumentGroup>(groupedDocumentsByKind);
        }

        private void InitializeSingleDocumentsCollection(IEnumerable<DocumentItem> documents = null)
        {
            // An explicit list wins; otherwise the product item's documents are used.
            var documentItems = documents ?? DocumentInformationItem.Documents;

            // Documents in the user's language come first, because true sorts before false when
            // descending. The rest follow alphabetically. Document B (user language, "Zeta")
            // therefore precedes document A (other language, "Alpha").
            var orderedDocuments = documentItems
                .OrderByDescending(x => x.IsUserLanguage)
                .ThenBy(e => _pinyinLanguage ? e.TitlePinyin : e.Title);

            // A single group with no Category set; it exists only so the filter pass can treat
            // both layouts alike.
            _sourceGroups = new List<DocumentGroup>
            {
                new DocumentGroup
                {
                    Documents = orderedDocuments.ToList()
                }
            };
        }

        /// <summary>
        /// Builds one row per category group. Its Text shows the count after filtering, such as
        /// "Manuals (3)", because the groups passed in are already filtered.
        /// </summary>
        private IEnumerable<ContextMenuViewItem<DocumentItem>> ToViewItems(IEnumerable<DocumentGroup> groups)
        {
            return groups.Select(x =>
            {
                // A group row wraps a placeholder DocumentItem that carries only the kind.
                // GoToGroupedDocumentsView uses that kind's category to find the real group again.
                var viewItem = new ContextMenuViewItem<DocumentItem>(new DocumentItem { DocumentKind = x.DocumentKind })
                {
                    // Tapping a group row opens the sub-list through GoToGroupedDocumentsView
                    // instead of opening a document.
                    ShowItemCommand = ShowGroupedDocumentsCommand,
                    Icon = _iconProvider.GetIconByDocumentCategory(x.Category),
                    Text = $"{x.LocalizedName} ({x.DocumentsCount})",
                    IsIconEnabled = true,
                };
                viewItem.DisableButtons();
                return viewItem;
            });
        }

        /// <summary>
        /// Sorts again because the flat list comes from flattening filtered groups, which loses the
        /// earlier order; ToList materializes the rows.
        /// </summary>
        private IEnumerable<ContextMenuViewItem<DocumentItem>> ToViewItems(IEnumerable<DocumentItem> items)
        {
            return items.OrderByDescending(x=>x.IsUserLanguage)
                        .ThenBy(e => _pinyinLanguage? e.TitlePinyin : e.Title)
                        .Select(CreateViewItem).ToList();            
        }

        /// <summary>
        /// SubText joins the localized size label, a space, the converted size, a "  |  " separator
        /// and the localized category name.
        /// </summary>
        protected override void PopulateViewItem(ContextMenuViewItem<DocumentItem> viewItem, DocumentItem item)
        {
            viewItem.Text = item.Title;
            viewItem.SubText = string.Concat("Content_UpdateSize".Localize(), " ", SizeUtils.ConvertSize(item.Size), "  |  ", DocumentCategoryNameFixer.FixCategoryName(item.DocumentKind).Localize());
            viewItem.Icon = _iconProvider.GetIcon(item);
            var additionalIconElements = _iconProvider.GetAdditionalElementsIcon(item);
            // The offline flag drives both IsAvailableOffline and IsIconEnabled, so the icon is
            // enabled only for documents stored locally.
            viewItem.IsAvailableOffline = viewItem.IsIconEnabled = additionalIconElements.IsAvailableOffline;
            viewItem.IsUpdated = additionalIconElements.IsUpdated;
        }

        /// <summary>
        /// Rebuilds Items from _sourceGroups. PreferredOnly outside country NO skips filtering and
        /// shows everything. Otherwise All keeps user-language documents and any other value keeps
        /// English ones. The overrides below run in order, and the last match wins.
        /// </summary>
        private void SelectLanguageAction(DocumentLanguage selectedLanguage)
        {
            IEnumerable<DocumentGroup> matchingGroups;

            if (selectedLanguage != DocumentLanguage.PreferredOnly || LocalizationUtil.CompareToString(Countries.NO, _userCurrentSettings.Country))
            {
                // Captured by the lazy query below, so the final assignment is the one applied.
                Func<DocumentItem, bool> filterExpression = selectedLanguage == DocumentLanguage.All ? x => x.IsUserLanguage : x => LocalizationUtil.CompareToString(Languages.EN, x.Language);

                // Country CH with language BY under All shows Russian documents.
                if (selectedLanguage == DocumentLanguage.All && LocalizationUtil.CompareToString(Countries.CH, _userCurrentSettings.Country) && LocalizationUtil.CompareToString(Languages.BY, _userCurrentSettings.Language))
                {
                    filterExpression = x => LocalizationUtil.CompareToString(Languages.RU, x.Language);
                }

                // Country KZ with language KZ under All shows KK documents.
                if (selectedLanguage == DocumentLanguage.All && LocalizationUtil.CompareToString(Countries.KZ, _userCurrentSettings.Country) && LocalizationUtil.CompareToString(Languages.KZ, _userCurrentSettings.Language))
                {
                    filterExpression = x => LocalizationUtil.CompareToString(Languages.KK, x.Language);
                }

                // In NO, All uses exact, case-sensitive equality with the user's language. For a
                // user language "nb", only documents whose Language is exactly "nb" remain.
                if (LocalizationUtil.CompareToString(Countries.NO, _userCurrentSettings.Country) && selectedLanguage == DocumentLanguage.All)
                {
                    filterExpression = x => x.Language == _userCurrentSettings.Language;
                }

                // In NO, PreferredOnly keeps the NN, NB, NO and EN documents.
                if (LocalizationUtil.CompareToString(Countries.NO, _userCurrentSettings.Country) && selectedLanguage == DocumentLanguage.PreferredOnly)
                {
                    filterExpression = x => LocalizationUtil.CompareToString(Languages.NN, x.Language) || LocalizationUtil.CompareToString(Languages.NB, x.Language) || LocalizationUtil.CompareToString(Languages.NO, x.Language) || LocalizationUtil.CompareToString(Languages.EN, x.Language);
                }

                // This check runs last and ignores the selection, so users with language KR or CN
                // always see only English documents.
                if (LocalizationUtil.CompareToString(Languages.KR, _userCurrentSettings.Language) || LocalizationUtil.CompareToString(Languages.CN, _userCurrentSettings.Language))
                {
                    filterExpression = x => LocalizationUtil.CompareToString(Languages.EN, x.Language);
                }
                // Drops groups with no match and copies the rest with only matching documents,
                // leaving _sourceGroups unchanged. The query is lazy and runs when Items is built.
                matchingGroups = _sourceGroups
                    .Where(x => x.Documents.Any(filterExpression))
                    .Select(x => new DocumentGroup { Category = x.Category, Documents = x.Documents.Where(filterExpression).ToList() });
            }
            else
            {
                matchingGroups = _sourceGroups;
            }

            // Clears the selection first, because the rows it refers to are about to be replaced.
            UnselectAllItems();

            if (DocumentInformationItem != null)
            {
                Items = DocumentInformationItem.HasSubFolders ? ToViewItems(matchingGroups).ToList() : ToViewItems(matchingGroups.SelectMany(x => x.Documents)).ToList();
            }

            // Stored after the pass so that reloads, Remove and sub-lists re-apply the same
            // filter.
            SelectedLanguage = selectedLanguage;
            RaiseDocumentsLoaded();
        }

        #endregion

        protected override IEnumerable<MenuAction> SingleItemActionSelector(DocumentItem item)
        {
            return ActionSelector.DocumentDetailSingleActions(item);
        }

        protected override IEnumerable<MenuAction> MultipleItemsActionSelector(IEnumerable<DocumentItem> items)
        {
            // Materialized because the list is both passed to the selector and looped over.
            var localDocuments = items.ToList();
            var menuActions = ActionSelector.DocumentDetailMultipleActions(localDocuments).ToList();

            var isAnyLocalDocumentAvailable = false;
            foreach (var localDocument in localDocuments)
            {
                // A null result means the document has no local copy.
                var localDocumentBo = _localDocumentService.GetDocument(localDocument.DravevioDocumentId, localDocument.DravevioDocumentPartId);
                if (localDocumentBo != null)
                {
                    isAnyLocalDocumentAvailable = true;
                }
            }

            // Remove is offered if at least one selected document is stored locally.
            if (isAnyLocalDocumentAvailable)
            {
                menuActions.Add(MenuAction.Remove);
            }

            // Download is always offered, but added only when the selector left it out, so it
            // never appears twice.
            if (!menuActions.Contains(MenuAction.Download))
            {
                menuActions.Add(MenuAction.Download);
            }

            return menuActions;
        }

        /// <summary>
        /// Deletes local copies one at a time and skips documents that have none. It then re-runs
        /// the filter so the offline icons are refreshed.
        /// </summary>
        protected override async Task Remove(IEnumerable<DocumentItem> items)
        {
            foreach (var documentItem in items)
            {
                var localDocumentBo = _localDocumentService.GetDocument(documentItem.DravevioDocumentId, documentItem.DravevioDocumentPartId);
                if (localDocumentBo != null)
                {
                    await _localDocumentService.DeleteDocument(localDocumentBo);
                }
            }

            SelectLanguageAction(SelectedLanguage);
        }

        protected override async Task ShowItemAction(ContextMenuViewItem<DocumentItem> viewItem)
        {
            if (viewItem == null)
            {
                return;
            }

            var documentItem = viewItem.Item;

            // Clears the selection before tracking the open and navigating to the document.
            UnselectAllItems();

            GoogleAnalyticsGateway.TrackAction(Actions.OpenDocument, documentItem.DravevioDocumentId);
            await _navigator.ShowDocument(documentItem);
        }

        private async void GoToGroupedDocumentsView(ContextMenuViewItem<DocumentItem> selectedItem)
        {
            if (selectedItem == null)
            {
                return;
            }

            var groupKind = selectedItem.Item.DocumentKind;
            // The sub-list title is the localized category name of the row.
            var title = DocumentCategoryNameFixer.FixCategoryName(groupKind).Localize();

            // The row's kind is that of the first document left after the language filter; the
            // category it gives names the source group whatever the filter took away.
            var filteredDocumentItems = _sourceGroups.Single(group => group.Category == selectedItem.Item.Category).Documents;

            // The next view's OnNavigatedTo reads SelectedLanguage back through SetLanguage and
            // applies the same filter. Because Documents is set, it does not fetch again. The
            // current item is passed as the parent.
            var productDocumentsItem = new LocalizedProductDocumentItem(
                new ProductDocumentsItem(
                    DocumentInformationItem.ContentKey,
                    DocumentInformationItem.ProductName,
                    title,
                    false,
                    filteredDocumentItems),
                SelectedLanguage,
                DocumentInformationItem);

            // Inside a sticky header the sub-list opens as a modal there; otherwise it opens as a
            // regular view.
            if (_navigator.InStickyHeader)
            {
                await _stickyHeaderNavigator.ShowModalInStickyHeader(NavigationTypeKey.SingleProductDocuments, productDocumentsItem);
            }
            else
            {
                await _navigator.ShowView(NavigationTypeKey.SingleProductDocuments, productDocumentsItem);
            }
        }

        protected override bool AddCanExecute()
        {
            return true;
        }

        protected override async Task AddToPortfolio(IEnumerable<DocumentItem> items)
        {
            // Null or empty input yields no portfolio items, and no navigation happens.
            var contentItems = items?.Select(DocumentsHelpers.CreatePortfolioItem).ToList();

            if (contentItems is { } && contentItems.Any())
            {
                await _navigator.ShowView(NavigationTypeKey.MySelection, new MySelectionViewParameter(contentItems, false));
            }
        }

        protected override bool EditCanExecute()
        {
            return true;
        }

        protected override bool RemoveCanExecute()
        {
            return true;
        }

        protected override bool SendEmailCanExecute()
        {
            return true;
        }

        protected override async Task Edit(DocumentItem item)
        {
            // Editing needs a local copy; documents without one are ignored, and the edit view
            // gets the local Gid.
            var localItem = _localDocumentService.GetDocument(item.DravevioDocumentId, item.DravevioDocumentPartId);
            if (localItem == null)
            {
                return;
            }

            await _navigator.ShowView(NavigationTypeKey.EditDocumentEmail, localItem.Gid);
        }

        protected override async Task SendEmail(IEnumerable<DocumentItem> items)
        {
            // Null entries are skipped. The adapters are built lazily when Compose enumerates
            // them.
            var mailAdapters = items.Where(documentItem => documentItem is { }).Select(documentItem => new DocumentMailAdapter(documentItem, _urlGenerator));
            
            await _mailComposer.Compose(mailAdapters);
        }

        protected override bool ShareCanExecute()
        {
            return true;
        }

        protected override async Task Share(DocumentItem item)
        {
            await _shareService.ShareDocument(item);
        }

        protected override bool DownloadCanExecute()
        {
            return true;
        }

        protected override async Task Download(IEnumerable<DocumentItem> items)
        {
            // Pairs each numeric DocumentId with its DravevioDocumentId: the strings go to
            // analytics and the numbers to the documents manager.
            var doctIdEntryIdMappings = items.Select(x => new Tuple<int, string>(x.DocumentId, x.DravevioDocumentId)).ToList();

            var downloadMessage = new StringBuilder();
            // For ids "d1" and "d2" and ProductCid "p", the message reads "Doc ids:d1,d2Product
            // Cid: p".
            downloadMessage.Append("Doc ids:");
            downloadMessage.Append(string.Join(",", doctIdEntryIdMappings.Select(d => d.Item2)));
            downloadMessage.Append("Product Cid: " + ProductCid);

            GoogleAnalyticsGateway.TrackAction(Actions.DownloadDocument, downloadMessage.ToString());

            // PreselectedDocumentIds is a lazy projection over the materialized list of pairs.
            await _navigator.ShowView(NavigationTypeKey.DocumentsManager, new DocumentsManagerParameter
            {
                PreselectedDocumentIds = doctIdEntryIdMappings.Select(x => x.Item1),
            }, true, true, true);
        }

        /// <summary>
        /// A category together with the documents shown under it. Its name and kind come from the
        /// first document.
        /// </summary>
        private class DocumentGroup
        {
            public DocumentCategory Category { get; set; }

            public List<DocumentItem> Documents { get; set; }

            /// <summary>
            /// A null document list counts as zero.
            /// </summary>
            public int DocumentsCount => Documents?.Count ?? 0;

            /// <summary>
            /// Empty when the group has no documents.
            /// </summary>
            public string DocumentKind => (Documents?.Any() ?? false) ? Documents.First().DocumentKind : string.Empty;

            /// <summary>
            /// Stays empty instead of being localized when the kind is empty; it is used both for
            /// sorting and for the row text.
            /// </summary>
            public string LocalizedName => DocumentKind != string.Empty ? DocumentCategoryNameFixer.FixCategoryName(DocumentKind).Localize() : DocumentKind;
        }
    }
}
