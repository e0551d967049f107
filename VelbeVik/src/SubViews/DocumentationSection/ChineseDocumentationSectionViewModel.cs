/*
 * Builds the category tree for a documentation browser and runs document searches against it,
 * opening one unit of work per call for repository access. LoadItems fills DocumentationTreeItems
 * with root nodes in a fixed order: key documents, one node per navigation term that has titled
 * children, exclusive documents, service offerings and predefined documents. It also loads the
 * category and format filter lists. Search reads the keys selected in that tree plus the search
 * text, filter indexes and favorite/flagged switches, gathers matching documents from the
 * repositories, narrows and de-duplicates them, and publishes view items through Items. Results
 * are cached in base-class fields keyed by text, selected keys and availability type, and the
 * search text and IsSourceChanged are accessed under SyncObject; Search walks the tree and filter
 * lists that LoadItems builds, so LoadItems must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentationSection
{
    /// <summary>
    /// Culture-specific documentation section: it supplies its own tree layout and search, and
    /// orders the initial list by the pinyin title rather than the plain title.
    /// </summary>
    public class ChineseDocumentationSectionViewModel : BaseDocumentationSectionViewModel
    {
        /// <summary>
        /// These three keys serve both as the ContentKey of the portfolio-backed root nodes built
        /// in LoadItems and as the switch cases in Search, so the two must stay identical for a
        /// selected root to reach its portfolio branch.
        /// </summary>
        private const string KeyDocumentsContentKey = "keyDocuments";
        private const string PredefinedDocumentsContentKey = "predefinedDocuments";
        private const string ExclusiveDocumentsContentKey = "exslusiveDocuments";

        /// <summary>
        /// Adds no state of its own; every dependency is handed straight to the base class.
        /// </summary>
        public ChineseDocumentationSectionViewModel(INavigator navigator,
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
            ITrackingService trackingService)
            : base(navigator, messenger, portfolioService, shareService, urlGenerator, userCurrentSettings, mailComposer,
                localDocumentService, documentationListItemFactory, documentService, authenticationManager, trackingService)
        {
        }

        /// <summary>
        /// Rebuilds the tree from scratch on each call. The local rootElement is reused for every
        /// root node, which is why each folder projection below is materialized with ToList before
        /// the variable is reassigned.
        /// </summary>
        public override void LoadItems()
        {
            // A new list replaces the old one, so nodes from a previous load never linger
            // alongside the new ones.
            DocumentationTreeItems = new List<CategoryListItemContext>();
            using (var uow = UnitOfWorkFactory.Create())
            {
                var navigationItemRepository = new NavigationItemRepository(uow);
                var contentItemRepository = new ContentItemRepository(uow);
                var isolatedPortfolioRepository = new PortfolioIsolatedRepository(uow);

                // Either portfolio may be null; the tree still gets an empty root for it, and
                // Search checks for null before querying its contents.
                KeyDocumentsPortfolio = isolatedPortfolioRepository.GetKeyDocuments();
                ExclusiveDocumentsPortfolio = isolatedPortfolioRepository.GetExclusiveDocuments();

                // Each term is both a navigation parent key and the suffix of its localization
                // key, so a term yields the resource "DocumentationSection_RootCategoryName_"
                // followed by the term.
                var contentTerms = new[] { "myProducts", "myIndustry2" };
                var rootElement = new CategoryListItemContext
                {
                    Title = "DocumentationSection_RootCategoryName_keyDocuments".Localize().Replace("\n", string.Empty),
                    ContentKey = new CategoryListContentKey(KeyDocumentsContentKey, true),
                    ExcuteSearch = ExecuteSearch,
                    ElementsAlreadyLoaded = true
                };

                // Marked ElementsAlreadyLoaded above because its folder children are attached here
                // rather than loaded later.
                if (KeyDocumentsPortfolio != null)
                {
                    // Only top-level folders (empty ParentGuid) are taken; CreateSubfolders
                    // receives this rootElement as their parent. ToList runs the lambda now, while
                    // rootElement still refers to the key documents node; deferring it would
                    // attach the folders to whichever root the variable holds at enumeration time.
                    var elements = PortfolioService.GetPortfolioItems(KeyDocumentsPortfolio.Gid, true)
                        .Where(item => item.ParentGuid == Guid.Empty && item.IsFolder)
                        .Select(portfolio => CreateSubfolders(portfolio, rootElement))
                        .ToList();
                    rootElement.Elements = elements;
                }

                DocumentationTreeItems.Add(rootElement);

                foreach (var term in contentTerms)
                {
                    // Children whose content key has no content item are dropped, and a term whose
                    // children all drop out produces no root node at all.
                    var children = navigationItemRepository.GetChildNavigationItems(term).ToList();

                    if (children.Any())
                    {
                        var subItems = new List<CategoryListItemContext>();
                        foreach (var category in children)
                        {
                            var currentItem = contentItemRepository.GetByKey(category.ContentKey);
                            if (currentItem != null)
                            {
                                subItems.Add(new CategoryListItemContext
                                {
                                    Title = currentItem.Title,
                                    ContentKey = new CategoryListContentKey(category.ContentKey, true),
                                    ExcuteSearch = ExecuteSearch
                                });
                            }
                        }

                        if (subItems.Any())
                        {
                            // Built only after subItems is complete, so the children can then be
                            // pointed back to it through Parent.
                            rootElement = new CategoryListItemContext
                            {
                                Title =
                                    ("DocumentationSection_RootCategoryName_" + term)
                                    .Localize().Replace("\n", string.Empty),
                                Elements = subItems,
                                ContentKey = new CategoryListContentKey(term, true),
                                ExcuteSearch = ExecuteSearch
                            };

                            foreach (var subItem in subItems)
                            {
                                subItem.Parent = rootElement;
                            }

                            DocumentationTreeItems.Add(rootElement);
                        }
                    }
                }

                // Same shape as the key documents root, fed from the exclusive portfolio instead.
                rootElement = new CategoryListItemContext
                {
                    Title = "DocumentationSection_RootCategoryName_exslusiveDocuments".Localize().Replace("\n", string.Empty),
                    ContentKey = new CategoryListContentKey(ExclusiveDocumentsContentKey, true),
                    ExcuteSearch = ExecuteSearch,
                    ElementsAlreadyLoaded = true
                };

                if (ExclusiveDocumentsPortfolio != null)
                {
                    // ToList again fixes the parent to this exclusive root before rootElement is
                    // reused for the service offerings node.
                    var elements = PortfolioService.GetPortfolioItems(ExclusiveDocumentsPortfolio.Gid, true)
                        .Where(item => item.ParentGuid == Guid.Empty && item.IsFolder)
                        .Select(portfolio => CreateSubfolders(portfolio, rootElement))
                        .ToList();
                    rootElement.Elements = elements;
                }

                DocumentationTreeItems.Add(rootElement);

                // Fixed service entries built in code rather than read from repositories; only
                // Title and Key are filled, and the keys become content keys searched like any
                // other category.
                var serviceOfferings = new List<ContentItem>
                {
                    new ContentItem()
                    {
                        Title = ("Install_Base_Title").Localize(),
                        Key = "installBase"
                    },
                    new ContentItem()
                    {
                        Title = ("Service_Offering_Title").Localize(),
                        Key = "serviceOfferings"
                    },
                    new ContentItem()
                    {
                        Title = ("LifecycleManagement_Title").Localize(),
                        Key = "lifeCycle"
                    }
                };

                // The root created below uses "serviceOfferings" as its own content key as well,
                // the same key as the second child; Search therefore walks this root's children
                // one by one instead of the root itself.
                var serviceSubItems = serviceOfferings.Select(item =>
                {
                    var newSubItem = new CategoryListItemContext
                    {
                        Title = item.Title,
                        ContentKey = new CategoryListContentKey(item.Key, true),
                        ExcuteSearch = ExecuteSearch
                    };

                    return newSubItem;
                }).ToList();

                if (serviceSubItems.Any())
                {
                    rootElement = new CategoryListItemContext
                    {
                        Title = "DocumentationSection_RootCategoryName_serviceOfferings".Localize().Replace("\n", string.Empty),
                        Elements = serviceSubItems,
                        ContentKey = new CategoryListContentKey("serviceOfferings", true),
                        ExcuteSearch = ExecuteSearch
                    };

                    foreach (var subItem in serviceSubItems)
                    {
                        subItem.Parent = rootElement;
                    }

                    DocumentationTreeItems.Add(rootElement);
                }

                // create Predefined Documents element

                rootElement = new CategoryListItemContext
                {
                    Title = "DocumentationSection_RootCategoryName_predefinedDocuments".Localize().Replace("\n", string.Empty),
                    ContentKey = new CategoryListContentKey(PredefinedDocumentsContentKey, true),
                    ExcuteSearch = ExecuteSearch,
                    ElementsAlreadyLoaded = true
                };

                // The false argument and the filter leave only top-level predefined folders,
                // mirroring the selection used for the key and exclusive portfolios.
                var predefinedPortfolios = PortfolioService.GetAllPredefinedContents(false)
                    .Where(portfolio => portfolio.ParentGuid == Guid.Empty && portfolio.IsFolder);

                // ToList is what binds these folders to the predefined root; without it they would
                // be created lazily on first enumeration of Elements.
                rootElement.Elements = predefinedPortfolios
                    .Select(portfolio => CreateSubfolders(portfolio, rootElement))
                    .ToList();

                DocumentationTreeItems.Add(rootElement);

                // Initialize other filters

                CategoryFilterList = DocumentService.GetCategoryFilterList();
                // Search indexes these lists by the selected filter positions, so they must be in
                // place before any search runs.
                ExtensionFilterList = DocumentService.GetFormatFilterList();

                // Shows the most recent documents kept by the last empty search, or nothing if no
                // such search has run yet.
                Items = EmptySearchDocumentsList ?? new List<ContextMenuViewItem<DocumentationListItem>>();
                // Sorted by pinyin title here, while Search sorts its own results by Title.
                Items = Items.ToList().OrderBy(x => x.Item.DocumentItem.TitlePinyin);
            }
        }

        /// <summary>
        /// Runs one search pass: snapshot inputs, collect the selected tree keys, fetch documents
        /// by the first matching branch (selected keys, text only, filters, or favorites/flagged),
        /// then narrow, de-duplicate and publish. Each cancellation check returns early without
        /// touching Items, leaving the previous results on screen.
        /// </summary>
        protected override void Search(CancellationToken ctx)
        {
            string text;
            // The search text is copied once under the lock so the whole pass works on one value
            // even if TextToSearch changes meanwhile.
            lock (SyncObject)
            {
                text = TextToSearch;
            }

            var logs = new StringBuilder();
            // contentKeys keeps the selection from the previous pass; ContentKeys is emptied and
            // refilled by the tree walk, and the two are compared later to decide whether the
            // cached category results still apply.
            var contentKeys = new List<CategoryListContentKey>();
            contentKeys.AddRange(ContentKeys);
            ContentKeys.Clear();

            var documents = new List<DocumentItem>();
            // Filter indexes are copied to locals so the query and the later narrowing use the
            // same values; -1 means no selection.
            var categoryFilterSelectedIndex = CategoryFilterSelectedIndex;
            var useCategoryFilter = categoryFilterSelectedIndex != -1;
            var extensionFilterSelectedIndex = ExtensionFilterSelectedIndex;
            var useExtensionFilter = extensionFilterSelectedIndex != -1;
            var selectedLanguage = SelectedDocumentsLanguage;
            var useLanguageFilter = LanguageFilterSelectedIndex != GetDefaultLanguageIndex();
            var useInternalFilter = InternalFilterSelectedIndex != -1;
            // An explicit internal filter index is cast straight to the availability type;
            // otherwise the user's login status decides. For example, with no filter chosen and an
            // internal user logged in, the value is (DocumentAvailabilityType)2; with a
            // non-internal user it is 1.
            var isInternalByFilterAndUserStatus = (DocumentAvailabilityType)(useInternalFilter
                ? InternalFilterSelectedIndex
                : AuthenticationManager.IsInternalUserLoggedIn ? 2 : 1);

            // The language filter counts as active only when its index differs from the default
            // language index.
            var isFilterEnabled = useInternalFilter
                                  || useCategoryFilter
                                  || useExtensionFilter
                                  || ShowFavorites
                                  || ShowFlaggedDocuments
                                  || useLanguageFilter;

            if (isFilterEnabled)
                Messenger.Send(MessageKeys.ShowSearchCancelButton, true);

            using (var uow = UnitOfWorkFactory.Create())
            {
                var documentItemRepository = new DocumentItemRepository(uow);

                // Cancellation is checked per root so a long tree walk can stop between roots.
                foreach (var item in DocumentationTreeItems)
                {
                    if (ctx.IsCancellationRequested) return;

                    // For this root only its children are walked, so the root node itself never
                    // adds a key for the whole service group.
                    if (item.ContentKey.ContentKey == "serviceOfferings")
                    {
                        foreach (var serviceItem in item.Elements)
                        {
                            GetSelectedRecursive(serviceItem);
                        }
                    }
                    else
                    {
                        GetSelectedRecursive(item);
                    }
                }

                // True only when nothing narrows the search and the text is shorter than two
                // characters. With null text the lifted comparison text?.Length < 2 yields false,
                // so EmptySearch is false for null.
                EmptySearch = !useInternalFilter
                              && !useCategoryFilter
                              && !useExtensionFilter
                              && !ContentKeys.Any()
                              && text?.Length < 2
                              && !ShowFavorites
                              && !ShowFlaggedDocuments;

                // Selected tree keys take precedence: when any are present, text, category,
                // extension and favorite/flagged settings are applied to their documents instead
                // of choosing a separate query.
                if (ContentKeys.Any())
                {
                    // Keys alone also show the cancel button; filters already showed it above.
                    if (!isFilterEnabled)
                        Messenger.Send(MessageKeys.ShowSearchCancelButton, true);

                    logs.Append("Categories tree: " + string.Join(",", ContentKeys) + " ");

                    // Cached category results are reused only when a completed run left them and
                    // three things match it: the same keys in the same order, the same text, and
                    // the same availability type.
                    if (ContentKeys.SequenceEqual(contentKeys)
                        && LastTextToSearch == text
                        && LastDocumentsTextAndKeysList != null
                        && LastDocumentAvailabilityTypeSelected == isInternalByFilterAndUserStatus)
                    {
                        documents = LastDocumentsTextAndKeysList;
                    }
                    else
                    {
                        // Recomputing the category results also drops the text-only cache, so it
                        // cannot be reused after a category run.
                        LastDocumentsTextList = null;
                        // Cleared until the loop below completes, so a cancelled run leaves no
                        // partial list to reuse.
                        LastDocumentsTextAndKeysList = null;
                        foreach (var contentKey in ContentKeys)
                        {
                            if (ctx.IsCancellationRequested) return;

                            // Portfolio-backed keys first collect documents from portfolio
                            // contents; the general content-key query after this block still runs
                            // for them too, and the duplicates it creates are removed later by
                            // DocumentId.
                            if (contentKey.ContentKey == KeyDocumentsContentKey
                                || contentKey.ContentKey == PredefinedDocumentsContentKey
                                || contentKey.ContentKey == ExclusiveDocumentsContentKey
                                || contentKey.IsPortfolioContentKey)
                            {
                                var isolatedPortfolioRepository = new PortfolioIsolatedRepository(uow);
                                var isolatedPortfolioContentRepository = new PortfolioContentIsolatedRepository(uow);

                                // Folder keys carry a folder Gid as their ContentKey, so their
                                // contents are looked up by folder rather than by portfolio.
                                if (contentKey.IsPortfolioContentKey)
                                {
                                    var portfolioContents =
                                        isolatedPortfolioContentRepository.GetPortfolioContentsByFolderGid(contentKey.ContentKey);

                                    foreach (var portfolioContent in portfolioContents)
                                    {
                                        if (ctx.IsCancellationRequested) return;

                                        documents.AddRange(
                                            documentItemRepository.FindDocumentsFullTextForDravevioDocumentId(text,
                                                portfolioContent.ContentKey,
                                                portfolioContent.DravevioDocumentPartId,
                                                isInternalByFilterAndUserStatus));
                                    }
                                }
                                else
                                {
                                    // Reaching this switch means the key is one of the three root
                                    // constants, so default only ever sees the predefined
                                    // documents key.
                                    switch (contentKey.ContentKey)
                                    {
                                        case KeyDocumentsContentKey:
                                            {
                                                // No key documents portfolio means this key
                                                // contributes only through the general query below.
                                                if (KeyDocumentsPortfolio is null)
                                                    break;

                                                var portfolioContents =
                                                    isolatedPortfolioContentRepository
                                                        .GetPortfolioContentsByPortfolioGid(KeyDocumentsPortfolio.Gid);

                                                foreach (var portfolioContent in portfolioContents)
                                                {
                                                    documents.AddRange(
                                                        documentItemRepository.FindDocumentsFullTextForDravevioDocumentId(text,
                                                            portfolioContent.ContentKey,
                                                            portfolioContent.DravevioDocumentPartId,
                                                            isInternalByFilterAndUserStatus));
                                                }

                                                break;
                                            }
                                        case ExclusiveDocumentsContentKey:
                                            {
                                                if (ExclusiveDocumentsPortfolio is null)
                                                    break;

                                                var portfolioContents =
                                                    isolatedPortfolioContentRepository
                                                        .GetPortfolioContentsByPortfolioGid(ExclusiveDocumentsPortfolio.Gid);

                                                foreach (var portfolioContent in portfolioContents)
                                                {
                                                    documents.AddRange(
                                                        documentItemRepository.FindDocumentsFullTextForDravevioDocumentId(text,
                                                            portfolioContent.ContentKey,
                                                            portfolioContent.DravevioDocumentPartId,
                                                            isInternalByFilterAndUserStatus));
                                                }

                                                break;
                                            }
                                        default:
                                            {
                                                // Predefined documents cover every predefined
                                                // portfolio except the key and exclusive ones; when
                                                // either of those is null its Gid comparison uses
                                                // null.
                                                var myProductsPortfolios =
                                                    isolatedPortfolioRepository.GetPortfolios()
                                                        .Where(portfolio => portfolio.IsPredefined
                                                                            && (portfolio.Gid != KeyDocumentsPortfolio?.Gid
                                                                                && portfolio.Gid != ExclusiveDocumentsPortfolio?.Gid))
                                                        .ToList();

                                                foreach (var portfolio in myProductsPortfolios)
                                                {
                                                    var portfolioContents = isolatedPortfolioContentRepository
                                                        .GetPortfolioContentsByPortfolioGid(portfolio.Gid);

                                                    foreach (var portfolioContent in portfolioContents)
                                                    {
                                                        documents.AddRange(
                                                            documentItemRepository.FindDocumentsFullTextForDravevioDocumentId(text,
                                                                portfolioContent.ContentKey,
                                                                portfolioContent.DravevioDocumentPartId,
                                                                isInternalByFilterAndUserStatus));

                                                    }
                                                }

                                                break;
                                            }
                                    }
                                }
                            }

                            // Checked before the general query so a cancel raised during the
                            // portfolio lookups stops before more repository work.
                            if (ctx.IsCancellationRequested) return;

                            // Text of two or more characters uses full-text queries; shorter or no
                            // text lists every document under the key.
                            if (text?.Length > 1)
                            {
                                // SearchRecursive on the key chooses between including descendants
                                // and matching the key alone, in both the text and no-text paths.
                                if (contentKey.SearchRecursive)
                                {
                                    documents.AddRange(documentItemRepository
                                        .FindDocumentsFullTextAndAllRecursive(text, contentKey.ContentKey, isInternalByFilterAndUserStatus));
                                }
                                else
                                {
                                    documents.AddRange(documentItemRepository
                                        .FindDocumentsFullTextForContentKey(text, contentKey.ContentKey, isInternalByFilterAndUserStatus));
                                }

                                lock (SyncObject)
                                {
                                    // Recorded per key so a later pass can compare the text
                                    // against the cached results.
                                    LastTextToSearch = text;
                                }
                            }
                            else
                            {
                                if (contentKey.SearchRecursive)
                                {
                                    documents.AddRange(documentItemRepository
                                        .GetAllRecursive(contentKey.ContentKey, isInternalByFilterAndUserStatus, string.Empty));
                                }
                                else
                                {
                                    documents.AddRange(documentItemRepository
                                        .GetAllForContentKey(contentKey.ContentKey, isInternalByFilterAndUserStatus, string.Empty));
                                }

                                lock (SyncObject)
                                {
                                    LastTextToSearch = text;
                                }
                            }
                        }

                        // Stored only after every key has been processed, so the cache always
                        // holds a complete result for these keys.
                        LastDocumentsTextAndKeysList = documents;
                    }
                }
                else
                {
                    // With no keys and no filters, the cancel button is hidden again.
                    if (!isFilterEnabled)
                        Messenger.Send(MessageKeys.ShowSearchCancelButton, false);

                    if (ctx.IsCancellationRequested) return;

                    if (text?.Length > 1)
                    {
                        // Text-only results are reused when the text and availability type match a
                        // previous full-text run that left a list behind.
                        if (text == LastTextToSearch && LastDocumentsTextList != null
                                                     && LastDocumentAvailabilityTypeSelected == isInternalByFilterAndUserStatus)
                        {
                            documents = LastDocumentsTextList;
                        }
                        else
                        {
                            documents.AddRange(documentItemRepository
                                .FindDocumentsFullText(text, isInternalByFilterAndUserStatus));

                            // The cached list is the same instance that the narrowing steps below
                            // start from; those steps assign new lists rather than modify it.
                            LastDocumentsTextList = documents;
                            lock (SyncObject)
                            {
                                LastTextToSearch = text;
                            }
                        }
                    }
                    else if (useCategoryFilter || useExtensionFilter || useInternalFilter)
                    {
                        if (ctx.IsCancellationRequested) return;

                        var category = useCategoryFilter
                            ? CategoryFilterList.ElementAt(categoryFilterSelectedIndex).Item2
                            : new DocumentCategory();

                        var extension = useExtensionFilter
                            ? ExtensionFilterList.ElementAt(extensionFilterSelectedIndex)
                            : string.Empty;

                        documents.AddRange(documentItemRepository
                            .GetAllByFormatAndCategory(isInternalByFilterAndUserStatus, extension, category));
                    }
                    else
                    {
                        // Favorite and flagged lists are both added when both switches are on; the
                        // filters after the using block then keep only documents that are both
                        // favorite and flagged.
                        if (ShowFavorites)
                        {
                            if (ctx.IsCancellationRequested) return;
                            documents.AddRange(documentItemRepository
                                .GetAllFavoriteDocuments(isInternalByFilterAndUserStatus));
                        }

                        if (ShowFlaggedDocuments)
                        {
                            if (ctx.IsCancellationRequested) return;
                            documents.AddRange(documentItemRepository
                                .GetAllFlaggedDocuments(isInternalByFilterAndUserStatus));
                        }
                    }

                    // Only an empty string passes here: null fails the lifted comparison, and one
                    // character fails Length < 1. The most-recent list is kept for the final
                    // assignment and for the next LoadItems.
                    if (EmptySearch && text?.Length < 1)
                    {
                        if (ctx.IsCancellationRequested) return;
                        EmptySearchDocumentsList = ToViewItems(
                            documentItemRepository.GetMostRecentDocuments(isInternalByFilterAndUserStatus,
                                SelectedDocumentsLanguage));
                    }
                }
            }

            // These narrowing steps run on every branch's result, so favorites and flagged also
            // restrict category and text results.
            if (ShowFavorites)
            {
                if (ctx.IsCancellationRequested) return;
                documents = documents.Where(doc => doc.Favorite).ToList();
            }

            if (ShowFlaggedDocuments)
            {
                if (ctx.IsCancellationRequested) return;
                documents = documents.Where(doc => doc.IsFlagged).ToList();
            }

            if (ctx.IsCancellationRequested) return;
            // Keeps the first document of each DocumentId, removing the duplicates produced when
            // several keys or both portfolio and content-key queries return the same document.
            documents = documents.GroupBy(x => x.DocumentId).Select(g => g.First()).ToList();

            if (useCategoryFilter)
            {
                if (ctx.IsCancellationRequested) return;

                // The same selected index is read again from the list; Item1 is only logged, Item2
                // is compared with each document's Category.
                var documentCategory = CategoryFilterList.ElementAt(categoryFilterSelectedIndex);

                logs.Append("Category filter: " + documentCategory.Item1 + " ");

                documents = documents.Where(document => document.Category == documentCategory.Item2)
                    .ToList();
            }

            if (useExtensionFilter)
            {
                if (ctx.IsCancellationRequested) return;

                var fileExtension = ExtensionFilterList.ElementAt(extensionFilterSelectedIndex);

                logs.Append("Extension filter: " + fileExtension + " ");

                documents = documents.Where(document => document.FileExtension == fileExtension)
                    .ToList();
            }

            if (useInternalFilter)
            {
                logs.Append($"Internal filter is internal: {isInternalByFilterAndUserStatus} ");
            }


            // Stored only when the pass gets this far, so the cache comparisons in later passes
            // use the availability type of the last pass that reached here.
            LastDocumentAvailabilityTypeSelected = isInternalByFilterAndUserStatus;
            if (ShowFlaggedDocuments)
                logs.Append("Flagged documents filter is enabled. ");
            if (ShowFavorites)
                logs.Append("Favorites documents filter is enabled. ");
            if (!string.IsNullOrEmpty(text))
                logs.Append("Search: " + text);

            if (ctx.IsCancellationRequested) return;

            // The analytics action receives the accumulated log of keys, filters and text for this
            // pass.
            GoogleAnalyticsGateway.TrackAction(Actions.SearchDocumentationFilter, logs.ToString());
            // Sorting by Title happens before the language filter; the selected language was
            // captured at the start of the pass.
            var viewItems = ToViewItems(
                    documents.OrderBy(document => document.Title)
                             .Where(doc => IsDocumentInProperLanguage(doc, selectedLanguage)))
                .ToList();

            // In flagged mode every resulting item is selected: the selection list is cleared,
            // each unchecked item's check command is posted to the main thread, and an empty
            // result posts the hide-menu command instead.
            if (ShowFlaggedDocuments)
            {
                SelectedViewItems.Clear();
                foreach (var contextMenuViewItem in viewItems)
                {
                    if (!contextMenuViewItem.IsChecked)
                    {
                        // The command runs later on the main thread, so items checked here are not
                        // yet checked when Items is assigned below.
                        Device.BeginInvokeOnMainThread(() =>
                            contextMenuViewItem.CheckCommand?.Execute(null));
                    }
                }

                if (!viewItems.Any())
                {
                    Device.BeginInvokeOnMainThread(() =>
                        HideMenuCommand?.Execute(null));
                }
            }

            // Always replaces Items with the filtered list, then an empty search overrides it with
            // the most-recent documents.
            Items = viewItems;

            // EmptySearchDocumentsList may still be null here if it was never filled, in which
            // case Items becomes null.
            if (EmptySearch && text?.Length < 1)
            {
                Items = EmptySearchDocumentsList;
            }

            lock (SyncObject)
            {
                // Set under the same lock as the search text so readers see the change flag
                // consistently with the rest of the shared state.
                IsSourceChanged = true;
            }
        }
    }
}
