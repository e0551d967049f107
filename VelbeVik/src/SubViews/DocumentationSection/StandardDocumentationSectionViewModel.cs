/*
 * Builds the documentation category tree and runs document searches for the standard documentation
 * section. LoadItems fills DocumentationTreeItems from navigation and content items, adds fixed
 * low and medium voltage roots, and loads the filter lists. Search reads that tree, the text and
 * the filter selections to query the document repository. Results for a key set or for text alone
 * are cached in the Last* members and reused when the inputs match the previous run. The final
 * list is deduplicated, filtered, sorted, limited to the selected language and published through
 * Items, with IsSourceChanged set under SyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelbeVik.Navigator;
using System.Threading;
using DRAVEVIO.DRASALIN.Common.Gateways; 
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericView;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation; 
using VelbeVik.Services.ContentItem;   
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Tracking;
using DRAVEVIO.DRASALIN.Common.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentationSection
{
    /// <summary>
    /// View model for DocumentationSectionView
    /// </summary>     
    public class StandardDocumentationSectionViewModel : BaseDocumentationSectionViewModel
    {
        public StandardDocumentationSectionViewModel(INavigator navigator, IMessenger messenger, IPortfolioService portfolioService, IShareService shareService, IUrlGenerator urlGenerator, IUserCurrentSettings userCurrentSettings, IMailComposer mailComposer, ILocalDocumentService localDocumentService, IDocumentationListItemFactory documentationListItemFactory, IDocumentService documentService, IAuthenticationManager authenticationManager, ITrackingService trackingService) : base(navigator, messenger, portfolioService, shareService, urlGenerator, userCurrentSettings, mailComposer, localDocumentService, documentationListItemFactory, documentService, authenticationManager, trackingService)
        {
        }

        /// <summary>
        /// Method used to load all data
        /// </summary>
        public override void LoadItems()
        {
            // The tree is rebuilt from scratch on each load, so nodes from an earlier load are
            // replaced, not merged.
            DocumentationTreeItems = new List<CategoryListItemContext>();

            // Both repositories share one unit of work, which is disposed once the tree and filter
            // lists are complete.
            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                var childItemsRepository = new NavigationItemRepository(unitOfWork);
                var contentItemsRepository = new ContentItemRepository(unitOfWork);

                // Top-level navigation items are the children of the empty content key; each
                // becomes a root category unless it is myBusiness.
                foreach (var navigationItem in childItemsRepository.GetChildNavigationItems(String.Empty))
                {
                   
                    if (navigationItem.ContentKey != "myBusiness")
                    {
                        var navigationItems = childItemsRepository.GetChildNavigationItems(navigationItem.ContentKey).ToList();
                        // A root is added only if at least one child navigation item resolves to a
                        // content item; children without one are dropped, and a root whose
                        // children all fail to resolve is skipped.
                        if (navigationItems.Any())
                        {
                            var elements = new List<CategoryListItemContext>();
                            foreach (var childNavigationItem in navigationItems)
                            {
                                var contentItem = contentItemsRepository.GetByKey(childNavigationItem.ContentKey);
                                if (contentItem != null)
                                {
                                    elements.Add(new CategoryListItemContext
                                    {
                                        Title = contentItem.Title,
                                        ContentKey = new CategoryListContentKey(childNavigationItem.ContentKey, true, false),
                                        ExcuteSearch = this.ExecuteSearch
                                    });
                                }
                            }
                            if (elements.Any())
                            {
                                // Root titles come from the localized string for
                                // DocumentationSection_RootCategoryName_ plus the content key,
                                // with line breaks removed.
                                var hierarchy = new CategoryListItemContext
                                {
                                    Title = ("DocumentationSection_RootCategoryName_" + navigationItem.ContentKey).Localize().Replace("\n", string.Empty),
                                    Elements = elements,
                                    ContentKey = new CategoryListContentKey(navigationItem.ContentKey, true, false),
                                    ExcuteSearch = this.ExecuteSearch
                                };

                                // Parent links are set only after the root exists, because the
                                // root is created with the finished elements list.
                                foreach (var element in elements)
                                {
                                    element.Parent = hierarchy;
                                }

                                DocumentationTreeItems.Add(hierarchy);
                            }
                        }
                    }
                }

                // manually add low and medium voltage nodes
                var lvCategoryItem =
                    new CategoryListItemContext()
                    {
                        Title = ("DocumentationSection_RootCategoryName_LowVoltage").Localize().Replace("\n", string.Empty),
                        Elements = new List<CategoryListItemContext>(), // categories child items
                        ContentKey =
                            new CategoryListContentKey(AppConstants.LowVoltageCidForDocuments, false, false),
                        ExcuteSearch = this.ExecuteSearch
                    };
                // The low and medium voltage roots are appended after the navigation-derived roots
                // with no child elements, and their keys pass false as the first flag where
                // navigation-derived keys pass true.
                DocumentationTreeItems.Add(lvCategoryItem);
                var mvCategoryItem =
                    new CategoryListItemContext()
                    {
                        Title = ("DocumentationSection_RootCategoryName_MediumVoltage").Localize().Replace("\n", string.Empty),
                        Elements = new List<CategoryListItemContext>(), // categories child items
                        ContentKey =
                            new CategoryListContentKey(AppConstants.MediumVoltageCidForDocuments, false, false),
                        ExcuteSearch = this.ExecuteSearch
                    };
                DocumentationTreeItems.Add(mvCategoryItem);

                CategoryFilterList = DocumentService.GetCategoryFilterList();
                ExtensionFilterList = DocumentService.GetFormatFilterList();

                // Until a search runs, Items shows the last empty-search list if one exists,
                // otherwise an empty list.
                Items = EmptySearchDocumentsList ?? new List<ContextMenuViewItem<DocumentationListItem>>();
            }
        }

        /// <summary>
        /// Search documents by key, text or filters
        /// </summary>
        protected override void Search(CancellationToken ctx)
        {
            string textToSearch;

            // The text is read once under SyncObject so the whole search uses one value even if
            // TextToSearch changes meanwhile.
            lock (SyncObject)
            {
                textToSearch = TextToSearch;
            }

            var logMessage = new StringBuilder();
            var lastContentKeys = new List<CategoryListContentKey>();
            // The previous run's keys are copied before ContentKeys is cleared, so the cache check
            // can compare this run's keys with them.
            lastContentKeys.AddRange(ContentKeys);
            ContentKeys.Clear();
            var documents = new List<DocumentItem>();
            var categoryFilterIndex = CategoryFilterSelectedIndex;
            var isCategoryTypeSelected = categoryFilterIndex != -1;
            var extensionFilterIndex = ExtensionFilterSelectedIndex;
            var isExtensionTypeSelected = extensionFilterIndex != -1;
            var selectedLanguage = SelectedDocumentsLanguage;
            var isInternalFilterSelected = (InternalFilterSelectedIndex != -1);
            // An explicit internal filter selection is cast to DocumentAvailabilityType; without
            // one, a logged-in internal user gets InternalTypeOnly and anyone else gets General.
            var documentAvailabilityTypeSelected = isInternalFilterSelected ? (DocumentAvailabilityType)InternalFilterSelectedIndex : (AuthenticationManager.IsInternalUserLoggedIn ? DocumentAvailabilityType.InternalTypeOnly : DocumentAvailabilityType.General);
            // A language index other than the default also counts as a filter and shows the filter
            // frame.
            var anyFilterSelected = isCategoryTypeSelected || isExtensionTypeSelected ||  
                                    ShowFavorites || ShowFlaggedDocuments || isInternalFilterSelected || LanguageFilterSelectedIndex != GetDefaultLanguageIndex();

            if (anyFilterSelected)
            {
                Messenger.Send(MessageKeys.ShowFilterFrame, true);
            }

            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                var repository = new DocumentItemRepository(unitOfWork);
                
               
                foreach (var item in DocumentationTreeItems)
                {
                    if (ctx.IsCancellationRequested)
                    {
                        return;
                    }

                    // The serviceOfferings root is not visited itself; each of its elements is
                    // passed to GetSelectedRecursive on its own.
                    if (item.ContentKey.ContentKey == "serviceOfferings")
                    {
                        foreach (var subItem in item.Elements)
                        {
                            GetSelectedRecursive(subItem);
                        }
                    }
                    else
                    {
                        GetSelectedRecursive(item);
                    }
                }
                

                // EmptySearch needs no filter, no selected keys, no favorites or flagged mode and
                // text shorter than two characters; a null text makes the lifted comparison false,
                // so EmptySearch is then false.
                EmptySearch = !isInternalFilterSelected && !isCategoryTypeSelected && !isExtensionTypeSelected && !ContentKeys.Any() &&
                textToSearch?.Length < 2 && !ShowFavorites && !ShowFlaggedDocuments;
               
                if (ContentKeys.Any())
                {
                    if (!anyFilterSelected)
                    {
                        Messenger.Send(MessageKeys.ShowFilterFrame, true);
                    }

                    logMessage.Append($"Categories tree: {string.Join(",", ContentKeys)} ");

                    // A cache hit needs a completed run's list, the same keys in the same order,
                    // the same text and the same availability type.
                    if (ContentKeys.SequenceEqual(lastContentKeys) && LastTextToSearch == textToSearch && LastDocumentsTextAndKeysList != null &&  LastDocumentAvailabilityTypeSelected == documentAvailabilityTypeSelected)
                    {
                        // The cached list is reused by reference; every later step builds a new
                        // list rather than changing it, so the cache stays intact.
                        documents = LastDocumentsTextAndKeysList;
                    }
                    else
                    {
                        // The text-only cache is dropped whenever a key-based search runs.
                        LastDocumentsTextList = null;
                        // Cleared until the loop below completes, so a cancelled run leaves no
                        // partial list to reuse.
                        LastDocumentsTextAndKeysList = null;
                        foreach (var ci in ContentKeys)
                        {
                            if (ctx.IsCancellationRequested)
                                return;

                            // Text of two or more characters uses full-text search; shorter or
                            // null text lists every document for the key. SearchRecursive chooses
                            // between the recursive and the single-key repository call.
                            if (textToSearch != null && textToSearch.Length > 1)
                            {
                                if (ci.SearchRecursive)
                                    documents.AddRange(repository.FindDocumentsFullTextAndAllRecursive(textToSearch, ci.ContentKey, documentAvailabilityTypeSelected));
                                else
                                    documents.AddRange(repository.FindDocumentsFullTextForContentKey(textToSearch, ci.ContentKey, documentAvailabilityTypeSelected));

                                // LastTextToSearch is written per key, so a run cancelled midway
                                // has already updated it while LastDocumentsTextAndKeysList stays
                                // null, which still blocks a cache hit.
                                lock (SyncObject)
                                {
                                    LastTextToSearch = textToSearch;
                                }
                            }
                            else
                            {
                                if (ci.SearchRecursive)
                                    documents.AddRange(repository.GetAllRecursive(ci.ContentKey, documentAvailabilityTypeSelected, String.Empty));
                                else
                                    documents.AddRange(repository.GetAllForContentKey(ci.ContentKey, documentAvailabilityTypeSelected, String.Empty));

                                lock (SyncObject)
                                {
                                    LastTextToSearch = textToSearch;
                                }
                            }
                        }

                        LastDocumentsTextAndKeysList = documents;
                    }
                }
                else
                {
                    // With no keys selected, the filter frame is hidden unless another filter is
                    // active.
                    if (!anyFilterSelected)
                    {
                        Messenger.Send(MessageKeys.ShowFilterFrame, false);
                    }

                    if (ctx.IsCancellationRequested)
                    {
                        return;
                    }

                    // search everythings using only text   
                    if (textToSearch != null && textToSearch.Length > 1)
                    {
                        // Text-only results are reused when the text and availability type match
                        // the previous run and a text list was stored.
                        if ((textToSearch == LastTextToSearch) && LastDocumentsTextList != null &&  LastDocumentAvailabilityTypeSelected == documentAvailabilityTypeSelected)
                        {
                            documents = LastDocumentsTextList;
                        }
                        else
                        {
                            documents.AddRange(repository.FindDocumentsFullText(textToSearch, documentAvailabilityTypeSelected));
                            // The list is stored before the favorites, flagged and other filters
                            // below, so the cache holds the unfiltered full-text results.
                            LastDocumentsTextList = documents;

                            lock (SyncObject)
                            {
                                LastTextToSearch = textToSearch;
                            }
                        }
                    }
                    else if (isCategoryTypeSelected || isExtensionTypeSelected || isInternalFilterSelected)
                    {
                        // Without text, the category and format filters query the repository
                        // directly; an unset category falls back to DocumentCategory.MoreRest and
                        // an unset format to an empty string.
                        var category = isCategoryTypeSelected
                            ? CategoryFilterList.ElementAt(categoryFilterIndex).Item2
                            : DocumentCategory.MoreRest;
                        var extension = isExtensionTypeSelected
                            ? ExtensionFilterList.ElementAt(extensionFilterIndex)
                            : string.Empty;
                        

                        documents.AddRange(repository.GetAllByFormatAndCategory(documentAvailabilityTypeSelected, extension, category));
                    }
                    else
                    {
                        // With no text and no category, format or internal filter, only favorites
                        // and flagged documents are fetched; with neither set, documents stays
                        // empty.
                        if (ShowFavorites)
                        {
                            documents.AddRange(repository.GetAllFavoriteDocuments(documentAvailabilityTypeSelected));
                        }
                        if (ShowFlaggedDocuments)
                        {
                            documents.AddRange(repository.GetAllFlaggedDocuments(documentAvailabilityTypeSelected));
                        }
                    }
                    // The most recent documents for the selected language and country are loaded
                    // only when EmptySearch holds and the text is empty; a null text fails the
                    // lifted comparison.
                    if (EmptySearch &&
                        textToSearch?.Length < 1)
                    {
                        EmptySearchDocumentsList = ToViewItems(repository.GetMostRecentDocuments(documentAvailabilityTypeSelected,SelectedDocumentsLanguage,UserCurrentSettings.Country)); 
                    }
                }
            }
           
            // Favorites and flagged filters are applied again to every result set, so text and key
            // searches also return only matching documents; with both set, a document must be
            // both.
            if (ShowFavorites)
            {
                documents = documents.Where(doc => doc.Favorite).ToList();
            }
            if (ShowFlaggedDocuments)
            {
                documents = documents.Where(doc => doc.IsFlagged).ToList();
            }

            // Duplicates by DocumentId are collapsed, keeping the first occurrence; for example, a
            // document found under two selected keys appears once.
            documents = documents.GroupBy(x => x.DocumentId).Select(g => g.First()).ToList();

            // applying filters
            if (isCategoryTypeSelected)
            {
                if (ctx.IsCancellationRequested)
                    return;

                // Each category filter entry pairs a label, used in the log, with the
                // DocumentCategory compared against each document.
                var documentCategory = CategoryFilterList.ElementAt(categoryFilterIndex);
                logMessage.Append($"Category filter: {documentCategory.Item1} ");
                documents = documents.Where((document => document.Category == documentCategory.Item2)).ToList();
            }

            if (isExtensionTypeSelected)
            {
                if (ctx.IsCancellationRequested)
                    return;

                var fileExtension = ExtensionFilterList.ElementAt(extensionFilterIndex);
                logMessage.Append($"Extension filter: {fileExtension} ");
                documents = documents.Where(document => document.FileExtension == fileExtension).ToList();
            }
            
            if (isInternalFilterSelected)
            {
                logMessage.Append($"Internal filter is internal: {documentAvailabilityTypeSelected} ");
            }

            // The availability type is recorded only after the queries, so the next run's cache
            // checks compare against this run's value.
            LastDocumentAvailabilityTypeSelected = documentAvailabilityTypeSelected;

            if (ShowFlaggedDocuments)
            {
                logMessage.Append("Flagged documents filter is enabled. ");
            }
            if (ShowFavorites)
            {
                logMessage.Append("Favorites documents filter is enabled. ");
            }

            if (!String.IsNullOrEmpty(textToSearch))
            {
                logMessage.Append($"Search: {textToSearch}");
            }

            // A cancelled run returns before tracking and before Items changes, so the last
            // completed results stay shown.
            if (ctx.IsCancellationRequested)
                return;

            GoogleAnalyticsGateway.TrackAction(DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics.Actions.View,
               logMessage.ToString());

            // Results are ordered by title, then kept only if IsDocumentInProperLanguage accepts
            // them for the language captured at the start.
            var toDocumentationListItem = ToViewItems(documents.OrderBy(document => document.Title)
                .Where(doc => IsDocumentInProperLanguage(doc, selectedLanguage))).ToList();

            // In flagged mode the selection is cleared and every unchecked item is checked through
            // its CheckCommand on the main thread; an empty result hides the menu instead.
            if (ShowFlaggedDocuments)
            {
                SelectedViewItems.Clear();

                foreach (ContextMenuViewItem<DocumentationListItem> contextMenuViewItem in toDocumentationListItem)
                {
                    if (!contextMenuViewItem.IsChecked)
                    {
                        Device.BeginInvokeOnMainThread(() => contextMenuViewItem.CheckCommand?.Execute(null));
                    }
                }

                if (!toDocumentationListItem.Any())
                {
                    Device.BeginInvokeOnMainThread(() => HideMenuCommand?.Execute(null));
                }
            }

            Items = toDocumentationListItem;

            // This mirrors the check that loaded EmptySearchDocumentsList above, so in that case
            // the recent documents replace the computed list.
            if (EmptySearch &&
               textToSearch?.Length < 1)
            {
                Items = EmptySearchDocumentsList;
            }

            lock (SyncObject)
            {
                // IsSourceChanged is set under SyncObject after Items, marking that a new result
                // list is ready.
                IsSourceChanged = true;
            }
        }
    }
}
