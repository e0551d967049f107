/*
 * Backs a portfolio list view with a context menu: it turns portfolio content into view items,
 * opens each item by its kind, and carries out menu actions mostly by calling helpers and then
 * rebuilding the list with FillViewItems. Derived classes supply the portfolio, the current
 * folder, the way Items is filled and how drag moves are applied. Editing depends on three things
 * at once: no update running, the portfolio not read-only, and the natural sort order. The
 * constructor subscribes to the editing-enabled message, OnViewDisappearing removes that
 * subscription, and OnBackAsync registers it again. Entering sales mode first checks for documents
 * that are not offline and, if any exist, asks the user through a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Models;
using VelbeVik.Navigator;
using VelbeVik.Services.Clipboard;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Update;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.DocumentsManager;
using VelbeVik.SubViews.FullTextSearch;
using ContentItemType = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType;
using PresentationMode = VelbeVik.Services.Portfolio.PresentationMode;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Icons;
using VelbeVik.Utilities.Messaging;
using VelbeVik.VmServices;
using VelbeVik.VmServices.Portfolio;
using Xamarin.Forms;
using GenericViewModel = VelbeVik.Base.GenericViewModel;

namespace VelbeVik.SubViews.Portfolios
{
    /// <summary>
    /// Generic over PortfolioContentBO; the folder being shown comes from the derived class through
    /// CurrentFolderGid, and the list contents through FillViewItems.
    /// </summary>
    public abstract class PortfolioContextMenuViewModel : MenuActionViewModel<PortfolioContentBO>, GenericViewModel.INavigable, IBackable, GenericViewModel.ISortableViewModel
    {
        private readonly IDocumentService _documentService;
        private readonly INavigationElementService _navigationElementService;
        private readonly IPresentationService _presentationService;
        private readonly IClipboardService _clipboardService;
        private readonly IMySelectionDocumentsHelper _mySelectionDocumentsHelper;
        private readonly IIconProvider _iconProvider;
        private readonly ISubProductService _subProductService;
        private readonly ITrackingService _trackingService;
        private readonly IPortfolioMenuActionsHelper _portfolioMenuActionsHelper;
        private readonly IExternalAppOpener _appOpener;
        private readonly IPisService _pisService;
        private readonly INetworkManager _networkManager;
        /// <summary>
        /// Raw value set by the IsEditingEnabled setter; the getter also requires natural sort
        /// order.
        /// </summary>
        private bool _isEditingEnabled;
        /// <summary>
        /// Set to true in the constructor and cleared in OnViewDisappearing, so the messenger
        /// unsubscribe runs only while a subscription is recorded.
        /// </summary>
        private bool _subscribed;
        protected readonly ILocalDocumentService LocalDocumentService;
        protected readonly IMessenger MessengerInstance;
        protected readonly INavigator Navigator;
        protected readonly IPortfolioService PortfolioService;
        protected readonly IUpdateService UpdateService;
        protected readonly IShareService ShareService;
        /// <summary>
        /// Cache for AvailableSortOrders, built on first read and reused afterwards.
        /// </summary>
        private List<string> _sortOrderLabels;
        /// <summary>
        /// Starts as Natural; any other order turns IsEditingEnabled off.
        /// </summary>
        protected PortfolioSortOrders SortOrder = PortfolioSortOrders.Natural;
        /// <summary>
        /// Guard for PasteContent: a paste started while another is still running returns at once.
        /// </summary>
        private bool _operating;
        public DelegateCommand MoveContentCommand { get; }
        public DelegateCommand PasteCommand { get; }
        public DelegateCommand CreateFolderCommand { get; set; }
        public DelegateCommand RunSalesModeCommand { get; set; }
        public event EventHandler OnRefresh;

        public abstract PortfolioMeta PortfolioModel { get; set; }
        /// <summary>
        /// Parsed with Guid.TryParse wherever it is used, so a null or non-GUID value becomes
        /// Guid.Empty.
        /// </summary>
        protected abstract string CurrentFolderGid { get; }
        protected abstract Guid PortfolioGid { get; set; }
        protected abstract void FillViewItems();
        protected abstract Task MoveContent(ReorderItemsCommandParameter parameter);

        protected PortfolioContextMenuViewModel(
            IDocumentService documentService,
            INavigationElementService navigationElementService,
            IPresentationService presentationService,
            IClipboardService clipboardService,
            IMySelectionDocumentsHelper mySelectionDocumentsHelper,
            IIconProvider iconProvider,
            ILocalDocumentService localDocumentService,
            IMessenger messenger,
            INavigator navigator,
            IPortfolioService portfolioService,
            IUpdateService updateService,
            ISubProductService subProductService,
            IShareService shareService,
            ITrackingService trackingService,
            IPortfolioMenuActionsHelper portfolioMenuActionsHelper,
            IExternalAppOpener appOpener,
            IPisService pisService,
            INetworkManager networkManager)
        {
            _documentService = documentService;
            _navigationElementService = navigationElementService;
            _presentationService = presentationService;
            _clipboardService = clipboardService;
            _mySelectionDocumentsHelper = mySelectionDocumentsHelper;
            _iconProvider = iconProvider;
            LocalDocumentService = localDocumentService;
            MessengerInstance = messenger;
            Navigator = navigator;
            PortfolioService = portfolioService;
            UpdateService = updateService;
            _subProductService = subProductService;
            ShareService = shareService;
            _trackingService = trackingService;
            _portfolioMenuActionsHelper = portfolioMenuActionsHelper;
            _appOpener = appOpener;
            _pisService = pisService;
            _networkManager = networkManager;

            // Move and CreateFolder have no CanExecute predicate; RunSales requires the
            // presentation not to be paused, and Paste requires suitable clipboard content.
            MoveContentCommand = new DelegateCommand<ReorderItemsCommandParameter>(async (param) => { await MoveContent(param); });
            CreateFolderCommand = new DelegateCommand(async () => { await CreateFolderAction(); });
            RunSalesModeCommand = new DelegateCommand(RunSalesMode, CanRunSales);
            PasteCommand = new DelegateCommand(async () => { await PasteAction(); }, CanPasteContent);

            // Marks the subscription made on the next line so OnViewDisappearing knows to remove
            // it.
            _subscribed = true;
            // Every editing-enabled message reevaluates editing through UpdateIsEditingEnabled.
            MessengerInstance.Subscribe(this, MessageKeys.EditingEnabledChanged, a => UpdateIsEditingEnabled());
        }

        /// <summary>
        /// ActionSelector decides which menu actions a single item offers; the *CanExecute
        /// overrides below all return true.
        /// </summary>
        protected override IEnumerable<MenuAction> SingleItemActionSelector(PortfolioContentBO item)
        {
            return ActionSelector.PortfolioSingleActions(item);
        }

        protected override IEnumerable<MenuAction> MultipleItemsActionSelector(IEnumerable<PortfolioContentBO> items)
        {
            return ActionSelector.PortfolioMultipleActions(items);
        }

        public bool IsReadOnly { get; set; }

        public bool IsPredefined { get; set; }

        public bool IsEditingEnabled
        {
            get
            {
                // Editing needs both the flag and natural order; for example, the flag is true but
                // the list is sorted by another order, so the result is false.
                return _isEditingEnabled && SortOrder == PortfolioSortOrders.Natural;
            }
            set
            {
                _isEditingEnabled = value;
            }
        }

        public virtual Task OnNavigatedTo(object parameter)
        {
            // Read-only portfolios are never editable on navigation. The messenger callback
            // applies the same check.
            IsEditingEnabled = !UpdateService.IsDuringUpdate && !IsReadOnly;
            FillViewItems();

            return Task.FromResult(true);
        }

        /// <summary>
        /// Recomputes editing state on return, because an update may have started or ended while
        /// another view was shown.
        /// </summary>
        public Task OnBackAsync()
        {
            UpdateIsEditingEnabled();
            // Registers the callback again if OnViewDisappearing removed it.
            if (!_subscribed)
            {
                MessengerInstance.Subscribe(this, MessageKeys.EditingEnabledChanged, a => UpdateIsEditingEnabled());
            }
            // Selection is cleared before the list is rebuilt.
            UnselectAllItems();
            FillViewItems();

            return Task.FromResult(true);
        }

        public override void OnViewDisappearing()
        {
            if (_subscribed)
            {
                MessengerInstance.Unsubscribe(this, MessageKeys.EditingEnabledChanged);
                _subscribed = false;
            }

            base.OnViewDisappearing();
        }

        /// <summary>
        /// Converts between the list index and PortfolioSortOrders with GetIndex/GetEnum; setting
        /// the current order again does not rebuild the list.
        /// </summary>
        public int CurrentSortIndex
        {
            get
            {
                return SortOrder.GetIndex();
            }
            set
            {
                var prevSort = SortOrder;
                SortOrder = value.GetEnum<PortfolioSortOrders>();
                if (prevSort != SortOrder)
                {
                    ReorderItems();
                }
            }
        }

        /// <summary>
        /// Ordered by the translation dictionary's keys; the list is built once and then returned
        /// from the cache.
        /// </summary>
        public IEnumerable<string> AvailableSortOrders =>
            _sortOrderLabels ?? (_sortOrderLabels = (from entry in PortfolioSortOrderHelper.GetTranslations()
                                                     orderby entry.Key
                                                     select entry.Value).ToList());

        public bool CanSort
        {
            get
            {
                // A missing model or a predefined portfolio cannot be sorted.
                return PortfolioModel != null && PortfolioModel.Kind != PortfolioKind.PredefinedPortfolio;
            }
        }

        /// <summary>
        /// Sets icons and text for one row; an icon is enabled for non-documents, folders,
        /// user-created items or offline documents, so a document that is neither downloaded nor
        /// user-created shows a disabled icon.
        /// </summary>
        protected override async void PopulateViewItem(
            ContextMenuViewItem<PortfolioContentBO> viewItem,
            PortfolioContentBO item)
        {
            viewItem.Icon = _iconProvider.GetIcon(item);
            var additionalIcons = _iconProvider.GetAdditionalElementsIcon(item);
            viewItem.IsAvailableOffline = additionalIcons.IsAvailableOffline;
            viewItem.IsIconEnabled = !item.IsDocument || item.IsFolder || item.IsUserCreated || additionalIcons.IsAvailableOffline;
            viewItem.IsUpdated = additionalIcons.IsUpdated;

            // An unavailable item shows its name with a localized suffix, no subtext, and no
            // product lookup.
            if (item.IsUnavailable)
            {
                viewItem.Text = item.GetDisplayName() + " (" + "DocumentUnavailable".Localize() + ")";
            }
            else
            {
                viewItem.Text = item.GetDisplayName();
                viewItem.SubText = item.Subtext;
                // When connected, a sub-product found for the content key with a non-empty display
                // name becomes the main text, and the item's own name moves to the subtext.
                if (_networkManager.IsConnected)
                {
                    // Because the method is async void, text set after this await arrives after
                    // the caller has already returned.
                    var pisProduct = await _pisService.GetSubProductAsync(item.ContentKey);
                    if (pisProduct != null
                        && !string.IsNullOrEmpty(pisProduct.DisplayName))
                    {
                        viewItem.Text = pisProduct.DisplayName;
                        viewItem.SubText = item.GetDisplayName();
                    }
                }
            }

            // Every row opens through the same ShowItemCommand.
            viewItem.ShowItemCommand = ShowItemCommand;
        }

        protected void RaiseContentRefreshed()
        {
            OnRefresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The assignment runs on the UI thread through Device.BeginInvokeOnMainThread, using the
        /// same rule as OnNavigatedTo.
        /// </summary>
        private void UpdateIsEditingEnabled()
        {
            Device.BeginInvokeOnMainThread(() => { IsEditingEnabled = !UpdateService.IsDuringUpdate && !IsReadOnly; });
        }

        /// <summary>
        /// Runs after a sort change; the new order takes effect only through the FillViewItems
        /// call.
        /// </summary>
        private void ReorderItems()
        {
            UnselectAllItems();
            FillViewItems();
        }

        /// <summary>
        /// Dispatches on the item kind. The order matters: documents first, then galleries,
        /// subproducts, URLs and folders, and finally anything else is resolved as a navigation element.
        /// </summary>
        protected override async Task ShowItemAction(ContextMenuViewItem<PortfolioContentBO> viewItem)
        {
            // A null row does nothing.
            if (viewItem == null) return;

            UnselectAllItems();

            var portfolioContent = viewItem.Item;

            if (portfolioContent.IsDocument)
            {
                switch (portfolioContent.Type)
                {
                    case LinkedItemType.Content:
                        // Looks up the document for the content key and part id; if it is
                        // unavailable, nothing opens.
                        var doc = _documentService.GetContentItemCorrespondingDocument(portfolioContent.ContentKey,
                            portfolioContent.DravevioDocumentPartId, false);

                        if (doc.IsUnavailable)
                        {
                            return;
                        }

                        await Navigator.ShowDocument(doc, false);
                        // After viewing, the offline state may have changed, so the flag is read
                        // again, the row is repopulated and OnRefresh is raised.
                        portfolioContent.IsOfflineAvailable = LocalDocumentService.IsOfflineAvailable(
                            doc.DravevioDocumentId, doc.DravevioDocumentPartId);
                        PopulateViewItem(viewItem, portfolioContent);
                        RaiseContentRefreshed();
                        break;

                    case LinkedItemType.LocalFile:
                        // The content key must be a GUID here; Guid.Parse throws otherwise.
                        await Navigator.ShowLocalFile(Guid.Parse(portfolioContent.ContentKey));
                        break;
                }
            }
            else if (portfolioContent.ContentType == ContentItemType.Gallery)
            {
                await Navigator.ShowView(NavigationTypeKey.MediaGallery, Guid.Parse(portfolioContent.ContentKey));
            }
            else if (portfolioContent.Type == LinkedItemType.SubProduct)
            {
                // Sub-products open through OpenProductHelper, which uses the popup manager and
                // the navigation services.
                var openProductHelper = new OpenProductHelper(Navigator, PopupManager, _subProductService, _navigationElementService);
                await openProductHelper.OpenSubProduct(portfolioContent.ContentKey);
            }
            else if (portfolioContent.Type == LinkedItemType.Url)
            {
                await OpenUrl(portfolioContent.Url);
            }
            else if (portfolioContent.IsFolder)
            {
                await Navigator.ShowView(NavigationTypeKey.PortfolioFolder, Guid.Parse(portfolioContent.ContentKey));
            }
            else
            {
                // All other items resolve to a navigation element; a Root content item maps its
                // key to a NavigationTypeKey view, and other items open as the element itself.
                var navElement =
                    _navigationElementService.GetForContentKey(portfolioContent.ContentKey, false, true);

                if (navElement.ContentItem.Type == ContentType.Root)
                {
                    await Navigator.ShowView(RootElementNames.ToNavigationTypeKey(navElement.ContentItem.Key));
                }
                else
                {
                    await Navigator.ShowView(navElement);
                }
            }
        }

        /// <summary>
        /// The tracking event is sent before any checks, so it is also recorded when sales mode is
        /// not entered.
        /// </summary>
        private async void RunSalesMode()
        {
            _trackingService.TrackEvent(EventsToTrack.SalesModeActivated.GetDescription());

            // Returns when documents are missing (the popup's buttons take over from there) or
            // when no portfolio is loaded.
            if (!await IsPortfolioAvailableForSalesMode() || PortfolioModel == null)
            {
                return;
            }            

            // A missing or invalid folder id becomes Guid.Empty.
            Guid.TryParse(CurrentFolderGid, out var currentFolderGuid);

            await PortfolioService.SetSalesModeForPortfolioAsync(PortfolioModel.Gid, currentFolderGuid);

            await Navigator.ChangeApplicationMode(PresentationMode.Sales);
        }

        /// <summary>
        /// Returns true when every document is offline. Otherwise it shows an action sheet
        /// (proceed, download, cancel) and returns false; the chosen button's callback does the
        /// follow-up.
        /// </summary>
        private async Task<bool> IsPortfolioAvailableForSalesMode()
        {
            if (!GetNotDownloadedDocuments().Any())
            {
                return true;
            }

            var proceedPopupButton = new PopupButton("Documents_Missing_Proceed".Localize(), ProceedPopupButtonClickAction);
            var downloadPopupButton = new PopupButton("Documents_Missing_Download".Localize(), DownloadPresentationDocumentsAction);
            // Cancel has no action, so choosing it only closes the sheet.
            var cancelPopupButton = new PopupButton("Documents_Missing_Cancel".Localize(), null);

            var popupButtons = new IPopupButton[] { proceedPopupButton, downloadPopupButton };
            await PopupManager.DisplayActionSheet("Documents_Missing_Body".Localize(), cancelPopupButton, null, popupButtons);

            return false;
        }

        private IEnumerable<PortfolioContentBO> GetNotDownloadedDocuments()
        {
            // Documents that are not available offline, with folders excluded.
            return PortfolioService.GetPortfolioItems(PortfolioModel)
                .Where(item => item.IsDocument)
                .Where(x => !x.IsOfflineAvailable && !x.IsFolder);
        }

        /// <summary>
        /// The same steps RunSalesMode takes after its check; the missing documents are not checked
        /// again here.
        /// </summary>
        private async Task ProceedPopupButtonClickAction()
        {
            Guid.TryParse(CurrentFolderGid, out var currentFolderGuid);

            await PortfolioService.SetSalesModeForPortfolioAsync(PortfolioModel.Gid, currentFolderGuid);

            await Navigator.ChangeApplicationMode(PresentationMode.Sales);
        }

        private async Task DownloadPresentationDocumentsAction()
        {
            // Opens the documents manager with the missing documents preselected; if nothing ends
            // up preselected, there is no navigation.
            var parameter = CreateDocumentsManagerParameter(GetNotDownloadedDocuments());
            if (!parameter.PreselectedDocumentIds.Any())
            {
                return;
            }

            await Navigator.ShowView(NavigationTypeKey.DocumentsManager, parameter, true, true, true);
        }

        private bool CanRunSales()
        {
            return !_presentationService.Paused;
        }

        private async Task CreateFolderAction()
        {
            UnselectAllItems();
            var parameter = CreateEditFolderParameter();
            await Navigator.ShowView(NavigationTypeKey.CreateFolder, parameter);
        }

        /// <summary>
        /// A new folder is created under the current folder; an unparsable folder id gives
        /// Guid.Empty as the parent.
        /// </summary>
        private EditFolderViewParameter CreateEditFolderParameter()
        {
            Guid.TryParse(CurrentFolderGid, out var parent);
            return new EditFolderViewParameter { ParentFolderGuid = parent, PortfolioGuid = PortfolioGid };
        }

        private async Task PasteAction()
        {
            UnselectAllItems();
            await PasteContent();
        }

        /// <summary>
        /// Handles clipboard entries one at a time by their type; entries of other types are
        /// skipped.
        /// </summary>
        private async Task PasteContent()
        {
            if (_operating)
            {
                return;
            }

            _operating = true;
            UnselectAllItems();
            foreach (var content in _clipboardService.GetClipboardContent())
            {
                if (content.Type == typeof(PortfolioContentBO))
                {
                    // Existing content keys and custom URLs are collected again for each entry,
                    // after any FillViewItems from the previous entry, so the helper can check for
                    // duplicates.
                    var existingDocuments = Items.Select(i => i.Item.ContentKey).ToList();
                    var existingUrls = Items.Where(i => i.Item.ContentType == ContentItemType.CustomUrl)
                                            .Select(i => new UrlItemModel { Url = i.Item.Url, UrlName = i.Item.Name })
                                            .ToList();
                    if (await _mySelectionDocumentsHelper.PasteSingleContent(content.Content, CurrentFolderGid, PortfolioGid, existingDocuments, existingUrls))
                    {
                        // The list is rebuilt only when the helper reports that something was
                        // pasted.
                        FillViewItems();
                    }
                }
                else if (content.Type == typeof(FolderModel))
                {
                    // Existing folders are compared by name; the list is always rebuilt after a
                    // folder paste.
                    var existingFolders = Items.Where(c => c.Item.Type == LinkedItemType.Folder)
                            .Select(c => c.Item.Name)
                            .ToList();
                    await _mySelectionDocumentsHelper.PasteFolder(content.Content, CurrentFolderGid, PortfolioGid, existingFolders);
                    FillViewItems();
                }
            }

            // Released only after every entry has been handled.
            _operating = false;
        }

        /// <summary>
        /// Paste is allowed only if the clipboard is non-empty, the portfolio is not predefined,
        /// and every entry is a FolderModel or a PortfolioContentBO; one entry of any other type
        /// disables paste.
        /// </summary>
        private bool CanPasteContent()
        {
            var clipboardContent = _clipboardService.GetClipboardContent().ToList();

            return clipboardContent.Any() && !PortfolioModel.IsPredefined && clipboardContent.All(x => x.Type == typeof(FolderModel) || x.Type == typeof(PortfolioContentBO));
        }

        /// <summary>
        /// When CheckIfOpenInWebView returns true the URL goes to the external app opener;
        /// otherwise it opens in the in-app browser.
        /// </summary>
        private async Task OpenUrl(string url)
        {
            if (ConnectUtils.CheckIfOpenInWebView(url))
            {
                await _appOpener.OpenUri(url);
            }
            else
            {
                await Navigator.ShowBrowser(url, true);
            }
        }

        #region MenuActionViewModel Overrides

        protected override bool AddCanExecute()
        {
            return true;
        }

        protected override async Task AddToPortfolio(IEnumerable<PortfolioContentBO> items)
        {
            await Navigator.ShowView(NavigationTypeKey.MySelection, new MySelectionViewParameter(items, false));
        }

        protected override bool RemoveCanExecute()
        {
            return true;
        }

        protected override async Task Remove(IEnumerable<PortfolioContentBO> itemsToRemove)
        {
            // The list is rebuilt after the helper removes the items from the portfolio.
            await _portfolioMenuActionsHelper.Remove(itemsToRemove, PortfolioGid);
            FillViewItems();
        }

        protected override bool EditCanExecute()
        {
            return true;
        }

        protected override async Task Edit(PortfolioContentBO item)
        {
            await _portfolioMenuActionsHelper.Edit(item);
        }

        protected override bool SendEmailCanExecute()
        {
            return true;
        }

        protected override async Task SendEmail(IEnumerable<PortfolioContentBO> items)
        {
            await _portfolioMenuActionsHelper.SendEmail(items);
        }

        protected override bool RenameCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Only galleries can be renamed: the create-folder view is reused with FolderGuid set to
        /// the gallery key. Other items are left unchanged.
        /// </summary>
        protected override async Task Rename(PortfolioContentBO item)
        {
            if (item?.ContentType == ContentItemType.Gallery)
            {
                var parameter = CreateEditFolderParameter();
                parameter.FolderGuid = Guid.Parse(item.ContentKey);
                UnselectAllItems();
                await Navigator.ShowView(NavigationTypeKey.CreateFolder, parameter);
            }
        }

        protected override bool OpenInExternalCanExecute()
        {
            return true;
        }

        protected override async Task OpenInExternal(PortfolioContentBO item)
        {
            await _portfolioMenuActionsHelper.OpenInExternal(item);
        }

        protected override bool ShareCanExecute()
        {
            return true;
        }

        protected override async Task Share(PortfolioContentBO item)
        {
            await _portfolioMenuActionsHelper.Share(item);
        }

        protected override bool DownloadCanExecute()
        {
            return true;
        }

        protected override async Task Download(IEnumerable<PortfolioContentBO> items)
        {
            // Opens the documents manager with the given items preselected.
            var parameter = CreateDocumentsManagerParameter(items);
            await Navigator.ShowView(NavigationTypeKey.DocumentsManager, parameter, true, true, true);
        }

        protected override bool CopyCanExecute()
        {
            return true;
        }

        protected override async Task Copy(IEnumerable<PortfolioContentBO> items)
        {
            // The helper receives PasteCommand along with the items.
            await _portfolioMenuActionsHelper.Copy(items, PasteCommand);
        }

        #endregion MenuActionViewModel Overrides
    }
}
