/*
 * Drives a documents browser screen. LoadItems builds a category tree whose shape depends on the
 * business stream, and loads the kind and format filter lists. Search then collects the selected
 * categories from that tree into ContentKeys and fetches documents either by those keys or by the
 * kind, format, availability, favorite, flagged and downloaded filters. It then removes
 * duplicates, narrows, sorts and converts the result into view items for Items. Search relies on
 * LoadItems having filled DocumentationTreeItems, CategoryFilterList and ExtensionFilterList,
 * because it walks the tree and indexes into the lists with the stored picker indexes. Between
 * runs it keeps the previous content keys, availability type and fetched list so an unchanged
 * category query can reuse its result.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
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
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.SubViews.DocumentsBrowser.FiltersPopOuts;
using Xamarin.Forms;
using DRAVEVIO.DRASALIN.Common.Enums;
using System.Linq;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.PopOutMenu.InflationStrategies;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System.Text;
using System.Threading;
using DRAVEVIO.DRASALIN.CommunicationModel;
using Xamarin.Forms.Internals;

namespace VelbeVik.SubViews.DocumentsBrowser
{
    /// <summary>
    /// Adds filter pop-ups, toggles and a two-branch search (Industry Automation versus the rest)
    /// on top of the shared documentation section behaviour.
    /// </summary>
    public class DocumentsBrowserViewModel : BaseDocumentationSectionViewModel
    {
        /// <summary>
        /// Rebuilt at the start of every Search; gathers a readable summary of the active filters
        /// that is passed to analytics as the action parameter.
        /// </summary>
        private StringBuilder _analyticsParam;
        /// <summary>
        /// Content keys of synthetic root categories; GetDocumentsByContentKey matches them by
        /// value to query whole portfolios instead of a content-key lookup, so they must equal the
        /// keys given to the tree roots.
        /// </summary>
        private const string KeyDocumentsContentKey = "keyDocuments";
        private const string PredefinedDocumentsContentKey = "predefinedDocuments";
        private const string ExclusiveDocumentsContentKey = "exslusiveDocuments";
        /// <summary>
        /// Copy of ContentKeys taken before the tree walk refills it; GetDocumentsByContentKey
        /// compares it with the new keys to decide whether the cached list can be reused.
        /// </summary>
        private List<CategoryListContentKey> _lastSearchContentKeys;
        /// <summary>
        /// Recomputed at the start of each Search, either from the availability picker or from the
        /// login state.
        /// </summary>
        private DocumentAvailabilityType _documentAvailabilityType;
        /// <summary>
        /// Working list for one search; replaced repeatedly by each narrowing, sorting and
        /// de-duplication step.
        /// </summary>
        private List<DocumentItem> _documentsList;
        /// <summary>
        /// Created inside each search's unit-of-work block; GetDocumentsByContentKey uses it and is
        /// only called from within that block.
        /// </summary>
        private IDocumentItemRepository _documentRepository;

        public DelegateCommand<SearchFilterType> OpenFiltersCommand;
        public DelegateCommand ClearAllFiltersCommand;
        public DelegateCommand SortByNameCommand;
        /// <summary>
        /// Can run only when Items is non-null and has at least one entry.
        /// </summary>
        public DelegateCommand SelectUnSelectAllCommand;

        /// <summary>
        /// Keeps the base class's select-all button hidden; selecting everything goes through
        /// SelectUnSelectAllCommand here.
        /// </summary>
        public override bool ShowSelectAllItemsButton() => false;

        /// <summary>
        /// Hands every dependency to the base class and wires the four public commands to their
        /// private handlers.
        /// </summary>
        public DocumentsBrowserViewModel(INavigator navigator,
            IMessenger messenger,
            IPortfolioService portfolioService,
            IShareService shareService,
            IUrlGenerator urlGenerator,
            IUserCurrentSettings userCurrentSettings,
            IMailComposer mailComposer,
            ILocalDocumentService localDocumentService, 
            IDocumentationListItemFactory documentationListItemFactory, 
            IDocumentService documentService,
            IAuthenticationManager authenticationManager,
            ITrackingService trackingService) :
            base(navigator, messenger, portfolioService, shareService, urlGenerator, userCurrentSettings, mailComposer, localDocumentService, documentationListItemFactory, documentService, authenticationManager,trackingService)
        {
            OpenFiltersCommand = new DelegateCommand<SearchFilterType>(OpenFilter);
            ClearAllFiltersCommand = new DelegateCommand(ClearAllFiltersAction);
            SortByNameCommand = new DelegateCommand(SelectNameAction);
            SelectUnSelectAllCommand = new DelegateCommand(SelectUnSelectAllAction, () => Items != null && Items.Any());
        }

        /// <summary>
        /// Toggles selection: when not everything is selected it selects all items and then opens
        /// the action menu; otherwise it clears the selection of all context-menu items.
        /// </summary>
        private void SelectUnSelectAllAction()
        {
            if (SelectedAllItems == false) {
                SelectAllItemsCommand?.Execute(null);
                GetActionsAndShowMenuCommand?.Execute(null);
            }
            else {
                UnselectAllContextMenuItemsCommand?.Execute(false);
            }
        }

        /// <summary>
        /// The parameter's text must parse as a boolean ("True"/"false", any casing); other text
        /// makes bool.Parse throw and a null parameter fails on ToString. The search reruns with
        /// the new order.
        /// </summary>
        private void SelectNameAction(object sortByName)
        {
            SortByName = bool.Parse(sortByName.ToString());
            ExecuteSearch?.Execute(null);
        }

        protected override bool ShowSelectionMode => true;

        /// <summary>
        /// Restores every filter to its default before one new search. Language goes back to the
        /// default index rather than -1, because Search treats only a different index as an active
        /// language filter.
        /// </summary>
        private void ClearAllFiltersAction(object obj)
        {
            RemoveSelectionAction();
            CategoryFilterSelectedIndex = -1;
            ExtensionFilterSelectedIndex = -1;
            LanguageFilterSelectedIndex = GetDefaultLanguageIndex();
            InternalFilterSelectedIndex = -1;
            ShowFlaggedDocuments = false;
            ShowFavorites = false;
            ShowDownloadedDocuments = false;
            SortByName = false;
            ExecuteSearch?.Execute(null);
        }

        /// <summary>
        /// Opens the pop-out for the chosen filter. Each picker receives its option list, the
        /// current index, ExecuteSearch to apply the choice and a command that closes the pop-out.
        /// The download-status case has no pop-out; it flips the flag and searches at once.
        /// </summary>
        private async void OpenFilter(SearchFilterType type)
        {
            switch (type)
            {
                case SearchFilterType.Category:
                    // The category pop-out works on the tree itself, so checking nodes there is
                    // what GetSelectedRecursive later turns into ContentKeys.
                    await PopupManager.DisplayPopOut<CategoryFilterContext, FullscreenInflationStrategy>(new CategoryFilterContext(DocumentationTreeItems, ExecuteSearch, new DelegateCommand(DismissPopup), ResetSelectedCategories));
                    break;
                case SearchFilterType.Kind:
                    // Only the display text (Item1) of each kind tuple is shown; Search maps the
                    // chosen index back to the category value (Item2) of the same tuple.
                    await PopupManager.DisplayPopOut<PickerFilterContext, FullscreenInflationStrategy>(new PickerFilterContext("DocumentationSection_Document_Kind"
                        , "DocumentationSection_Select_Document_Kind"
                        , "Picker_Select_Document_Kind"
                        , type
                        , CategoryFilterList.Select(element => element.Item1).ToList()
                        , CategoryFilterSelectedIndex
                        , ExecuteSearch
                        , new DelegateCommand(DismissPopup)));
                    break;
                case SearchFilterType.Format:
                    await PopupManager.DisplayPopOut<PickerFilterContext, FullscreenInflationStrategy>(new PickerFilterContext("DocumentationSection_Document_Format"
                        , "DocumentationSection_Select_Format"
                        , "Picker_Select_Format"
                        , type
                        , ExtensionFilterList.ToList()
                        , ExtensionFilterSelectedIndex
                        , ExecuteSearch
                        , new DelegateCommand(DismissPopup)));
                    break;
                case SearchFilterType.Language:
                    await PopupManager.DisplayPopOut<PickerFilterContext, FullscreenInflationStrategy>(new PickerFilterContext("FullTextSearch_Language",
                        "FullTextSearch_Select_Language",
                        "Picker_Select_Language",
                        type,
                        AvailableFilterLanguages.ToList(),
                        LanguageFilterSelectedIndex,
                        ExecuteSearch,
                        new DelegateCommand(DismissPopup)));
                    break;
                case SearchFilterType.DocumentAvailability:
                    // Search casts the chosen index straight to DocumentAvailabilityType, so the
                    // entry order here must follow the enum's numeric order: index 0 becomes value
                    // 0 and index 1 becomes value 1.
                    await PopupManager.DisplayPopOut<PickerFilterContext, FullscreenInflationStrategy>(new PickerFilterContext("DocumentationSection_Select_Internal"
                        , "DocumentationSection_Select_Internal"
                        , "Picker_Select_Internal"
                        , type
                        , new List<string>() { "Document_Internal".Localize(), "Document_External".Localize() }
                        , InternalFilterSelectedIndex
                        , ExecuteSearch
                        , new DelegateCommand(DismissPopup)));
                    break;
                case SearchFilterType.DownloadStatus:
                    ShowDownloadedDocuments = !ShowDownloadedDocuments;
                    ExecuteSearch?.Execute(null);
                    break;
            }
        }

        /// <summary>
        /// Close command handed to every picker pop-out.
        /// </summary>
        private void DismissPopup()
        {
            PopupManager.CloseNotification();
        }

        /// <summary>
        /// Raised once per search, after the tree walk has refilled ContentKeys, so listeners see
        /// the current selection.
        /// </summary>
        public event EventHandler ReloadFilters;

        /// <summary>
        /// This flag and the three below are set by Search from the picker indexes on every run.
        /// </summary>
        public bool IsAnyKindSelected { get; private set; }

        public bool IsAnyFormatSelected { get; private set; }

        public bool IsAnyLanguageSelected { get; private set; }

        public bool IsDocumentAvailabilitySelected { get; private set; }

        /// <summary>
        /// Reflects ContentKeys, which Search clears and then refills from the tree; mid-search it
        /// can briefly read false.
        /// </summary>
        public bool IsAnyCategorySelected => ContentKeys.Any();
        
        /// <summary>
        /// Flipped by the DownloadStatus filter and reset by ClearAllFiltersAction; Search then
        /// keeps only items available offline.
        /// </summary>
        public bool ShowDownloadedDocuments { get; private set; }


        /// <summary>
        /// Main search. It snapshots the old keys, derives the filter flags, then hands off to
        /// SearchIndustryAutomation for that stream. Otherwise it collects selected categories,
        /// fetches candidates from the repository, re-applies favorite, flagged, kind and format
        /// filters, removes duplicates, filters by language and offline state, and publishes sorted
        /// view items. Each cancellation check returns early and leaves Items as it was.
        /// </summary>
        protected override void Search(CancellationToken ctx)
        {
            _analyticsParam = new StringBuilder();
            // The old keys must be copied before ContentKeys is cleared, or the cache comparison
            // in GetDocumentsByContentKey would always see an empty previous selection.
            _lastSearchContentKeys = new List<CategoryListContentKey>();
            _lastSearchContentKeys.AddRange(ContentKeys);
            ContentKeys.Clear();
            _documentsList = new List<DocumentItem>();
            // The indexes are read once and reused for all later lookups in this run, including in
            // SearchIndustryAutomation.
            var categoryIndex = CategoryFilterSelectedIndex;
            IsAnyKindSelected = categoryIndex != -1;
            var extensionIndex = ExtensionFilterSelectedIndex;
            IsAnyFormatSelected = extensionIndex != -1;
            var selectedLanguage = SelectedDocumentsLanguage;
            // Only a language other than the default counts as selected; that language is not part
            // of EmptySearch.
            IsAnyLanguageSelected = LanguageFilterSelectedIndex != GetDefaultLanguageIndex();
            IsDocumentAvailabilitySelected = InternalFilterSelectedIndex != -1;
            // An explicit picker choice wins. Without one, an internal user who is logged in gets
            // Both and everyone else gets External.
            _documentAvailabilityType = IsDocumentAvailabilitySelected
                ? (DocumentAvailabilityType)(InternalFilterSelectedIndex)
                : (AuthenticationManager.IsInternalUserLoggedIn ? DocumentAvailabilityType.Both : DocumentAvailabilityType.External);


            // The Industry Automation stream uses its own fetch logic but shares the flags, the
            // analytics builder and the working list prepared above.
            if (UserCurrentSettings.BusinessStream == BusinessStream.IndustryAutomation)
            {
                SearchIndustryAutomation(ctx, categoryIndex, extensionIndex, selectedLanguage);
                return;
            }

            // The repository and every query below share this unit of work, so all fetching
            // happens before it is disposed.
            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                _documentRepository = new DocumentItemRepository(unitOfWork);
                foreach (var item in DocumentationTreeItems)
                {
                    if (ctx.IsCancellationRequested)
                        return;

                    // For the service offerings root only its children are walked; the root node
                    // itself is never passed to GetSelectedRecursive.
                    if (item.ContentKey.ContentKey == "serviceOfferings")
                    {
                        foreach (var element in item.Elements)
                        {
                            GetSelectedRecursive(element);
                        }
                        continue;
                    }
                    GetSelectedRecursive(item);
                }

                ReloadFilters?.Invoke(this, null);

                // True when no filter of any kind is active; such a search shows the most recent
                // documents instead of a filtered result.
                EmptySearch = !IsDocumentAvailabilitySelected &&
                              !IsAnyKindSelected &&
                              !IsAnyFormatSelected &&
                              !ContentKeys.Any() &&
                              !ShowFavorites &&
                              !ShowFlaggedDocuments &&
                              !ShowDownloadedDocuments;

                // Selected categories take precedence over the repository-wide filters: with any
                // key present the documents come only from those categories. Kind and format are
                // still applied to that list further down.
                if (ContentKeys.Any())
                {
                    GetDocumentsByContentKey(ctx);
                }
                else
                {
                    if (ctx.IsCancellationRequested)
                        return;

                    // Unset filters are passed as an empty extension and the default category
                    // value; the repository receives all three arguments either way.
                    if (IsAnyKindSelected || IsAnyFormatSelected || IsDocumentAvailabilitySelected)
                    {
                        var documentCategory = IsAnyKindSelected ? CategoryFilterList.ElementAt(categoryIndex).Item2 : default(DocumentCategory);
                        var fileExtension = IsAnyFormatSelected ? ExtensionFilterList.ElementAt(extensionIndex) : string.Empty;

                        _documentsList.AddRange(_documentRepository.GetAllByFormatAndCategory(
                            _documentAvailabilityType, fileExtension, documentCategory));
                    }
                    else
                    {
                        // Favorites and flagged lists are both appended when both toggles are on;
                        // the overlap is removed by the DocumentId grouping below.
                        if (ShowFavorites)
                            _documentsList.AddRange(_documentRepository.GetAllFavoriteDocuments(_documentAvailabilityType));

                        if (ShowFlaggedDocuments)
                            _documentsList.AddRange(_documentRepository.GetAllFlaggedDocuments(_documentAvailabilityType));
                    }

                    // The recent-documents list is built here but only shown at the end, where it
                    // replaces Items. It is ordered by plain title, not by pinyin, when sorting by
                    // name.
                    if (EmptySearch)
                    {
                        var recentDocuments =
                            _documentRepository.GetMostRecentDocuments(_documentAvailabilityType, SelectedDocumentsLanguage, UserCurrentSettings.Country);

                        if (SortByName)
                        {
                            recentDocuments = recentDocuments.OrderBy(d => d.Title).ToList();
                        }
                        EmptySearchDocumentsList = ToViewItems(recentDocuments);
                    }
                    else if (!_documentsList.Any() && ShowDownloadedDocuments)
                    {
                        _documentsList = _documentRepository.GetAll(_documentAvailabilityType).ToList();
                    }
                }
            }
            // Re-applying favorite and flagged here also narrows results that came from selected
            // categories, so those toggles act as an intersection with the category selection.
            if (ShowFavorites)
                _documentsList = _documentsList.Where(doc => doc.Favorite).ToList();

            if (ShowFlaggedDocuments)
                _documentsList = _documentsList.Where(doc => doc.IsFlagged).ToList();

            // Documents whose language matches Chinese sort by their pinyin title, all others by
            // title; without name sorting they are ordered oldest change first.
            if (SortByName)
                _documentsList = _documentsList.OrderBy(d => 
                    LocalizationUtil.CompareToString(Languages.Cn, d.Language) ? d.TitlePinyin : d.Title).ToList();
            else
                _documentsList = _documentsList.OrderBy(d => d.ChangedDate).ToList();

            // Keeps the first document for each DocumentId in the current order, so the sort just
            // above decides which copy survives. Example: two copies of one id changed on
            // different days, without name sorting, keep the earlier-changed one.
            _documentsList = _documentsList.GroupBy(x => x.DocumentId).Select(g => g.First()).ToList();

            if (IsAnyKindSelected)
            {
                if (ctx.IsCancellationRequested)
                    return;

                // Item1 is the label written to analytics and Item2 the category compared against
                // each document.
                var documentCategory = CategoryFilterList.ElementAt(categoryIndex);
                _analyticsParam.Append($"Category filter: {documentCategory.Item1} ");

                _documentsList = _documentsList.Where(document => document.Category == documentCategory.Item2).ToList();
            }

            if (IsAnyFormatSelected)
            {
                if (ctx.IsCancellationRequested)
                    return;

                var fileExtension = ExtensionFilterList.ElementAt(extensionIndex);
                _analyticsParam.Append($"Extension filter: {fileExtension} ");

                _documentsList = _documentsList.Where(document => document.FileExtension == fileExtension).ToList();
            }

            if (IsDocumentAvailabilitySelected)
            {
                _analyticsParam.Append($"Internal filter is internal: {_documentAvailabilityType} ");
            }
            // Recorded after the fetch, so the next GetDocumentsByContentKey compares its new
            // availability type against this search's value.
            LastDocumentAvailabilityTypeSelected = _documentAvailabilityType;

            if (ShowFlaggedDocuments)
            {
                _analyticsParam.Append("Flagged documents filter is enabled. ");
            }
            if (ShowFavorites)
            {
                _analyticsParam.Append("Favorites documents filter is enabled. ");
            }

            if (ctx.IsCancellationRequested)
                return;
            GoogleAnalyticsGateway.TrackAction(Actions.FiltersOnDocumentAndProductSection, _analyticsParam.ToString());
            // The language filter runs on documents before conversion, so each view item wraps a
            // document already in the selected language.
            var allItems = ToViewItems(
                _documentsList.Where(doc => IsDocumentInProperLanguage(doc, selectedLanguage))
            ).ToList();

            if (ShowDownloadedDocuments)
            {
                if (ctx.IsCancellationRequested)
                    return;
                allItems = allItems.Where(context => context.Item.IsAvailableOffline).ToList();
                _analyticsParam.Append("Show only downloaded documents filter is enabled. ");
            }

            // With the flagged filter on, every shown item starts out checked. Selection is
            // cleared first, then each unchecked item's check command is queued to the main thread
            // because it drives UI state.
            if (ShowFlaggedDocuments)
            {
                SelectedViewItems.Clear();
                foreach (var contextMenuViewItem in allItems)
                {
                    if (!contextMenuViewItem.IsChecked)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            contextMenuViewItem.CheckCommand?.Execute(null);
                        });
                    }
                }

                // With nothing left to show, the open action menu is hidden, also on the main
                // thread.
                if (!allItems.Any())
                {
                    // si no hay documentos a mostrar, cerrar el menú
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        HideMenuCommand?.Execute(null);
                    });
                }
            }

            Items = allItems;
            
            // An empty search ignores the filtered list and shows the recent documents prepared
            // inside the repository block.
            if (EmptySearch)
            {
                Items = EmptySearchDocumentsList;
            }

            // This ordering decides what is displayed: pinyin or title for name sorting, otherwise
            // newest first. The earlier ascending sort only chose which duplicate was kept.
            if (SortByName)
                Items = Items.OrderBy(d => 
                    LocalizationUtil.CompareToString(Languages.Cn, d.Item.DocumentItem.Language) ? d.Item.DocumentItem.TitlePinyin : d.Item.DocumentItem.Title).ToList();
            else
                Items = Items.OrderByDescending(d => d.Item.DocumentItem.ChangedDate).ToList();

            // IsSourceChanged is written under SyncObject so other code that reads it under the
            // same lock sees the new source flag.
            lock (SyncObject)
            {
                IsSourceChanged = true;
            }
        }

        /// <summary>
        /// Industry Automation variant of Search. The tree walk and EmptySearch rule are the same,
        /// but with no category selected the documents come from the contents of predefined
        /// portfolios. Favorites, flagged, empty-search and downloaded-only results are drawn from
        /// that set instead of repository-wide queries. Names sort by plain title, and without name
        /// sorting no date ordering is applied before de-duplication.
        /// </summary>
        private void SearchIndustryAutomation(CancellationToken ctx, int categoryIndex, int extensionIndex, DocumentLanguage selectedLanguage)
        {
            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                _documentRepository = new DocumentItemRepository(unitOfWork);
                foreach (var item in DocumentationTreeItems)
                {
                    if (ctx.IsCancellationRequested)
                        return;

                    if (item.ContentKey.ContentKey == "serviceOfferings")
                    {
                        foreach (var element in item.Elements)
                        {
                            GetSelectedRecursive(element);
                        }
                        continue;
                    }
                    GetSelectedRecursive(item);
                }

                ReloadFilters?.Invoke(this, null);

                EmptySearch = !IsDocumentAvailabilitySelected &&
                              !IsAnyKindSelected &&
                              !IsAnyFormatSelected &&
                              !ContentKeys.Any() &&
                              !ShowFavorites &&
                              !ShowFlaggedDocuments &&
                              !ShowDownloadedDocuments;

                // Both portfolio repositories use the same unit of work as the document
                // repository, so their reads happen inside this block.
                PortfolioIsolatedRepository portfolioRepository = new PortfolioIsolatedRepository(unitOfWork);
                PortfolioContentIsolatedRepository portfolioContentRepository =
                    new PortfolioContentIsolatedRepository(unitOfWork);

                if (ContentKeys.Any())
                {
                    GetDocumentsByContentKey(ctx);
                }
                else
                {
                    // Collects every document referenced by any predefined portfolio: for each
                    // portfolio, each content entry is looked up with empty search text by its
                    // content key and document part id.
                    var predefinedPortfolios =
                        portfolioRepository.GetPortfolios().Where(portfolio => portfolio.IsPredefined).ToList();
                    var allDocuments = new List<DocumentItem>();
                    foreach (var predefinedPortfolio in predefinedPortfolios)
                    {
                        var portfolioContents =
                            portfolioContentRepository.GetPortfolioContentsByPortfolioGid(predefinedPortfolio.Gid);
                        foreach (var portfolioContent in portfolioContents)
                        {
                            allDocuments.AddRange(
                                _documentRepository.FindDocumentsFullTextForDravevioDocumentId(string.Empty,
                                    portfolioContent.ContentKey, portfolioContent.DravevioDocumentPartId,
                                    _documentAvailabilityType));
                        }
                    }

                    if (IsAnyKindSelected || IsAnyFormatSelected || IsDocumentAvailabilitySelected)
                    {
                        // Here `default` yields the default DocumentCategory value, matching the
                        // argument used in Search when no kind is chosen.
                        var documentCategory = IsAnyKindSelected
                            ? CategoryFilterList.ElementAt(categoryIndex).Item2
                            : default;
                        var fileExtension = IsAnyFormatSelected ? ExtensionFilterList.ElementAt(extensionIndex) : string.Empty;

                        _documentsList.AddRange(_documentRepository.GetAllByFormatAndCategory(
                            _documentAvailabilityType, fileExtension, documentCategory));
                    }
                    else
                    {

                        // Favorites and flagged are picked from the portfolio documents only, not
                        // from the whole repository.
                        if (ShowFavorites)
                            _documentsList.AddRange(allDocuments.Where(doc => doc.Favorite));

                        if (ShowFlaggedDocuments)
                            _documentsList.AddRange(allDocuments.Where(doc => doc.IsFlagged));
                    }

                    // The empty-search list is ordered here by pinyin title for Chinese documents
                    // or plain title, or otherwise newest first.
                    if (EmptySearch)
                    {
                        EmptySearchDocumentsList = ToViewItems(
                            SortByName ? allDocuments.OrderBy(d => 
                                    LocalizationUtil.CompareToString(Languages.Cn, d.Language) ? d.TitlePinyin : d.Title) :
                            allDocuments.OrderByDescending(element => element.ChangedDate));
                    }
                    else if (!_documentsList.Any() && ShowDownloadedDocuments)
                    {
                        // The downloaded-only fallback starts from all portfolio documents; the
                        // offline filter below narrows them.
                        _documentsList = allDocuments;
                    }
                }
            }

            if(ShowFavorites)
                _documentsList = _documentsList.Where(doc => doc.Favorite).ToList();

            if(ShowFlaggedDocuments)
                _documentsList = _documentsList.Where(doc => doc.IsFlagged).ToList();

            // Name sorting uses the plain title here; without it the fetch order is kept and
            // decides which duplicate the grouping keeps.
            if (SortByName)
                _documentsList = _documentsList.OrderBy(d => d.Title).ToList();

            // Keeps the first entry per DocumentId in the current order.
            _documentsList = _documentsList.GroupBy(x => x.DocumentId).Select(g => g.First()).ToList();

            if (IsAnyKindSelected)
            {
                if (ctx.IsCancellationRequested)
                    return;

                var documentCategory = CategoryFilterList.ElementAt(categoryIndex);
                _analyticsParam.Append("Category filter: " + documentCategory.Item1 + " ");

                _documentsList = _documentsList.Where(document => document.Category == documentCategory.Item2).ToList();
            }

            if (IsAnyFormatSelected)
            {
                if (ctx.IsCancellationRequested)
                    return;

                var fileExtension = ExtensionFilterList.ElementAt(extensionIndex);
                _analyticsParam.Append("Extension filter: " + fileExtension + " ");

                _documentsList = _documentsList.Where(document => document.FileExtension == fileExtension).ToList();
            }

            if (IsDocumentAvailabilitySelected)
            {
                _analyticsParam.Append($"Internal filter is internal: {_documentAvailabilityType} ");
            }
            LastDocumentAvailabilityTypeSelected = _documentAvailabilityType;

            if (ShowFlaggedDocuments)
            {
                _analyticsParam.Append("Flagged documents filter is enabled. ");
            }
            if (ShowFavorites)
            {
                _analyticsParam.Append("Favorites documents filter is enabled. ");
            }

            if (ctx.IsCancellationRequested)
                return;
            GoogleAnalyticsGateway.TrackAction(Actions.FiltersOnDocumentAndProductSection, _analyticsParam.ToString());
            // The filtered results are always shown ordered by title, whatever SortByName says;
            // only the empty-search list reacts to it below.
            var allItems = ToViewItems(_documentsList.OrderBy(document => document.Title).Where(doc => IsDocumentInProperLanguage(doc, selectedLanguage))).ToList();

            if (ShowDownloadedDocuments)
            {
                if (ctx.IsCancellationRequested)
                    return;
                allItems = allItems.Where(context => context.Item.IsAvailableOffline).ToList();
            }

            // Same rule as in Search: flagged results are checked one by one on the main thread,
            // and the menu is hidden when none remain.
            if (ShowFlaggedDocuments)
            {
                SelectedViewItems.Clear();
                // marcar ficheros seleccionados por defecto
                foreach (var contextMenuViewItem in allItems)
                {
                    if (!contextMenuViewItem.IsChecked)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            contextMenuViewItem.CheckCommand?.Execute(null);
                        });
                    }
                }

                if (!allItems.Any())
                {
                    // si no hay documentos a mostrar, cerrar el menú
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        HideMenuCommand?.Execute(null);
                    });
                }
            }

            Items = allItems;
            
            // For an empty search the prepared list replaces the results and, with name sorting,
            // is reordered by pinyin title for every document.
            if (EmptySearch)
            {
                Items = EmptySearchDocumentsList;

                if (SortByName)
                    Items = Items.OrderBy(d => d.Item.DocumentItem.TitlePinyin).ToList();
            }

            // Signals a new item source under the same lock that Search uses.
            lock (SyncObject)
            {
                IsSourceChanged = true;
            }
        }

        /// <summary>
        /// Rebuilds the category tree from scratch. The Utilities stream uses the China or
        /// non-China layout and every other stream uses the portfolio layout. The filter lists are
        /// loaded last. Items starts from any earlier empty-search list or an empty list, so the
        /// view never gets null.
        /// </summary>
        public override void LoadItems()
        {

            DocumentationTreeItems = new List<CategoryListItemContext>();



            if (UserCurrentSettings.BusinessStream == BusinessStream.Utilities)
            {
                if (AppConstants.IsChinaDashboard)
                {
                    LoadItemsForChinaDashboard();
                }
                else
                {
                    LoadItemsForNonChinaDashboard();
                }
            }
            else
            {
                LoadItemsForIndustryAutomationStream();
            }

            // Search indexes into these lists with the stored picker indexes, so they must be
            // loaded before the first search.
            CategoryFilterList = DocumentService.GetCategoryFilterList();
            ExtensionFilterList = DocumentService.GetFormatFilterList();

            Items = EmptySearchDocumentsList ?? new List<ContextMenuViewItem<DocumentationListItem>>();


        }

        /// <summary>
        /// Builds one root per predefined portfolio. The root's key is the portfolio Gid in "N"
        /// format (32 hex digits, no hyphens), and its children are that portfolio's top-level
        /// folders, nested further by CreateSubfolders.
        /// </summary>
        private void LoadItemsForIndustryAutomationStream()
        {
            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                var portfolioRepository = new PortfolioIsolatedRepository(unitOfWork);
                // Stored on the base properties even though this layout does not add key or
                // exclusive roots.
                KeyDocumentsPortfolio = portfolioRepository.GetKeyDocuments();
                ExclusiveDocumentsPortfolio = portfolioRepository.GetExclusiveDocuments();
                var predefinedPortfolios =
                    portfolioRepository.GetPortfolios().Where(portfolio => portfolio.IsPredefined).ToList();
                // Folder contents of every predefined portfolio are read once and then split per
                // portfolio by PortfolioGid.
                var portfolioContent = PortfolioService.GetAllPredefinedContents(true)
                    .Where(portfolio => portfolio.IsFolder).ToList();
                foreach (var predefinedPortfolio in predefinedPortfolios)
                {
                    var rootElement = new CategoryListItemContext
                    {
                        Title = predefinedPortfolio.Name,
                        ContentKey = new CategoryListContentKey(predefinedPortfolio.Gid.ToString("N"), true, true),
                        ExcuteSearch = ExecuteSearch,
                        ElementsAlreadyLoaded = true
                    };

                    rootElement.Elements = portfolioContent.Where(portfolio =>
                        portfolio.PortfolioGid == predefinedPortfolio.Gid && portfolio.ParentGuid == Guid.Empty).Select(
                        portfolio => CreateSubfolders(portfolio, rootElement)).ToList();

                    DocumentationTreeItems.Add(rootElement);
                }
            }
        }

        /// <summary>
        /// Builds the China layout in a fixed order: key documents, the myProducts and myIndustry2
        /// navigation roots, exclusive documents, service offerings, then predefined documents.
        /// Portfolio-based roots are marked as already loaded and get their folders through
        /// CreateSubfolders.
        /// </summary>
        private void LoadItemsForChinaDashboard()
        {
            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                var navigationRepository = new NavigationItemRepository(unitOfWork);
                var contentRepository = new ContentItemRepository(unitOfWork);
                var portfolioRepository = new PortfolioIsolatedRepository(unitOfWork);
                KeyDocumentsPortfolio = portfolioRepository.GetKeyDocuments();
                ExclusiveDocumentsPortfolio = portfolioRepository.GetExclusiveDocuments();
                // Navigation roots listed in display order; each is added only if it has at least
                // one child with a content item.
                var rootMenuItems = new[]{"myProducts", "myIndustry2" };

                var rootElement = new CategoryListItemContext
                {
                    Title = "DocumentationSection_RootCategoryName_keyDocuments".Localize().Replace("\n", string.Empty),
                    ContentKey = new CategoryListContentKey(KeyDocumentsContentKey, true),
                    ExcuteSearch = ExecuteSearch,
                    ElementsAlreadyLoaded = true
                };
                // Without a key documents portfolio the root is still added, with no elements
                // assigned.
                if (KeyDocumentsPortfolio != null)
                {
                    var keyDocumentsMenuItems = PortfolioService.GetPortfolioItems(KeyDocumentsPortfolio.Gid, true).Where(item => item.ParentGuid == Guid.Empty && item.IsFolder).Select(portfolio => CreateSubfolders(portfolio, rootElement)).ToList();
                    rootElement.Elements = keyDocumentsMenuItems;
                }
                DocumentationTreeItems.Add(rootElement);

                foreach (var key in rootMenuItems)
                {
                    var documentItems = navigationRepository.GetChildNavigationItems(key).ToList();

                    if (!documentItems.Any())
                        continue;

                    var documentCategoryItems = new List<CategoryListItemContext>();
                    foreach (var item in documentItems)
                    {
                        var contentItem = contentRepository.GetByKey(item.ContentKey);
                        if (contentItem != null)
                            documentCategoryItems.Add(new CategoryListItemContext
                            {
                                Title = contentItem.Title,
                                ContentKey = new CategoryListContentKey(item.ContentKey, true),
                                ExcuteSearch = ExecuteSearch
                            });
                    }

                    if (!documentCategoryItems.Any())
                        continue;

                    // The variable is reused for each new root; children get their Parent set so
                    // the tree can be walked upward.
                    rootElement = new CategoryListItemContext
                    {
                        Title = $"DocumentationSection_RootCategoryName_{key}".Localize().Replace("\n", string.Empty),
                        Elements = documentCategoryItems,
                        ContentKey = new CategoryListContentKey(key, true),
                        ExcuteSearch = ExecuteSearch
                    };
                    foreach (var element in documentCategoryItems) element.Parent = rootElement;

                    DocumentationTreeItems.Add(rootElement);
                }

                rootElement = new CategoryListItemContext
                {
                    Title = "DocumentationSection_RootCategoryName_exslusiveDocuments".Localize().Replace("\n", string.Empty),
                    ContentKey = new CategoryListContentKey(ExclusiveDocumentsContentKey, true),
                    ExcuteSearch = ExecuteSearch,
                    ElementsAlreadyLoaded = true
                };
                if (ExclusiveDocumentsPortfolio != null)
                {
                    var exclusiveDocumentsMenuItems = PortfolioService.GetPortfolioItems(ExclusiveDocumentsPortfolio.Gid, true)
                        .Where(item => item.ParentGuid == Guid.Empty && item.IsFolder)
                        .Select(portfolio => CreateSubfolders(portfolio, rootElement)).ToList();
                    rootElement.Elements = exclusiveDocumentsMenuItems;
                }
                DocumentationTreeItems.Add(rootElement);

                // Three fixed children built from localized titles. Their parent uses the
                // "serviceOfferings" key, which is the root Search skips in favour of these
                // children.
                var documentCategoryItemsExclusiveDocs = new[]
                {
                    new ContentItem { Title = "Install_Base_Title".Localize(), Key = "installBase" },
                    new ContentItem { Title = "Service_Offering_Title".Localize(), Key = "serviceOfferings" },
                    new ContentItem { Title = "LifecycleManagement_Title".Localize(), Key = "lifeCycle" }
                }.Select(item => new CategoryListItemContext
                {
                    Title = item.Title,
                    ContentKey = new CategoryListContentKey(item.Key, true),
                    ExcuteSearch = ExecuteSearch
                }).ToList();
                if (documentCategoryItemsExclusiveDocs.Any())
                {
                    rootElement = new CategoryListItemContext
                    {
                        Title = "DocumentationSection_RootCategoryName_serviceOfferings".Localize().Replace("\n", string.Empty),
                        Elements = documentCategoryItemsExclusiveDocs,
                        ContentKey = new CategoryListContentKey("serviceOfferings", true),
                        ExcuteSearch = ExecuteSearch
                    };
                    foreach (var element in documentCategoryItemsExclusiveDocs) element.Parent = rootElement;

                    DocumentationTreeItems.Add(rootElement);
                }

                rootElement = new CategoryListItemContext
                {
                    Title = "DocumentationSection_RootCategoryName_predefinedDocuments".Localize().Replace("\n", string.Empty),
                    ContentKey = new CategoryListContentKey(PredefinedDocumentsContentKey, true),
                    ExcuteSearch = ExecuteSearch,
                    ElementsAlreadyLoaded = true
                };

                // The predefined root gets the top-level folders across all predefined portfolio
                // contents, nested by CreateSubfolders.
                var predefinedDocumentsMenuItems = PortfolioService.GetAllPredefinedContents(false)
                    .Where(portfolio => portfolio.ParentGuid == Guid.Empty && portfolio.IsFolder);
                rootElement.Elements = predefinedDocumentsMenuItems.Select(portfolio => CreateSubfolders(portfolio, rootElement)).ToList();

                DocumentationTreeItems.Add(rootElement);
            }
        }

        /// <summary>
        /// Builds the non-China layout. Each top-level navigation item except myBusiness becomes a
        /// root over its child items that have content, and roots left without children are
        /// skipped. Two fixed roots for low and medium voltage follow; they start with empty
        /// element lists and keys from AppConstants.
        /// </summary>
        private void LoadItemsForNonChinaDashboard()
        {
            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                var navigationRepository = new NavigationItemRepository(unitOfWork);
                var contentRepository = new ContentItemRepository(unitOfWork);
                var rootMenuItems = navigationRepository.GetChildNavigationItems(string.Empty).ToList();

                foreach (var item in rootMenuItems)
                {
                    // This navigation branch is left out of the documents tree on purpose of the
                    // layout.
                    if (item.ContentKey == "myBusiness")
                        continue;

                    var documentItems = navigationRepository.GetChildNavigationItems(item.ContentKey).ToList();

                    if (!documentItems.Any())
                        continue;

                    var documentCategoryItems = new List<CategoryListItemContext>();
                    foreach (var navigationItem in documentItems)
                    {
                        var contentItem = contentRepository.GetByKey(navigationItem.ContentKey);
                        if (contentItem != null)
                            documentCategoryItems.Add(new CategoryListItemContext
                            {
                                Title = contentItem.Title,
                                ContentKey = new CategoryListContentKey(navigationItem.ContentKey, true),
                                ExcuteSearch = ExecuteSearch
                            });
                    }

                    if (!documentCategoryItems.Any())
                        continue;

                    var rootElement = new CategoryListItemContext
                    {
                        Title = $"DocumentationSection_RootCategoryName_{item.ContentKey}".Localize().Replace("\n", string.Empty),
                        Elements = documentCategoryItems,
                        ContentKey = new CategoryListContentKey(item.ContentKey, true),
                        ExcuteSearch = ExecuteSearch
                    };
                    foreach (var element in documentCategoryItems) element.Parent = rootElement;

                    DocumentationTreeItems.Add(rootElement);
                }

                // Uses the single-argument key constructor, unlike the navigation roots above.
                var lowVoltageElement = new CategoryListItemContext
                {
                    Title = "DocumentationSection_RootCategoryName_LowVoltage".Localize().Replace("\n", string.Empty),
                    Elements = new List<CategoryListItemContext>(),
                    ContentKey = new CategoryListContentKey(AppConstants.LowVoltageCidForDocuments),
                    ExcuteSearch = ExecuteSearch
                };
                DocumentationTreeItems.Add(lowVoltageElement);

                var mediumVoltageElement = new CategoryListItemContext
                {
                    Title = "DocumentationSection_RootCategoryName_MediumVoltage".Localize().Replace("\n", string.Empty),
                    Elements = new List<CategoryListItemContext>(),
                    ContentKey = new CategoryListContentKey(AppConstants.MediumVoltageCidForDocuments),
                    ExcuteSearch = ExecuteSearch
                };
                DocumentationTreeItems.Add(mediumVoltageElement);
            }
        }

        /// <summary>
        /// Fills the working list from the selected categories. When the keys match the previous
        /// search in the same order and the availability type is unchanged, the cached list is
        /// reused and no query runs. Cancelling mid-loop clears the cache so a partial list is
        /// never reused.
        /// </summary>
        private void GetDocumentsByContentKey(CancellationToken ctx)
        {
            // The analytics text uses each key's string form, joined by commas.
            _analyticsParam.Append($"Categories tree: {string.Join(",", ContentKeys)} ");

            // LastDocumentAvailabilityTypeSelected still holds the previous search's value here,
            // because Search updates it only after this method returns.
            if (LastDocumentsTextAndKeysList != null && ContentKeys.SequenceEqual(_lastSearchContentKeys) && LastDocumentAvailabilityTypeSelected == _documentAvailabilityType)
            {
                _documentsList = LastDocumentsTextAndKeysList;
                return;
            }

            foreach (var contentKey in ContentKeys)
            {
                if (ctx.IsCancellationRequested)
                {
                    LastDocumentsTextAndKeysList = null;
                    return;
                }

                // A portfolio key first adds documents under that portfolio parent, then still
                // goes through the switch. Unless it names a synthetic root, the default branch
                // also queries it as a content key; the grouping in Search removes the resulting
                // duplicates.
                if (contentKey.IsPortfolioContentKey)
                {
                    _documentsList.AddRange(_documentRepository.GetByPortfolioParentId(_documentAvailabilityType, contentKey.ContentKey));
                }

                switch (contentKey.ContentKey)
                {
                    case KeyDocumentsContentKey:
                        _documentsList.AddRange(_documentRepository.GetByPortfolioName(_documentAvailabilityType, PortfolioContainerType.KeyDocuments));
                        break;
                    case ExclusiveDocumentsContentKey:
                        _documentsList.AddRange(_documentRepository.GetByPortfolioName(_documentAvailabilityType, PortfolioContainerType.Exclusive));
                        break;
                    case PredefinedDocumentsContentKey:
                        _documentsList.AddRange(_documentRepository.GetFromPredefinedPortfolios(_documentAvailabilityType));
                        break;
                    default:
                        // Keys flagged for recursive search include documents of all descendant
                        // content keys; the others query only that key.
                        _documentsList.AddRange(contentKey.SearchRecursive
                        ? _documentRepository.GetAllRecursive(contentKey.ContentKey, _documentAvailabilityType, string.Empty)
                        : _documentRepository.GetAllForContentKey(contentKey.ContentKey, _documentAvailabilityType, string.Empty));
                        break;
                }

                // Stores a reference to the working list after each key, so once the loop ends the
                // cache holds the full result for this selection.
                LastDocumentsTextAndKeysList = _documentsList;
            }
        }
    }
}
