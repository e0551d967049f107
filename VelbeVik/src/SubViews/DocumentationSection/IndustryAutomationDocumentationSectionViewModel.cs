/*
 * Builds a category tree from the predefined portfolios and runs document searches over their
 * contents, combining a tree selection, search text and category, extension, availability,
 * favorite, flagged and language filters. LoadItems fills DocumentationTreeItems and the two
 * filter lists, and Search later walks that tree and indexes those lists, so LoadItems must run
 * first. Search runs a full-text query for each portfolio content entry of the chosen portfolios.
 * It then filters, deduplicates and orders the results and publishes them to Items. Two result
 * caches, one for tree selection plus text and one for text alone, are reused while the text and
 * the availability type are unchanged. TextToSearch, LastTextToSearch and IsSourceChanged are read
 * and written under SyncObject.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Base;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Document;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using System.Linq;
using System.Threading;
using System.Text;
using VelbeVik.Services.Base.UnitOfWork;
using Xamarin.Forms;
using Page = Xamarin.Forms.Page;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.DocumentationSection
{
    public class IndustryAutomationDocumentationSectionViewModel : BaseDocumentationSectionViewModel
    {
        /// <summary>
        /// Content keys of the fixed categories; in Search only tree keys equal to one of these, or
        /// keys flagged as portfolio keys, produce documents, and every other key is skipped.
        /// </summary>
        private const string KeyDocumentsContentKey = "keyDocuments";
        private const string PredefinedDocumentsContentKey = "predefinedDocuments";
        private const string ExclusiveDocumentsContentKey = "exslusiveDocuments";

        public IndustryAutomationDocumentationSectionViewModel(INavigator navigator, IMessenger messenger,
            IPortfolioService portfolioService, IShareService shareService,
            IUrlGenerator urlGenerator, IUserCurrentSettings userCurrentSettings,
            IMailComposer mailComposer, ILocalDocumentService localDocumentService, IDocumentationListItemFactory documentationListItemFactory, IDocumentService documentService, IAuthenticationManager authenticationManager, ITrackingService trackingService)
            : base(navigator, messenger, portfolioService, shareService, urlGenerator, userCurrentSettings, mailComposer, localDocumentService, documentationListItemFactory, documentService, authenticationManager, trackingService)
        {
        }

        /// <summary>
        /// Rebuilds the tree from scratch: one top-level folder per predefined portfolio, whose
        /// children are that portfolio's root folders, and loads the category and format filter
        /// lists inside the same unit of work.
        /// </summary>
        public override void LoadItems()
        {
            DocumentationTreeItems = new List<CategoryListItemContext>();
            using (var uow = UnitOfWorkFactory.Create())
            {
                var repo = new PortfolioIsolatedRepository(uow);
                KeyDocumentsPortfolio = repo.GetKeyDocuments();
                ExclusiveDocumentsPortfolio = repo.GetExclusiveDocuments();
                var predefinedPortfolios = repo.GetPortfolios()
                    .Where(portfolio => portfolio.IsPredefined).ToList();
                // Folder entries of all predefined contents are fetched once and shared by every
                // portfolio in the loop below, which picks out each portfolio's own entries.
                var treeItems =
                    PortfolioService.GetAllPredefinedContents(true).Where(portfolio => portfolio.IsFolder).ToList();
                foreach (var predefinedPortfolio in predefinedPortfolios)
                {
                    // The "N" format writes the Gid as 32 hex digits with no hyphens or braces;
                    // ElementsAlreadyLoaded is set because the children are assigned right here.
                    var folder = new CategoryListItemContext
                    {
                        Title = predefinedPortfolio.Name,
                        ContentKey = new CategoryListContentKey(predefinedPortfolio.Gid.ToString("N"), true, true),
                        ExcuteSearch = ExecuteSearch,
                        ElementsAlreadyLoaded = true,
                    };
                    // Only entries with an empty ParentGuid are roots; CreateSubfolders receives
                    // the new folder as their parent.
                    folder.Elements = treeItems
                        .Where(portfolio => portfolio.PortfolioGid == predefinedPortfolio.Gid && portfolio.ParentGuid == Guid.Empty)
                        .Select(portfolio => CreateSubfolders(portfolio, folder)).ToList();
                    DocumentationTreeItems.Add(folder);
                }

                CategoryFilterList = DocumentService.GetCategoryFilterList();
                ExtensionFilterList = DocumentService.GetFormatFilterList();
                // Shows the newest-first list left by an earlier empty search, or nothing if no
                // such search has run yet.
                Items = EmptySearchDocumentsList ?? new List<ContextMenuViewItem<DocumentationListItem>>();
            }
        }

        /// <summary>
        /// Returns early on cancellation at several points, leaving Items and IsSourceChanged
        /// untouched; only a run that gets to the end publishes results and sets IsSourceChanged.
        /// </summary>
        protected override void Search(CancellationToken ctx)
        {
            string text;
            // The text is copied once under the lock, so the whole run uses one value even if
            // TextToSearch changes meanwhile.
            lock (SyncObject)
            {
                text = TextToSearch;
            }

            var documentSearchLogsBuilder = new StringBuilder();
            var contentKeysList = new List<CategoryListContentKey>();
            // The previous run's keys are copied before ContentKeys is cleared, so afterwards
            // ContentKeys holds only keys added by the tree walk below, and the copy serves the
            // cache check.
            contentKeysList.AddRange(this.ContentKeys);
            ContentKeys.Clear();
            var documentList = new List<DocumentItem>();
            var selectedCategoryFilter = CategoryFilterSelectedIndex;
            // An index of -1 means no entry is selected in that filter.
            var categoryFiltersEnabled = selectedCategoryFilter != -1;
            var selectedExtensionFilter = ExtensionFilterSelectedIndex;
            var extensionFiltersEnabled = selectedExtensionFilter != -1;
            var selectedLanguage = SelectedDocumentsLanguage;
            var internalFilterEnabled = InternalFilterSelectedIndex != -1;
            // A selected availability index is cast straight to DocumentAvailabilityType; without
            // one, internal users get All and everyone else External.
            var isInternal = internalFilterEnabled ? (DocumentAvailabilityType)InternalFilterSelectedIndex : AuthenticationManager.IsInternalUserLoggedIn ? DocumentAvailabilityType.All : DocumentAvailabilityType.External;
            // Choosing a language other than the default also counts as an active filter, although
            // it is applied only at the end, to the view items.
            var anyFilterEnabled = (internalFilterEnabled || categoryFiltersEnabled) || (extensionFiltersEnabled || ShowFavorites || ShowFlaggedDocuments || LanguageFilterSelectedIndex != GetDefaultLanguageIndex());
            if (anyFilterEnabled)
            {
                Messenger.Send(MessageKeys.SetFiltersPaneMargin, true);
            }

            using (var uow = UnitOfWorkFactory.Create())
            {
                var documentRepo = new DocumentItemRepository(uow);
                foreach (var categoryItem in DocumentationTreeItems)
                {
                    if (ctx.IsCancellationRequested)
                        return;
                    // For the "serviceOfferings" category the category node itself is skipped and
                    // each child element is walked on its own.
                    if (categoryItem.ContentKey.ContentKey == "serviceOfferings")
                    {
                        foreach (var element in categoryItem.Elements)
                        {
                            GetSelectedRecursive(element);
                        }
                        continue;
                    }
                    GetSelectedRecursive(categoryItem);
                }
                // Requires text shorter than 2 characters; a lifted comparison on null gives
                // false, so a null text never counts as an empty search, while "" and "a" do.
                EmptySearch = !internalFilterEnabled && !categoryFiltersEnabled && !extensionFiltersEnabled && !ContentKeys.Any() && (text?.Length < 2) && !ShowFavorites && !ShowFlaggedDocuments;
                var predefinedPortfoliosRepo = new PortfolioIsolatedRepository(uow);
                var pmRepo = new PortfolioContentIsolatedRepository(uow);
                // Selection branch: results come only from the portfolios behind the selected
                // keys, each searched with the text.
                if (ContentKeys.Any())
                {
                    if (!anyFilterEnabled)
                    {
                        Messenger.Send(MessageKeys.SetFiltersPaneMargin, true);
                    }
                    documentSearchLogsBuilder.Append("Categories tree: " + string.Join(",", ContentKeys) + " ");
                    // The cached result is reused only when a completed run left it and the
                    // selection, the text and the availability all match the previous run.
                    if (contentKeysList.SequenceEqual(ContentKeys) && LastTextToSearch == text && LastDocumentsTextAndKeysList != null && LastDocumentAvailabilityTypeSelected == isInternal)
                    {
                        documentList = LastDocumentsTextAndKeysList;
                    }
                    else
                    {
                        // Cleared until the loop below completes, so a cancelled run leaves no
                        // earlier list to reuse.
                        LastDocumentsTextAndKeysList = null;
                        foreach (var contentKey in ContentKeys)
                        {
                            if (ctx.IsCancellationRequested)
                                return;
                            // The key-documents, predefined and exclusive keys are compared by
                            // string; keys that match none of them and are not portfolio keys add
                            // nothing.
                            if (contentKey.ContentKey == KeyDocumentsContentKey || contentKey.ContentKey == PredefinedDocumentsContentKey || contentKey.ContentKey == ExclusiveDocumentsContentKey || contentKey.IsPortfolioContentKey)
                            {
                                if (contentKey.IsPortfolioContentKey)
                                {
                                    // For a portfolio key the key string itself is passed as the
                                    // portfolio Gid.
                                    foreach (var pm in pmRepo.GetPortfolioContentsByPortfolioGid(contentKey.ContentKey))
                                    {
                                        documentList.AddRange(documentRepo.FindDocumentsFullTextForDravevioDocumentId(text, pm.ContentKey, pm.DravevioDocumentPartId, isInternal));
                                    }
                                }
                                else switch (contentKey.ContentKey)
                                    {
                                        case KeyDocumentsContentKey:
                                            if (KeyDocumentsPortfolio != null)
                                            {
                                                foreach (var pm in pmRepo.GetPortfolioContentsByPortfolioGid(KeyDocumentsPortfolio.Gid))
                                                {
                                                    documentList.AddRange(documentRepo.FindDocumentsFullTextForDravevioDocumentId(text, pm.ContentKey, pm.DravevioDocumentPartId, isInternal));
                                                }
                                            }

                                            break;
                                        case ExclusiveDocumentsContentKey:
                                            if (ExclusiveDocumentsPortfolio != null)
                                            {
                                                foreach (var pm in pmRepo.GetPortfolioContentsByPortfolioGid(ExclusiveDocumentsPortfolio.Gid))
                                                {
                                                    documentList.AddRange(documentRepo.FindDocumentsFullTextForDravevioDocumentId(text, pm.ContentKey, pm.DravevioDocumentPartId, isInternal));
                                                }
                                            }

                                            break;
                                        // Only the predefined-documents key reaches this case,
                                        // because of the check above: it searches every predefined
                                        // portfolio except the key-documents and exclusive ones.
                                        default:
                                            var chosenPortfolioList = predefinedPortfoliosRepo.GetPortfolios().Where(portfolio =>
                                                portfolio.IsPredefined && portfolio.Gid != KeyDocumentsPortfolio?.Gid && portfolio.Gid != ExclusiveDocumentsPortfolio?.Gid).ToList();

                                            foreach (var portfolio in chosenPortfolioList)
                                            {
                                                foreach (var pm in pmRepo.GetPortfolioContentsByPortfolioGid(portfolio.Gid))
                                                {
                                                    documentList.AddRange(documentRepo.FindDocumentsFullTextForDravevioDocumentId(text, pm.ContentKey, pm.DravevioDocumentPartId, isInternal));
                                                }
                                            }

                                            break;
                                    }
                            }
                        }
                        // Caching the selection result and dropping the text-only cache makes the
                        // next text-only run query again instead of reusing a list from before
                        // this selection.
                        LastDocumentsTextAndKeysList = documentList;
                        LastDocumentsTextList = null;
                        lock (SyncObject)
                        {
                            LastTextToSearch = text;
                        }
                    }
                }
                else
                {
                    // No selection: every predefined portfolio is searched, including the
                    // key-documents and exclusive ones, since only IsPredefined is checked; this
                    // query runs even when a cached list is reused below.
                    var chosenPortfolioList = predefinedPortfoliosRepo.GetPortfolios().Where(portfolio =>
                        portfolio.IsPredefined);
                    var portfolioDocuments = new List<DocumentItem>();
                    foreach (var portfolio in chosenPortfolioList)
                    {
                        foreach (var pm in pmRepo.GetPortfolioContentsByPortfolioGid(portfolio.Gid))
                        {
                            portfolioDocuments.AddRange(documentRepo.FindDocumentsFullTextForDravevioDocumentId(text, pm.ContentKey, pm.DravevioDocumentPartId, isInternal));
                        }
                    }

                    if (!anyFilterEnabled)
                    {
                        Messenger.Send(MessageKeys.SetFiltersPaneMargin, false);
                    }

                    // Checked after the query, so a cancelled run returns before touching either
                    // cache.
                    if (ctx.IsCancellationRequested)
                        return;

                    // Two or more characters: the text-only result is reused when the text and
                    // availability type match the previous run; otherwise the fresh query is
                    // cached.
                    if ((text?.Length > 1))
                    {
                        if (text == LastTextToSearch && LastDocumentsTextList != null && LastDocumentAvailabilityTypeSelected == isInternal)
                        {
                            documentList = LastDocumentsTextList;
                        }
                        else
                        {
                            documentList = portfolioDocuments;
                            LastDocumentsTextList = documentList;
                            lock (SyncObject)
                            {
                                LastTextToSearch = text;
                            }
                        }
                    }
                    else if (categoryFiltersEnabled | extensionFiltersEnabled | internalFilterEnabled)
                    {
                        var category = categoryFiltersEnabled ? CategoryFilterList.ElementAt(selectedCategoryFilter).Item2 : default(DocumentCategory);
                        var fileExtension = extensionFiltersEnabled ? ExtensionFilterList.ElementAt(selectedExtensionFilter) : string.Empty;
                        if (categoryFiltersEnabled)
                        {
                            documentList.AddRange(portfolioDocuments.Where(doc => doc.Category == category));
                        }

                        if (extensionFiltersEnabled)
                        {
                            documentList.AddRange(portfolioDocuments.Where(doc => doc.FileExtension == fileExtension));
                        }

                        // Only the availability filter is set here; it was already applied inside
                        // the query through isInternal, so all results are kept.
                        if (!categoryFiltersEnabled && !extensionFiltersEnabled)
                        {
                            documentList.AddRange(portfolioDocuments);
                        }
                    }
                    else
                    {
                        // With no text and no filter besides favorites or flagged, the list stays
                        // empty unless one of these adds documents.
                        if (ShowFavorites)
                        {
                            documentList.AddRange(portfolioDocuments.Where(doc => doc.Favorite));
                        }

                        if(ShowFlaggedDocuments)
                        {
                            documentList.AddRange(portfolioDocuments.Where(doc => doc.IsFlagged));
                        }
                    }

                    // True only for the empty string, since null fails the comparison; the
                    // unfiltered results, newest first, become the list shown for an empty search.
                    if (EmptySearch && (text?.Length < 1))
                    {
                        EmptySearchDocumentsList = ToViewItems(portfolioDocuments.OrderByDescending(element => element.ChangedDate));
                    }
                }
            }

            // The favorite and flagged filters run again on the combined list, so they also narrow
            // results from the selection branch and from text searches.
            if (ShowFavorites)
            {
                documentList = documentList.Where(doc => doc.Favorite).ToList();
            }

            if(ShowFlaggedDocuments)
            {
                documentList = documentList.Where(doc => doc.IsFlagged).ToList();
            }
            //removing the same of the same document if there are more than one entries: 
            documentList = documentList.GroupBy(x => x.DocumentId).Select(g => g.First()).ToList();
            // Example: category matches A and B, extension matches B and C; the appended list A,
            // B, B, C is deduplicated to A, B, C, this filter keeps A and B, and the extension
            // filter below keeps only B.
            if (categoryFiltersEnabled)
            {
                if (ctx.IsCancellationRequested)
                    return;
                var documentCategory = CategoryFilterList.ElementAt(selectedCategoryFilter);
                documentSearchLogsBuilder.Append($"Category filter: {documentCategory.Item1} ");
                documentList = documentList.Where(document => document.Category == documentCategory.Item2).ToList();
            }
            if (extensionFiltersEnabled)
            {
                if (ctx.IsCancellationRequested)
                    return;
                var fileExtension = ExtensionFilterList.ElementAt(selectedExtensionFilter);
                documentSearchLogsBuilder.Append($"Extension filter: {fileExtension} ");
                documentList = documentList.Where(document => document.FileExtension == fileExtension).ToList();
            }

            if (internalFilterEnabled)
            {
                documentSearchLogsBuilder.Append($"Internal filter is internal: {isInternal} ");
            }
            // Recorded only after the repository queries, so the next run's cache checks compare
            // against the availability type these results were fetched with.
            LastDocumentAvailabilityTypeSelected = isInternal;

            if (ShowFlaggedDocuments)
            {
                documentSearchLogsBuilder.Append("Flagged documents filter is enabled. ");
            }

            if(ShowFavorites)
            {
                documentSearchLogsBuilder.Append("Favorites documents filter is enabled. ");
            }

            if (!string.IsNullOrEmpty(text))
            {
                documentSearchLogsBuilder.Append($"Search: {text}");
            }

            if (ctx.IsCancellationRequested)
            {
                return;
            }

            // Only a run that was not cancelled reports to analytics, with a log string built from
            // the active parts of the search.
            GoogleAnalyticsGateway.TrackAction(Actions.SearchDocument, documentSearchLogsBuilder.ToString());

            // Results are sorted by title, and the language filter is applied here, after all
            // other filters and the analytics call.
            var viewItems = ToViewItems(documentList.OrderBy(document => document.Title).Where(doc => IsDocumentInProperLanguage(doc, selectedLanguage))).ToList();
            // In flagged mode every result is checked through its own CheckCommand on the main
            // thread after SelectedViewItems is cleared, and the menu is hidden when nothing is
            // found.
            if (ShowFlaggedDocuments)
            {
                SelectedViewItems.Clear();
                foreach (var contextMenuViewItem in viewItems)
                {
                    if (!contextMenuViewItem.IsChecked)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            contextMenuViewItem.CheckCommand?.Execute(null);
                        });
                    }
                }
                if (!viewItems.Any())
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        HideMenuCommand?.Execute(null);
                    });
                }
            }
            Items = viewItems;

            // An empty-string search with no filters shows the newest-first list instead of the
            // title-sorted items.
            if (EmptySearch && (text?.Length < 1))
            {
                Items = EmptySearchDocumentsList;
            }
            // Set last, under the lock, after Items holds the final list for this run.
            lock (SyncObject)
            {
                IsSourceChanged = true;
            }
        }
    }
}
