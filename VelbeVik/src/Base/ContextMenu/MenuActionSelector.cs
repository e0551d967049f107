/*
 * Works out which context-menu actions to offer for one or several selected items in the
 * portfolio, full-text search results, document detail, local documents and content lists. Each
 * public method builds a set from the private per-kind base sets for documents, folders and
 * products, then adjusts it using the item's flags and local document status. The portfolio and
 * search multi-selection methods start from every enum value and intersect with each kind's set,
 * so only actions valid for every kind present survive. Every path except unavailable portfolio
 * documents ends in OrderActions, which removes duplicates and sorts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Search;
using VelbeVik.Utilities;
using Xamarin.Forms;
using VelbeVik.Services.Interfaces;

namespace VelbeVik.Base.ContextMenu
{
    public class MenuActionSelector
    {
        /// <summary>
        /// Resolved once per instance when fields initialize; used for offline-availability checks
        /// and for local document lookups by Guid or by id pair.
        /// </summary>
        private readonly ILocalDocumentService _localDocumentService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<ILocalDocumentService>();
        /// <summary>
        /// Read only in SingleDocumentActions, to decide whether Share stays on internal documents.
        /// </summary>
        private readonly IUserCurrentSettings _userCurrentSettings = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IUserCurrentSettings>();

        /// <summary>
        /// Each access builds a new set holding every MenuAction value, so callers can intersect it
        /// in place without affecting later calls.
        /// </summary>
        private static ISet<MenuAction> AllActions => new HashSet<MenuAction>(Enum.GetValues(typeof(MenuAction)).Cast<MenuAction>());

        //if there are no items in context menu we don't need to show the context menu view at all
        private static ISet<MenuAction> NoActions => new HashSet<MenuAction>();

        //////////////////////// PORTFOLIO ////////////////////////////////
        public IEnumerable<MenuAction> PortfolioSingleActions(PortfolioContentBO item)
        {
            ISet<MenuAction> actions;

            if (item.IsDocument)
            {
                if (item.IsUnavailable)
                {
                    // Returns a one-element set directly, without passing through OrderActions.
                    return new HashSet<MenuAction> { MenuAction.Remove };
                }


                // LocalDocument and UserDocument items are looked up by the Guid in ContentKey, and
                // an unparsable key is looked up as Guid.Empty. Any other type gets the not-offline
                // set: AddToPortfolio, SendEmail and Download.
                DocumentStatus status = item.Type == DRAVEVIO.DRASALIN.CommunicationModel.Enum.LinkedItemType.LocalDocument
                    || item.Type == DRAVEVIO.DRASALIN.CommunicationModel.Enum.LinkedItemType.UserDocument ? GetDocumentStatus(Guid.TryParse(item.ContentKey, out var docGuid) ? docGuid : Guid.Empty) : DocumentStatus.Empty;
                // DocumentStatus is a struct, so this changes only the local copy; the portfolio
                // item's flag replaces whatever the repository lookup found.
                status.IsInternal = item.IsInternal;
                actions = SingleDocumentActions(status);
                // Rename is dropped for every portfolio document, even one that
                // SingleDocumentActions marked as user-created.
                actions.Remove(MenuAction.Rename);

                // Remove follows the item's predefined flag, not the document status:
                // non-predefined items always get it, and predefined ones lose it even when a
                // user-created or persistent status added it.
                if (!item.IsPredefined)
                {
                    actions.Add(MenuAction.Remove);
                }
                else if (actions.Contains(MenuAction.Remove))
                {
                    actions.Remove(MenuAction.Remove);
                }

                // Download is removed only for an offline copy that is not flagged as updated;
                // when IsUpdated is set, Download stays.
                if (item.IsOfflineAvailable && !item.IsUpdated)
                {
                    actions.Remove(MenuAction.Download);
                }
            }
            else if (item.IsFolder)
            {
                // Folders return early, so the Copy and AddToPortfolio added at the end of the
                // method never apply here; Copy is added only when ContentKey is non-empty.
                actions = SingleFolderActions(item.IsPredefined);

                if (!string.IsNullOrEmpty(item.ContentKey))
                {
                    actions.Add(MenuAction.Copy);
                }


                return OrderActions(actions);
            }
            else
            {
                // Any item that is neither a document nor a folder is handled as a product.
                actions = SingleProductActions();

                if (!item.IsPredefined)
                {
                    actions.Add(MenuAction.Remove);
                }
            }

            // Shared tail for documents and products; adding an action already in the set has no
            // effect.
            actions.Add(MenuAction.Copy);
            actions.Add(MenuAction.AddToPortfolio);

            return OrderActions(actions);
        }

        public IEnumerable<MenuAction> PortfolioMultipleActions(IEnumerable<PortfolioContentBO> items)
        {
            // Materialized once so the several Where/Any passes below do not re-run a lazy source.
            IList<PortfolioContentBO> portfolioItems = items as IList<PortfolioContentBO> ?? items.ToList();
            if (!portfolioItems.Any())
            {
                return NoActions;
            }

            var actions = AllActions;

            List<PortfolioContentBO> folders = portfolioItems.Where(x => x.IsFolder).ToList();
            if (folders.Any())
            {
                // A single folder decides the whole result: the set becomes {Remove} or empty,
                // documents and products are ignored, and Copy/AddToPortfolio are not added. For
                // example, two non-predefined folders plus a document give {Remove}.
                ISet<MenuAction> folderActions = MultipleFolderActions(folders.Any(x => x.IsPredefined));
                actions.IntersectWith(folderActions);
                return OrderActions(actions);
            }

            List<PortfolioContentBO> documents = portfolioItems.Where(x => x.IsDocument).ToList();
            if (documents.Any())
            {
                // If no document is user-created, the base set is SendEmail, Download and
                // AddToPortfolio; otherwise it is AddToPortfolio alone.
                ISet<MenuAction> documentActions = MultipleDocumentActions(documents.All(x => !x.IsUserCreated));

                if (documents.All(x => !x.IsPredefined))
                {
                    documentActions.Add(MenuAction.Remove);
                }

                // Download is kept if any document lacks an offline copy or is updated. For
                // example, A offline and current plus B not offline keeps Download; only an
                // all-offline, all-current selection removes it.
                if (documents.Any(x => !x.IsOfflineAvailable || x.IsUpdated))
                {
                    documentActions.Add(MenuAction.Download);
                }
                else
                {
                    documentActions.Remove(MenuAction.Download);
                }

                actions.IntersectWith(documentActions);
            }

            // Products are the items that are neither documents nor folders.
            List<PortfolioContentBO> products = portfolioItems.Where(x => !x.IsDocument && !x.IsFolder).ToList();
            if (products.Any())
            {
                ISet<MenuAction> productActions = MultipleProductActions();

                if (products.All(x => !x.IsPredefined))
                {
                    productActions.Add(MenuAction.Remove);
                }

                // For a mixed selection of non-predefined, non-user-created documents and
                // products, {SendEmail, Download, AddToPortfolio, Remove} intersected with
                // {AddToPortfolio, SendEmail, Remove} leaves {AddToPortfolio, SendEmail, Remove}.
                actions.IntersectWith(productActions);
            }

            // Added after all intersections, so every non-folder selection offers Copy and
            // AddToPortfolio whatever kinds it mixes.
            actions.Add(MenuAction.Copy);
            actions.Add(MenuAction.AddToPortfolio);

            return OrderActions(actions);
        }

        public IEnumerable<MenuAction> MySelectionSingleActions(DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContainer item)
        {
            // Converts the container into a portfolio item so that the same portfolio rules apply.
            PortfolioContentBO contentBO = DocumentsHelpers.CreatePortfolioItem(item);
            return PortfolioSingleActions(contentBO);
        }
        public IEnumerable<MenuAction> MySelectionMultipleActions(IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContainer> items)
        {
            IEnumerable<PortfolioContentBO> contentBO = DocumentsHelpers.CreatePortfolioContentBOList(items);
            return PortfolioMultipleActions(contentBO);
        }

        //////////////////////// FULL TEXT SEARCH ////////////////////////
        public IEnumerable<MenuAction> FullTextSearchSingleActions(FullTextSearchResultItem item)
        {
            ISet<MenuAction> actions;
            // The checks are ordered: a result with a Document is treated as a document even if it
            // also has Content, and Content takes precedence over the PisSearchItem check.
            if (item.Document != null)
            {
                DocumentStatus status = GetDocumentStatus(item.Document.DravevioDocumentId, item.Document.DravevioDocumentPartId);
                status.IsInternal = item.Document.IsInternal;
                actions = SingleDocumentActions(status);
            }
            else if (item.Content != null)
            {
                actions = SingleProductActions();
                // A null, empty or whitespace-only link counts as absent: Link2 enables
                // OpenProductBrowser and Link1 enables OpenProductPage.
                if (!string.IsNullOrWhiteSpace(item.Content?.Link2))
                {
                    actions.Add(MenuAction.OpenProductBrowser);
                }
                if (!string.IsNullOrWhiteSpace(item.Content?.Link1))
                {
                    actions.Add(MenuAction.OpenProductPage);
                }
            }
            else if (item is PisSearchItem)
            {
                actions = SingleProductActions();
            }
            else
            {
                // Results of no recognized kind get an empty set, which yields no menu entries.
                actions = new HashSet<MenuAction>();
            }
            return OrderActions(actions);
        }

        public IEnumerable<MenuAction> FullTextSearchMultipleActions(IEnumerable<FullTextSearchResultItem> items)
        {
            IList<FullTextSearchResultItem> fulltextSearchItems = items as IList<FullTextSearchResultItem> ?? items.ToList();
            if (!fulltextSearchItems.Any())
            {
                return NoActions;
            }

            var actions = AllActions;

            List<FullTextSearchResultItem> documents = fulltextSearchItems.Where(x => x.Document != null).ToList();
            if (documents.Any())
            {
                // Each document's offline availability is queried before any intersection.
                List<bool> isDocumentInPortfolio = documents.Select(x => _localDocumentService.IsOfflineAvailable(x.Document.DravevioDocumentId, x.Document.DravevioDocumentPartId)).ToList();
                ISet<MenuAction> documentActions = MultipleDocumentActions(true);
                actions.IntersectWith(documentActions);

                // Remove is added after the document intersection, so one offline document is
                // enough to offer Remove for the whole selection.
                if (isDocumentInPortfolio.Any(x => x == true))
                {
                    actions.Add(MenuAction.Remove);
                }
            }

            // Both content results and PisSearchItem results restrict the set to product actions;
            // results of neither kind leave it unchanged.
            List<FullTextSearchResultItem> products = fulltextSearchItems.Where(x => x.Content != null || x is PisSearchItem).ToList();
            if (products.Any())
            {
                ISet<MenuAction> productActions = MultipleProductActions();
                actions.IntersectWith(productActions);
            }

            return OrderActions(actions);
        }

        //////////////////////// DOCUMENT DETAIL ////////////////////////
        public IEnumerable<MenuAction> DocumentDetailSingleActions(DocumentItem item)
        {
            DocumentStatus status = GetDocumentStatus(item.DravevioDocumentId, item.DravevioDocumentPartId);
            status.IsInternal = item.IsInternal;
            ISet<MenuAction> actions = SingleDocumentActions(status);

            return OrderActions(actions);
        }

        public IEnumerable<MenuAction> DocumentDetailMultipleActions(IEnumerable<DocumentItem> items)
        {
            // There is no empty check: an empty selection yields SendEmail, Download and
            // AddToPortfolio without Remove.
            List<bool> isDocumentInPortfolio = items.ToList().Select(x => _localDocumentService.IsOfflineAvailable(x.DravevioDocumentId, x.DravevioDocumentPartId)).ToList();

            ISet<MenuAction> actions = MultipleDocumentActions(true);

            if (isDocumentInPortfolio.Any(x => x == true))
            {
                actions.Add(MenuAction.Remove);
            }

            return OrderActions(actions);
        }

        ///////////// LOCAL DOCUMENTS ///////////////////////
        public IEnumerable<MenuAction> LocalDocumentSingleActions(LocalDocumentBO item)
        {
            // The status comes straight from the given local document, so it counts as
            // offline-available; Copy is added on top.
            ISet<MenuAction> actions = SingleDocumentActions(GetDocumentStatus(item));
            actions.Add(MenuAction.Copy);
            return OrderActions(actions);
        }

        public IEnumerable<MenuAction> LocalDocumentultipleActions(IEnumerable<LocalDocumentBO> items)
        {
            // Remove and Copy are added for every selection, whether or not it includes
            // user-created documents.
            ISet<MenuAction> actions = MultipleDocumentActions(items.All(x => !x.IsCreatedByUser));
            actions.Add(MenuAction.Remove);
            actions.Add(MenuAction.Copy);
            return OrderActions(actions);
        }

        //////////////////////// C+E CONTENT ////////////////////////
        public IEnumerable<MenuAction> AzItemSingleActions(ContentItem item)
        {
            // Returns the fixed product set regardless of the item.
            ISet<MenuAction> actions = SingleProductActions();
            return OrderActions(actions);
        }

        public IEnumerable<MenuAction> AzItemMultipleActions(IEnumerable<ContentItem> items)
        {
            ISet<MenuAction> actions = MultipleProductActions();
            return OrderActions(actions);
        }


        //////////////////////// DOCUMENTS ////////////////////////
        private ISet<MenuAction> SingleDocumentActions(DocumentStatus status)
        {
            // Every single-document set starts with AddToPortfolio.
            var actions = new HashSet<MenuAction> { MenuAction.AddToPortfolio };

            // User-created documents get Rename, Remove and, for videos, Edit; the early return
            // keeps SendEmail, Share and Download off them.
            if (status.IsUserCreated)
            {
                actions.Add(MenuAction.Rename);
                actions.Add(MenuAction.Remove);

                if (status.CanEdit)
                {
                    actions.Add(MenuAction.Edit);
                }

                return actions;
            }

            if (status.IsOfflineAvailable)
            {
                // OpenInExternalApp is offered only when running on UWP.
                if (Device.RuntimePlatform == Device.UWP)
                {
                    actions.Add(MenuAction.OpenInExternalApp);
                }

                actions.Add(MenuAction.SendEmail);
                actions.Add(MenuAction.Share);
                // Share is removed for internal documents unless the user settings allow it there.
                if (status.IsInternal && !_userCurrentSettings.IsShareButtonOnInternalDocumentsVisible)
                {
                    actions.Remove(MenuAction.Share);
                }
                if (status.CanEdit)
                {
                    actions.Add(MenuAction.Edit);
                }
                // Remove is offered for offline documents only when their local copy is
                // persistent.
                if (status.IsPersistent)
                {
                    actions.Add(MenuAction.Remove);
                }
                actions.Add(MenuAction.Download);

                return actions;
            }

            // Documents without a local copy get only AddToPortfolio, SendEmail and Download.
            actions.Add(MenuAction.SendEmail);
            actions.Add(MenuAction.Download);

            return actions;
        }

        /// <summary>
        /// True when no selected document is user-created; that case also allows SendEmail and
        /// Download.
        /// </summary>
        private ISet<MenuAction> MultipleDocumentActions(bool noneUserCreated)
        {
            if (noneUserCreated)
            {
                return new HashSet<MenuAction> { MenuAction.SendEmail, MenuAction.Download, MenuAction.AddToPortfolio };
            }

            return new HashSet<MenuAction> { MenuAction.AddToPortfolio };
        }

        //////////////////////// FOLDERS ////////////////////////
        private ISet<MenuAction> SingleFolderActions(bool isPredefined)
        {
            // Predefined folders get an empty set, so the folder branch of PortfolioSingleActions
            // offers at most Copy.
            if (!isPredefined)
            {
                return new HashSet<MenuAction> { MenuAction.Remove, MenuAction.Rename };
            }

            return new HashSet<MenuAction>();
        }

        /// <summary>
        /// A single predefined folder in the selection removes Remove for all of them.
        /// </summary>
        private ISet<MenuAction> MultipleFolderActions(bool anyPredefined)
        {
            if (!anyPredefined)
            {
                return new HashSet<MenuAction> { MenuAction.Remove };
            }

            return new HashSet<MenuAction>();
        }

        //////////////////////// PRODUCTS ////////////////////////
        private ISet<MenuAction> SingleProductActions()
        {
            return new HashSet<MenuAction> { MenuAction.AddToPortfolio, MenuAction.SendEmail };
        }

        private ISet<MenuAction> MultipleProductActions()
        {
            return new HashSet<MenuAction> { MenuAction.AddToPortfolio, MenuAction.SendEmail };
        }


        /// <summary>
        /// Sorts by the enum's numeric values, so menu order follows MenuAction's values and not
        /// the order in which actions were added.
        /// </summary>
        private IEnumerable<MenuAction> OrderActions(IEnumerable<MenuAction> actions)
        {
            return actions.Distinct().OrderBy(x => x);
        }

        private DocumentStatus GetDocumentStatus(Guid localDocumentGid)
        {
            // A key that could not be parsed arrives here as Guid.Empty and is still looked up.
            LocalDocumentBO localDocument = _localDocumentService.GetDocumentByGuid(localDocumentGid);
            return GetDocumentStatus(localDocument);
        }

        private DocumentStatus GetDocumentStatus(string dravevioDocumentId, string dravevioDocumentPartId)
        {
            LocalDocumentBO localDocument = _localDocumentService.GetDocument(dravevioDocumentId, dravevioDocumentPartId);
            return GetDocumentStatus(localDocument);
        }

        /// <summary>
        /// With no local document every flag stays false; otherwise a unit of work is created, used
        /// to read the document's IsInternal flag, and disposed within this call.
        /// </summary>
        private DocumentStatus GetDocumentStatus(LocalDocumentBO localDocument)
        {
            bool isInternal = false;
            if (localDocument != null)
            {
                using (var unitOfWork = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Services.Base.UnitOfWork.IUnitOfWorkFactory>().Create())
                {
                    var documentRepository = new DocumentItemRepository(unitOfWork);
                    var documentItem = documentRepository.Get(localDocument.DravevioDocumentId, localDocument.DravevioDocumentPartId);
                    if (documentItem != null)
                    {
                        isInternal = documentItem.IsInternal;
                    }
                }
            }
            // CanEdit is true only when the local path's media type is Video.
            return new DocumentStatus
            {
                IsOfflineAvailable = localDocument != null,
                IsUserCreated = localDocument?.IsCreatedByUser ?? false,
                CanEdit = MediaUtility.GetFileMediaType(localDocument?.LocalPath) == DRAVEVIO.DRASALIN.CommunicationModel.Enum.MediaType.Video,
                IsPersistent = localDocument?.IsPersistent ?? false,
                IsInternal = isInternal
            };
        }

        /// <summary>
        /// Being a struct, each status is copied on assignment, so callers can set IsInternal on
        /// their own copy without affecting other lookups.
        /// </summary>
        private struct DocumentStatus
        {
            public bool IsOfflineAvailable { get; set; }
            public bool IsUserCreated { get; set; }
            public bool CanEdit { get; set; }
            public bool IsPersistent { get; set; }
            public bool IsInternal { get; set; }
            /// <summary>
            /// Every flag here, including the unset IsPersistent and IsInternal, is false, the same
            /// as default(DocumentStatus).
            /// </summary>
            public static DocumentStatus Empty => new DocumentStatus { IsOfflineAvailable = false, IsUserCreated = false, CanEdit = false };
        }
    }
}
