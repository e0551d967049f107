/*
 * Base view model for full-text search result lists, plus the helper it uses to open products. The
 * view model turns each result into a list row and implements the context-menu actions: portfolio,
 * editor, mail, browser links, download and delete. Each action picks one of the result's forms:
 * Document, Content, Training or PIS sub-product. Showing an item goes through OpenProductHelper,
 * whose _isOpeningProduct flag lets only one open run at a time; its CanOpenChanged event turns
 * ShowItemCommand on and off. The helper also opens products from mass notifications, choosing the
 * target view from the content type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Navigator;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Search;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.Utilities.Icons;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.SubViews.FullTextSearch
{
    public abstract class FullTextSearchViewModelBase : MenuActionViewModel<FullTextSearchResultItem>
    {
        #region Constructors

        private readonly IUrlGenerator _urlGenerator;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IIconProvider _iconProvider;
        private readonly INavigationElementService _navigationElementService;
        private readonly IMailComposer _mailComposer;
        protected readonly INavigator Navigator;
        protected OpenProductHelper OpenHelper;

        protected FullTextSearchViewModelBase(INavigator navigator, IUrlGenerator urlGenerator, ILocalDocumentService localDocumentService, IIconProvider iconProvider,
            INavigationElementService navigationElementService, IMailComposer mailComposer, Services.Pis.ISubProductService subProductService)
        {
            Navigator = navigator;

            _urlGenerator = urlGenerator;
            _localDocumentService = localDocumentService;
            _iconProvider = iconProvider;
            _navigationElementService = navigationElementService;
            _mailComposer = mailComposer;

            // The helper is built before ShowItemCommand because the command's can-execute check
            // reads OpenHelper.CanOpen. The event handler reads ShowItemCommand only when the
            // event is raised, and by then the constructor has assigned it.
            OpenHelper = new OpenProductHelper(Navigator, PopupManager, subProductService, _navigationElementService);
            // Re-evaluating ShowItemCommand here greys out "show" while a product is being opened.
            OpenHelper.CanOpenChanged += (s, e) => ShowItemCommand.ChangeCanExecute();

            // Execution goes through SwitchShowItemAction, and the command is disabled while the
            // helper reports an open in progress.
            ShowItemCommand = new DelegateCommand<ContextMenuViewItem<FullTextSearchResultItem>>(async viewItem => { await SwitchShowItemAction(viewItem); }, _ =>
            {
                return OpenHelper.CanOpen;
            });
        }

        #endregion

        #region Base class overrides

        protected override IEnumerable<MenuAction> SingleItemActionSelector(FullTextSearchResultItem item)
        {
            return ActionSelector.FullTextSearchSingleActions(item);
        }

        protected override IEnumerable<MenuAction> MultipleItemsActionSelector(IEnumerable<FullTextSearchResultItem> items)
        {
            return ActionSelector.FullTextSearchMultipleActions(items);
        }

        protected override void PopulateViewItem(ContextMenuViewItem<FullTextSearchResultItem> viewItem, FullTextSearchResultItem item)
        {
            viewItem.Text = item.Title;
            viewItem.SubText = item.ProductFamilyName;
            viewItem.Icon = _iconProvider.GetIcon(item);

            var additionalElementsIcon = _iconProvider.GetAdditionalElementsIcon(item);

            // A row is marked offline only when the result has no Content and its
            // additional-elements icon reports offline availability.
            viewItem.IsAvailableOffline = item.Content == null && additionalElementsIcon.IsAvailableOffline;
            // The icon is enabled for PIS sub-products and trainings whatever their offline state,
            // and for other results only when they are offline.
            viewItem.IsIconEnabled = item is PisSearchItem || item.Training != null || additionalElementsIcon.IsAvailableOffline;
        }

        protected override async Task ShowItemAction(ContextMenuViewItem<FullTextSearchResultItem> viewItem)
        {
            if(viewItem == null)
                return;

            bool success = true;

            // Any exception from opening, including a navigation failure, is reported as a missing
            // connection, and the popup appears only after the busy flag is cleared.
            try
            {
                IsPerformingAction = true;
                await OpenHelper.OpenProductPage(viewItem.Item);
            }
            catch (Exception)
            {
                success = false;
            }
            
            IsPerformingAction = false;

            if (!success)
            {
                await PopupManager.DisplayAlert("Search_ProductsShowAll_NoConnection_PopupTitle".Localize(), "Search_ProductsShowAll_NoConnection_PopupBody".Localize(), "OK");
            }
        }

        protected override bool AddCanExecute()
        {
            return true;
        }

        protected override async Task AddToPortfolio(IEnumerable<FullTextSearchResultItem> items)
        {
            var portfolioContentBos = new List<PortfolioContentBO>();

            // Content wins over Document when both are set, and items with neither are skipped.
            foreach (var item in items)
            {
                if (item.Content == null)
                {
                    if (item.Document != null)
                    {
                        portfolioContentBos.Add(CreatePortfolioItem(item.Document));
                    }
                }
                else
                {
                    portfolioContentBos.Add(CreatePortfolioItem(item.Content));
                }
            }

            // Navigation to the selection happens only when at least one entry was built.
            if(portfolioContentBos.Any())
                await Navigator.ShowView(NavigationTypeKey.MySelection, new MySelectionViewParameter(portfolioContentBos, false));
        }

        protected PortfolioContentBO CreatePortfolioItem(DocumentItem document)
        {
            // Documents enter the selection as PDFs keyed by their document id and part id.
            return new PortfolioContentBO(null, document.Title, document.DravevioDocumentId, LinkedItemType.User, true, false, PortfolioKind.Shared, ContentType.Pdf, false, document.DravevioDocumentPartId);
        }

        protected PortfolioContentBO CreatePortfolioItem(ContentItem content)
        {
            // Content items enter as documents keyed by the content Key, with no part id.
            return new PortfolioContentBO(null, content.Title, content.Key, LinkedItemType.User, false, false, PortfolioKind.Shared, ContentType.Document, false, null);
        }

        protected override bool EditCanExecute()
        {
            return true;
        }

        protected override async Task Edit(FullTextSearchResultItem item)
        {
            // Only documents that exist locally can be edited, and the editor is opened with the
            // local copy's Gid.
            if (!IsDocumentDownloaded(item))
                return;
            
            var documentId = item.Document.DravevioDocumentId;
            var document = _localDocumentService.GetDocument(documentId, item.Document.DravevioDocumentPartId);
            if (document != null)
                await Navigator.ShowView(NavigationTypeKey.Editor, document.Gid);
        }
        
        /// <summary>
        /// True only when the result has a Document and a local copy exists for its document id and
        /// part id.
        /// </summary>
        private bool IsDocumentDownloaded(FullTextSearchResultItem item)
        {
            if (item.Document == null)
                return false;
            
            var documentId = item.Document.DravevioDocumentId;
            return _localDocumentService.GetDocument(documentId, item.Document.DravevioDocumentPartId) != null;
        }
        
        protected override bool SendEmailCanExecute()
        {
            return true;
        }

        protected override async Task SendEmail(IEnumerable<FullTextSearchResultItem> items)
        {
            // The sequence is reused when it is already a list and is copied otherwise.
            var itemList = items as IList<FullTextSearchResultItem> ?? items.ToList();

            var adapters = new List<IMailComposerAdapter>();

            foreach (var item in itemList)
            {
                IMailComposerAdapter adapter;
                // Document takes priority over Content here, which is the reverse of
                // AddToPortfolio; results of none of the three kinds get no adapter.
                if (item.Document != null)
                {
                    adapter = new DocumentMailAdapter(item.Document, _urlGenerator);
                }
                else if (item.Content != null)
                {
                    adapter = new ContentMailAdapter(item.Content, _navigationElementService);
                }
                else if (item is PisSearchItem subproduct)
                {
                    // The sub-product is rebuilt from the result's title and PisId alone.
                    adapter = new SubProductMaiAdapter(new Services.Pis.SubProduct {ProductName = subproduct.Title, Id = subproduct.PisId});
                }
                else
                {
                    continue;
                }
                
                adapters.Add(adapter);
            }

            // Compose is called even when no adapter was created.
            await _mailComposer.Compose(adapters);
        }

        protected override bool OpenProductPageCanExecute()
        {
            return true;
        }

        protected override async Task OpenProductPage(FullTextSearchResultItem item)
        {
            // Results without Content do nothing; the product page opens Link1, and
            // OpenProductBrowser below opens Link2.
            if(item.Content != null)
                await Navigator.ShowBrowser(item.Content.Link1);
        }

        protected override bool OpenProductBrowserCanExecute()
        {
            return true;
        }

        protected override async Task OpenProductBrowser(FullTextSearchResultItem item)
        {
            if(item.Content != null)
                await Navigator.ShowBrowser(item.Content.Link2);
        }

        protected override bool DownloadCanExecute()
        {
            return true;
        }

        protected override async Task Download(IEnumerable<FullTextSearchResultItem> items)
        {
            // This uses DocumentId, not the DravevioDocumentId used elsewhere, and the LINQ query
            // is lazy, so it runs when the documents manager enumerates it.
            var documentIds = items.Where(item => item.Document != null).Select(x => x.Document.DocumentId);
            await Navigator.ShowView(NavigationTypeKey.DocumentsManager, new SubViews.DocumentsManager.DocumentsManagerParameter() { PreselectedDocumentIds = documentIds}, true, true, true);
        }

        protected override bool RemoveCanExecute()
        {
            return true;
        }

        protected override async Task Remove(IEnumerable<FullTextSearchResultItem> items)
        {
            foreach (var item in items)
            {
                // Results without a Document pass null ids, and only a local copy that is found
                // gets deleted, one item at a time in order.
                var localDocument = _localDocumentService.GetDocument(item.Document?.DravevioDocumentId, item.Document?.DravevioDocumentPartId);
                if (localDocument != null)
                {
                    await _localDocumentService.DeleteDocument(localDocument);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Opens products from search results or mass notifications and allows only one open at a time.
    /// </summary>
    public class OpenProductHelper
    {
        #region Constructors

        private readonly INavigator _navigator;
        private readonly Services.Utilities.Messaging.IPopupManager _popupManager;
        private readonly Services.Pis.ISubProductService _subProductService;
        private readonly INavigationElementService _navigationElementService;
        /// <summary>
        /// Wraps the resolved IPisService with a product-not-found message template, and
        /// OpenSubProduct uses it as the remote fallback.
        /// </summary>
        private readonly VmServices.Pis.PisServiceErrorDisplayDecorator _pisServiceErrorDisplayDecorator;

        private readonly object _locker = new object();
        /// <summary>
        /// Busy flag shared by both OpenProductPage overloads and written only under _locker.
        /// </summary>
        private bool _isOpeningProduct = false;

        public OpenProductHelper(INavigator navigator, Services.Utilities.Messaging.IPopupManager popupManager, Services.Pis.ISubProductService subProductService, INavigationElementService navigationElementService)
        {
            _navigator = navigator;
            _popupManager = popupManager;
            _subProductService = subProductService;
            _navigationElementService = navigationElementService;

            _pisServiceErrorDisplayDecorator = new VmServices.Pis.PisServiceErrorDisplayDecorator(DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Services.Pis.IPisService>(), new Utilities.Messaging.Templates.PisProductNotFoundMessage());
        }

        #endregion

        #region Public

        public event EventHandler<bool> CanOpenChanged;

        public bool CanOpen => IsOpeningProduct == false;

        public async Task OpenProductPage(FullTextSearchResultItem item)
        {
            if (item == null)
                return;

            // The check and the set happen under one lock, so two overlapping calls cannot both
            // start; the second returns at once instead of waiting.
            lock (_locker)
            {
                if (IsOpeningProduct)
                    return;

                IsOpeningProduct = true;
            }

            // Exceptions are passed on to the caller, so ShowItemAction's catch sees navigation
            // failures from this method.
            try
            {
                // The order decides the target: a PIS sub-product first, then Document, Content
                // and Training; a result with none of these does nothing.
                if (item is PisSearchItem pisSearchResultItem)
                {
                    await OpenSubProduct(pisSearchResultItem.PisId);
                }
                else if (item.Document != null)
                {
                    await _navigator.ShowDocument(item.Document, false);
                }
                else if (item.Content != null)
                {
                    var element = _navigationElementService.GetForContentKey(item.Content.Key, false, true);
                    await _navigator.ShowView(element, true);
                }
                else if (item.Training != null)
                {
                    // The unit of work stays open until the task returned by ShowModal for the
                    // training completes.
                    var uowFactory = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Services.Base.UnitOfWork.IUnitOfWorkFactory>();
                    using (var uow = uowFactory.Create())
                    {
                        var training = new Services.Base.Repository.Repository<Services.Training.TrainingItem>(uow).GetByKey(item.Training.ConnectTrainingId);
                        await _navigator.ShowModal(NavigationTypeKey.TrainingApp, training);
                    }
                }
            }
            finally
            {
                // The flag is cleared in finally, so a failed or early-ending open never leaves
                // the helper busy.
                lock (_locker)
                {
                    IsOpeningProduct = false;
                }
            }
        }

        public async Task OpenSubProduct(string contentId)
        {
            // A locally restored sub-product is used first; otherwise the product is fetched
            // remotely and stored before navigating. A null fetch result means no navigation.
            var foundProduct = _subProductService.Restore(contentId);

            if (foundProduct == null)
            {
                foundProduct = await _pisServiceErrorDisplayDecorator.GetSubProductAsync(contentId);

                if (foundProduct != null)
                {
                    await _subProductService.Store(foundProduct);
                }
                else
                {
                    return;
                }
            }

            await _navigator.ShowView(NavigationTypeKey.SubProduct, foundProduct, true, true);
        }

        public async Task OpenProductPage(DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications.MassNotificationsProduct item)
        {
            // Calls are ignored while the current view is MainFrame.
            if (item == null || _navigator.CurrentView == NavigationTypeKey.MainFrame)
                return;

            lock (_locker)
            {
                if (IsOpeningProduct)
                    return;

                IsOpeningProduct = true;
            }

            // Unlike the search-result overload, this one catches and discards exceptions, so
            // callers never see a failed open.
            try
            {

                // Upper-cases the notification's CID in place, which changes the caller's object.
                item.CID = item.CID.ToUpper();

                if (item.IsPisProduct)
                {
                    await OpenSubProduct(item.CID);
                }
                else
                {
                    // The flags passed here differ from the search path's GetForContentKey(key,
                    // false, true) call.
                    var navigationElement = _navigationElementService.GetForContentKey(item.CID, true, false);

                    if (navigationElement == null)
                    {
                        await _popupManager.DisplayErrorAlert("OpenProductHelper_CannotOpenProductPage".Localize());
                        // Returning here still runs finally, which clears the busy flag.
                        return;
                    }

                    // Content types not listed in the switch keep DocumentMasterView.
                    var viewType = NavigationTypeKey.DocumentMasterView;

                    switch (navigationElement.ContentItem.Type)
                    {
                        case ContentType.Document:
                            viewType = NavigationTypeKey.DocumentMasterView;
                            break;
                        case ContentType.Video:
                        case ContentType.PdfExternal:
                            viewType = NavigationTypeKey.VideoView;
                            break;
                        case ContentType.Html:
                            viewType = NavigationTypeKey.IntroductionView;
                            break;
                        case ContentType.Gallery:
                        case ContentType.Pictures:
                            viewType = NavigationTypeKey.GalleryView;
                            break;
                        case ContentType.ReferenceCode:
                            viewType = NavigationTypeKey.ReferenceCodeView;
                            break;
                        case ContentType.Composition:
                            viewType = NavigationTypeKey.CompositionView;
                            break;
                    }

                    await _navigator.ShowView(viewType, navigationElement, true, true);
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                lock (_locker)
                {
                    IsOpeningProduct = false;
                }
            }
        }

        private bool IsOpeningProduct
        {
            get
            {
                return _isOpeningProduct;
            }
            set
            {
                // CanOpenChanged fires only on a real change, and because every write happens
                // under _locker, the handlers run while the lock is held.
                var canOpenChanged = _isOpeningProduct != value;
                _isOpeningProduct = value;

                if (canOpenChanged)
                    CanOpenChanged?.Invoke(this, _isOpeningProduct);
            }
        }

        #endregion
    }
}
