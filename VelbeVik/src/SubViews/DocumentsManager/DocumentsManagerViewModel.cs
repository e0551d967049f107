/*
 * Builds and maintains the documents manager screen as four grouped lists of view items: documents
 * being downloaded, downloaded remote documents, user-created local files and imported files. They
 * are exposed as one flat Groups sequence, and each non-empty list starts with a header item.
 * ReloadSpecificKindDocuments rebuilds the chosen lists one caller at a time and then raises
 * GroupsChanged. It runs at construction for every kind, on a sorting message, after downloads
 * end, and after removals or downloads started here. Context menu actions are picked per selection
 * by the two action selectors and run by the overrides, which branch on whether an item's Context
 * is a LocalDocumentBO or a DocumentItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;

using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Network;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.Utilities.Icons;
using DRAVEVIO.DRASALIN.Common.Helper;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentsManager
{
    /// <summary>
    /// View model for the documents manager; it is also the navigation target that can start
    /// downloads of preselected documents, and it is detached through OnViewRemoved.
    /// </summary>
    public class DocumentsManagerViewModel : MenuActionViewModel<IDocumentsManagerFileItem>, INavigable, ICleanable
    {
        /// <summary>
        /// Created in the constructor and cancelled in OnViewRemoved.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        private readonly IDocumentService _documentService;
        private readonly IExternalAppOpener _externalAppOpener;
        private readonly IIconProvider _iconProvider;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IMailComposer _mailComposer;
        private readonly IMessenger _messenger;
        private readonly INavigator _navigator;
        private readonly INetworkManager _networkManager;
        private readonly INotificationServiceProxy _notificationsService;
        private readonly IShareService _shareService;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IWaitableDocumentDownloadManager _waitableDocumentDownloadManager;
        private readonly IPortfolioService _portfolioService;

        /// <summary>
        /// Each of the four group lists holds a header view item at index 0 followed by its
        /// document items, or nothing at all; Groups concatenates them in a fixed order.
        /// </summary>
        private readonly IList<ContextMenuViewItem<IDocumentsManagerFileItem>> _createdByUserDocumentFileItemGroup =
            new List<ContextMenuViewItem<IDocumentsManagerFileItem>>();

        private readonly IList<ContextMenuViewItem<IDocumentsManagerFileItem>> _importedDocumentFileItemGroup =
            new List<ContextMenuViewItem<IDocumentsManagerFileItem>>();

        private readonly IList<ContextMenuViewItem<IDocumentsManagerFileItem>> _dravevioDocumentsGroup =
            new List<ContextMenuViewItem<IDocumentsManagerFileItem>>();

        /// <summary>
        /// Rebuilt from the download manager's active and queued items, and shrunk one item at a
        /// time when a single download is cancelled.
        /// </summary>
        private readonly IList<ContextMenuViewItem<IDocumentsManagerFileItem>> _beingdownloadedDocumentsGroup =
            new List<ContextMenuViewItem<IDocumentsManagerFileItem>>();
        /// <summary>
        /// True while a reload is rebuilding lists; read and written only under _lockObject.
        /// </summary>
        private bool _isReloadingDocuments;

        private readonly object _lockObject = new object();

        public DocumentsManagerViewModel(INavigator navigator, IWaitableDocumentDownloadManager waitableDocumentDownloadManager,
            ILocalDocumentService localDocumentService, IDocumentService documentService, IMessenger messenger,
            INotificationServiceProxy notificationServiceProxy, INetworkManager networkManager,
            IExternalAppOpener externalAppOpener, IUrlGenerator urlGenerator, IMailComposer mailComposer, IShareService shareService, IUnitOfWorkFactory unitOfWorkFactory,
            IIconProvider iconProvider, IPortfolioService portfolioService)
        {
            _navigator = navigator;
            _messenger = messenger;
            _urlGenerator = urlGenerator;
            _mailComposer = mailComposer;
            _shareService = shareService;
            _iconProvider = iconProvider;
            _networkManager = networkManager;
            _documentService = documentService;
            _externalAppOpener = externalAppOpener;
            _unitOfWorkFactory = unitOfWorkFactory;
            _localDocumentService = localDocumentService;
            _notificationsService = notificationServiceProxy;
            _waitableDocumentDownloadManager = waitableDocumentDownloadManager;
            // Download completions trigger a delayed reload of the downloaded and downloading
            // groups; this handler is removed again in OnViewRemoved.
            _waitableDocumentDownloadManager.DownloadCompeted += WaitableDocumentDownloadManagerOnDownloadCompeted;

            // A sorting change only affects the order of downloaded remote documents, so only that
            // group is rebuilt.
            _messenger.Subscribe(this, MessageKeys.ChangeSorting, e => TaskManager.Run(async () =>
                await ReloadSpecificKindDocuments(new[] { DocumentsManagerFileItemGroupKind.PresentationDocuments })));

            _cts = new CancellationTokenSource();

            SelectAllInCategoryCommand = new DelegateCommand<DocumentsManagerFileItemGroup>(SelectAllInCategoryAction);
            CancelAllDownloadsCommand = new DelegateCommand(CancelAllDownloadsAction);
            _portfolioService = portfolioService;

            // The first load requests every enum kind; GroupDocumentsCell matches no case in the
            // reload switch and is skipped, so all four lists are built.
            TaskManager.Run(async () =>
                await ReloadSpecificKindDocuments(((DocumentsManagerFileItemGroupKind[])Enum.GetValues(typeof(DocumentsManagerFileItemGroupKind)))
                                                .Cast<DocumentsManagerFileItemGroupKind>()));
        }

        /// <summary>
        /// The global select-all button is hidden; group headers carry SelectAllInCategoryCommand
        /// to select per group instead.
        /// </summary>
        public override bool ShowSelectAllItemsButton()
        {
            return false;
        }

        public DelegateCommand SelectAllInCategoryCommand { get; }
        public DelegateCommand CancelAllDownloadsCommand { get; }

        /// <summary>
        /// Downloads come first, then downloaded remote documents, then user-created files, then
        /// imported files. An empty list contributes nothing, so its header is not shown either.
        /// </summary>
        public IEnumerable<ContextMenuViewItem<IDocumentsManagerFileItem>> Groups => _beingdownloadedDocumentsGroup
            .Concat(_dravevioDocumentsGroup)
            .Concat(_createdByUserDocumentFileItemGroup)
            .Concat(_importedDocumentFileItemGroup);
        
        public event EventHandler CleanupEvent;

        /// <summary>
        /// Raises ViewDetaching, not CleanupEvent; CleanupEvent is raised from OnViewRemoved.
        /// </summary>
        public void Cleanup()
        {
            ViewDetaching?.Invoke(this, EventArgs.Empty);
        }

        public async Task OnNavigatedTo(object parameter)
        {
            // Only a DocumentsManagerParameter starts work; any other parameter, including null,
            // leaves the screen as loaded by the constructor.
            if (parameter is  DocumentsManagerParameter documentsManagerParameter)
            {
                // The unit of work stays open until Download returns, because the await is inside
                // the using block.
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var itemRepository = new DocumentItemRepository(uow);
                    // Each stored document matching a preselected id is wrapped as a downloading
                    // item and handed to Download, which starts the fetches and then refreshes the
                    // downloading group.
                    var items = itemRepository.GetByDocumentIds(documentsManagerParameter.PreselectedDocumentIds)
                                              .Select(doc => new DocumentsManagerFileItem(doc, DocumentsManagerFileItemGroupKind.BeingDownloadedDocuments));
                   await Download(items);
                }
            }
        }

        public bool LoadingFinished { get; set; } = false;

        private async Task ReloadSpecificKindDocuments(IEnumerable<DocumentsManagerFileItemGroupKind> kinds)
        {
            // Reloads are serialized by polling this flag every 10 ms, so a sorting change, a
            // finished download and a removal never rebuild the same lists at the same time. The
            // check and the set happen together under the lock, so only one caller can pass.
            while (true)
            {
                lock (_lockObject)
                {
                    if (!_isReloadingDocuments)
                    {
                        _isReloadingDocuments = true;
                        break;
                    }
                }
                await Task.Delay(10);
            }
            
            // Both local kinds map to the same reload, which rebuilds the user-created and
            // imported lists together from one read of the local documents.
            foreach (var kind in kinds)
            {
                switch (kind)
                {
                    case DocumentsManagerFileItemGroupKind.CreatedByUserDocuments:
                    case DocumentsManagerFileItemGroupKind.ImportedDocuments:
                        ReloadLocalDocuments();
                        break;
                    case DocumentsManagerFileItemGroupKind.PresentationDocuments:
                        ReloadDownloadedDocuments();
                        break;
                    case DocumentsManagerFileItemGroupKind.BeingDownloadedDocuments:
                        ReloadBeingDownloadedDocuments();
                        break;
                }
            }

            // The flag is cleared before the change event is raised, so a reload waiting in the
            // polling loop can start while the view is still reacting to this one.
            lock (_lockObject)
            {
                _isReloadingDocuments = false;
            }

            // Set after the first completed reload of any kind and never reset here.
            LoadingFinished = true;
            RaiseGroupsChanged();

        }

        /// <summary>
        /// Splits every local document by its ImportedDocument flag into the imported or
        /// user-created list, with name, sub text and icon filled in.
        /// </summary>
        private void ReloadLocalDocuments()
        {
            var localDocuments = _localDocumentService.LocalDocuments();

            // Both lists are cleared together because one pass over the local documents refills
            // both.
            _importedDocumentFileItemGroup.Clear();
            _createdByUserDocumentFileItemGroup.Clear();

            foreach (var document in localDocuments)
            {
                if (document.ImportedDocument)
                {
                    var documentItemViewModel = CreateViewItem( new DocumentsManagerFileItem(document, DocumentsManagerFileItemGroupKind.ImportedDocuments)
                    {
                        DravevioDocumentId = document.DravevioDocumentId, DravevioDocumentPartId = document.DravevioDocumentPartId
                    }); 
                    documentItemViewModel.Text = document.Name;
                    // ChangedDate is used as a tick count; a value of 0 gives year 1, which
                    // CreateSubText leaves out of the sub text.
                    documentItemViewModel.SubText = CreateSubText(document.Size, new DateTime(document.ChangedDate));
                    CreateIcon(documentItemViewModel);
                    _importedDocumentFileItemGroup.Add(documentItemViewModel);
                }
                else
                {
                    var documentItemViewModel = CreateViewItem( new DocumentsManagerFileItem(document, DocumentsManagerFileItemGroupKind.CreatedByUserDocuments)
                    {
                        DravevioDocumentId = document.DravevioDocumentId, DravevioDocumentPartId = document.DravevioDocumentPartId
                    }); 
                    documentItemViewModel.Text = document.Name;
                    documentItemViewModel.SubText = CreateSubText(document.Size, new DateTime(document.ChangedDate));
                    CreateIcon(documentItemViewModel);
                    _createdByUserDocumentFileItemGroup.Add(documentItemViewModel);
                }
            }

            // The header is added only when the list has entries, so a category with no documents
            // disappears from Groups entirely.
            if (_createdByUserDocumentFileItemGroup.Any())
            {
                // The header's Items is given this same list, so select-all works on whatever the
                // list holds when the command runs.
                _createdByUserDocumentFileItemGroup.Insert(0,
                    new DocumentsManagerFileItemGroup(new DocumentsManagerFileItem(null, DocumentsManagerFileItemGroupKind.GroupDocumentsCell))
                    {
                        Text = "Local_Pdfs_Label".Localize(),
                        ShowItemCommand = SelectAllInCategoryCommand,
                        Items = _createdByUserDocumentFileItemGroup
                    });
            }

            if (_importedDocumentFileItemGroup.Any())
            {
                _importedDocumentFileItemGroup.Insert(0,
                    new DocumentsManagerFileItemGroup(new DocumentsManagerFileItem(null, DocumentsManagerFileItemGroupKind.GroupDocumentsCell))
                    {
                        Text = "Imported_Documents_Label".Localize(),
                        ShowItemCommand = SelectAllInCategoryCommand,
                        Items = _importedDocumentFileItemGroup
                    });
            }
        }

        /// <summary>
        /// Rebuilds the downloaded remote documents list. Each entry uses the matching content item
        /// as its context when one exists, and otherwise the local document record itself.
        /// </summary>
        private void ReloadDownloadedDocuments()
        {
            _dravevioDocumentsGroup.Clear();

            var localDocuments = _localDocumentService
                                 .Documents();
                                 
            // Pending updates are read once here and matched per document by its document id and
            // part id pair.
            var updateDocuments = _localDocumentService.DocumentUpdates(false);

            
            foreach (var document in localDocuments)
            {
                var item = _documentService.GetContentItemCorrespondingDocument(document.DravevioDocumentId,
                    document.DravevioDocumentPartId);
                // Example: a downloaded document with ids (7, 2) is marked updatable only if an
                // entry with document id 7 and part id 2 appears in the update list.
                var canUpdate = updateDocuments.Any(x => x.DravevioDocumentId == document.DravevioDocumentId && x.DravevioDocumentPartId == document.DravevioDocumentPartId);
                // Because Context may be a DocumentItem or a LocalDocumentBO, the action selectors
                // and handlers below check both types.
                var documentItemViewModel = CreateViewItem(new DocumentsManagerFileItem(item  ?? (object)document, DocumentsManagerFileItemGroupKind.PresentationDocuments)
                {
                    DravevioDocumentId = document.DravevioDocumentId,
                    DravevioDocumentPartId = document.DravevioDocumentPartId,
                    CanUpdate = canUpdate
                });
                if (item != null)
                {
                    documentItemViewModel.IsInternal = item.IsInternal;
                }
                
                documentItemViewModel.Text = document.Name;

                // Size comes from the content item when one is found and from the local record
                // otherwise; the later assignment adds the content item's language as well.
                documentItemViewModel.SubText = CreateSubText(item?.Size ?? document.Size, new DateTime(document.ChangedDate));
                documentItemViewModel.IsUpdated = canUpdate;
                if (item != null)
                {
                    documentItemViewModel.Item.Category = item.Category;
                }

                documentItemViewModel.SubText = CreateSubText(item?.Size ?? document.Size, new DateTime(document.ChangedDate), item?.Language);
                CreateIcon(documentItemViewModel);
                _dravevioDocumentsGroup.Add(documentItemViewModel);
            }

            if (_dravevioDocumentsGroup.Any())
            {
                _dravevioDocumentsGroup.Insert(0,
                    new DocumentsManagerFileItemGroup(new DocumentsManagerFileItem(null, DocumentsManagerFileItemGroupKind.GroupDocumentsCell))
                    {
                        Text = "Dravevio_Pdfs_Label".Localize(),
                        ShowItemCommand = SelectAllInCategoryCommand,
                        Items = _dravevioDocumentsGroup
                    });
            }
        }

        /// <summary>
        /// Shows downloads that are still active plus those waiting in the queue. Each entry gets
        /// live progress data and a cancel handler.
        /// </summary>
        private void ReloadBeingDownloadedDocuments()
        {
            _beingdownloadedDocumentsGroup.Clear();

            // Waiting entries have no DocumentDownloadInfo yet, so they are converted to one with
            // Pending status to be listed alongside running downloads.
            var waitingInfo = _waitableDocumentDownloadManager.WaitingItems.Select(ConvertWaitingDownloadInfoToDocumentDownloadInfo);

            foreach (var info in _waitableDocumentDownloadManager.Items.Where(info =>
                         info.Status != DownloadStatus.Complete && info.Status != DownloadStatus.Cancelled).Concat(waitingInfo))
            {
                var document =
                    _documentService.GetContentItemCorrespondingDocument(info.DravevioDocumentId, info.DravevioDocumentPartId);
                // Downloads whose content item cannot be resolved are not shown.
                if (document == null) continue;

                var viewModel = new DocumentsManagerDownloadableFileItem(document, _waitableDocumentDownloadManager)
                {
                    Text = document.Title,
                    Icon = _iconProvider.GetIcon(document),
                    Status = info.Status,
                    SubText = CreateSubText(document.Size, document.ChangedDate, document.Language),
                    DownloadProgressReporter = info.Progress as Progress<DownloadBytesProgress>,
                    PercentsReceived = info.Percent
                };

                // Lets a single cancelled download remove its own row without a full reload; the
                // handler detaches itself when it fires.
                viewModel.DownloadCanceledEvent += DownloadableFileItemOnDownloadCanceledEvent;

                var documentItemViewModel = CreateViewItem(viewModel);
                documentItemViewModel.Text = document.Title;
                _beingdownloadedDocumentsGroup.Add(documentItemViewModel);
            }

            if (_beingdownloadedDocumentsGroup.Any())
            {
                // Unlike the other headers, this one gets no Items or select command, only the
                // cancel-all command.
                _beingdownloadedDocumentsGroup.Insert(0,
                    new DocumentsManagerFileItemGroup(new DocumentsManagerFileItem(null, DocumentsManagerFileItemGroupKind.GroupDocumentsCell))
                    {
                        Text = "Download_Pdfs_Label".Localize(),
                        CancelAllDownloadsCommand = CancelAllDownloadsCommand
                    });
            }
        }

        /// <summary>
        /// Runs when one download item reports cancellation: removes its row, then unsubscribes
        /// both this handler and the item's own subscriptions.
        /// </summary>
        private void DownloadableFileItemOnDownloadCanceledEvent(object sender, EventArgs eventArgs)
        {
            var item = sender as DocumentsManagerDownloadableFileItem;
            if (item != null)
            {
                RemoveElementFromBeingDownloadedDocumentsList(item);
                item.DownloadCanceledEvent -= DownloadableFileItemOnDownloadCanceledEvent;
                item.UnsubscribeEvents();
            }
        }

        private void RemoveElementFromBeingDownloadedDocumentsList(DocumentsManagerDownloadableFileItem item)
        {
            // Matches by reference on the wrapped item, so only the view item created for this
            // exact download object is found.
            var groupForRemove =
                _beingdownloadedDocumentsGroup.FirstOrDefault(doc => doc.Item == item);
            if (groupForRemove != null)
            {
                // A count of 2 means the header plus this one item; clearing removes the header as
                // well, so the group vanishes. Example: with header and three items (count 4),
                // only the item is removed and 3 entries remain.
                if (_beingdownloadedDocumentsGroup.Count == 2) //Remove group header, so group will be empty
                {
                    _beingdownloadedDocumentsGroup.Clear();
                }
                else
                {
                    _beingdownloadedDocumentsGroup.Remove(groupForRemove);
                }
                RaiseGroupsChanged();
            }
        }

        /// <summary>
        /// Cancelling is left to the download manager; rows disappear through the cancel events and
        /// the completion-driven reload.
        /// </summary>
        private void CancelAllDownloadsAction()
        {
            _waitableDocumentDownloadManager.CancelAllDownloads();
        }

        /// <summary>
        /// Toggles selection for one group header. If every entry is checked, each checked entry is
        /// toggled off; otherwise only unchecked entries are toggled on, so the group ends fully
        /// checked.
        /// </summary>
        private static  void SelectAllInCategoryAction(DocumentsManagerFileItemGroup selectedGroup)
        {
            try {
                if (selectedGroup.Items.All(item => item.IsChecked))
                {
                    foreach (var item in selectedGroup.Items)
                    {
                        if (item.IsChecked)
                        {
                            // The toggle is posted to the UI thread; each lambda captures its own
                            // loop item.
                            Device.BeginInvokeOnMainThread(() => 
                            {
                                item.CheckCommand?.Execute(null);
                            });
                        }
                    }
                }
                else
                {
                    foreach (var item in selectedGroup.Items)
                    {
                        if (!item.IsChecked)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                item.CheckCommand?.Execute(null);
                            });
                        }
                    }
                }
            }                       
            catch (InvalidOperationException)
            {
                //ignore exception
            }                   
        }

        /// <summary>
        /// Sets the icon and offline state from the item's context. Remote documents take their
        /// offline and updated flags from the icon provider's extra-element model, while local
        /// records are always marked offline available with an enabled icon.
        /// </summary>
        private void CreateIcon(ContextMenuViewItem<IDocumentsManagerFileItem> contextMenuViewItem)
        {
            IconAdditionalElementModel iconAdditionalElementModel = null;
            var context = contextMenuViewItem.Item.Context;
            if (context is DocumentItem documentItem)
            {
                contextMenuViewItem.Icon = _iconProvider.GetIcon(documentItem);
                iconAdditionalElementModel = _iconProvider.GetAdditionalElementsIcon(documentItem);
            }
            else if (context is LocalDocumentBO localDocument)
            {
                contextMenuViewItem.Icon = _iconProvider.GetIcon(localDocument);
                contextMenuViewItem.IsAvailableOffline = true;
                contextMenuViewItem.IsIconEnabled = true;
            }

            // Overrides the IsIconEnabled = true set in PopulateViewItem, so a remote document not
            // stored offline shows a disabled icon.
            if (iconAdditionalElementModel != null)
            {
                contextMenuViewItem.IsAvailableOffline = contextMenuViewItem.IsIconEnabled =
                    iconAdditionalElementModel.IsAvailableOffline;
                contextMenuViewItem.IsUpdated = iconAdditionalElementModel.IsUpdated;
            }
        }

        /// <summary>
        /// Builds text such as "&lt;language&gt;  |  &lt;size&gt;  |  &lt;year&gt;". Example:
        /// language "DE" looks up the key Language_Name_de, lowercases the localized text and
        /// appends the separator, then the converted size, then the year.
        /// </summary>
        private static string CreateSubText(long size, DateTime changedDate, string language = null)
        {
            var stringBuilder = new StringBuilder();
            if (language != null)
            {
                stringBuilder.Append(("Language_Name_" + language.ToLowerInvariant()).Localize().ToLower() + "  |  ");
            }
            stringBuilder.Append(SizeUtils.ConvertSize(size));
            // Year 1 is the DateTime default (zero ticks), treated as no date, so nothing is
            // appended.
            if (changedDate.Year != 1)
                stringBuilder.Append("  |  " + changedDate.Year);
            return stringBuilder.ToString();
        }

        private static DocumentDownloadInfo ConvertWaitingDownloadInfoToDocumentDownloadInfo(
            WaitingDownloadInfo<DocumentItem> waitingDownloadInfo)
        {
            return new DocumentDownloadInfo
            {
                DravevioDocumentId = waitingDownloadInfo.Item.DravevioDocumentId,
                DravevioDocumentPartId = waitingDownloadInfo.Item.DravevioDocumentPartId,
                DocumentId = waitingDownloadInfo.Item.DocumentId,
                Progress = waitingDownloadInfo.Progress,
                Status = DownloadStatus.Pending
            };
        }

        public event EventHandler GroupsChanged;

        /// <summary>
        /// Public so the view can be notified of list changes; raised after every reload and single
        /// removal.
        /// </summary>
        public void RaiseGroupsChanged()
        {
            GroupsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs for every created view item; CreateIcon may later set IsIconEnabled to false for
        /// remote documents.
        /// </summary>
        protected override void PopulateViewItem(ContextMenuViewItem<IDocumentsManagerFileItem> viewItem, IDocumentsManagerFileItem item)
        {
            viewItem.IsIconEnabled = true;
        }

        protected override async Task ShowItemAction(ContextMenuViewItem<IDocumentsManagerFileItem> viewItem)
        {
            // Header rows carry a null context, so they fall through both branches and nothing
            // opens.
            var item = viewItem?.Item;
            if (item == null) return;

            // Tracks the open-details action in analytics with the item's remote document id
            // before navigating.
            GoogleAnalyticsGateway.TrackAction(Actions.OnDocumentsManagerShowDetails, item.DravevioDocumentId);

            if (item.Context is LocalDocumentBO localDocumentBo)
            {
                await _navigator.ShowLocalFile(localDocumentBo.Gid);
            }
            else if (item.Context is DocumentItem documentItem)
            {
                await _navigator.ShowDocument(documentItem);
            }
        }

        /// <summary>
        /// Chooses context menu actions for one selected item: local records use the local action
        /// set; remote documents use it too when a local copy exists, otherwise the detail action
        /// set.
        /// </summary>
        protected override IEnumerable<MenuAction> SingleItemActionSelector(IDocumentsManagerFileItem item)
        {
            var actions = new List<MenuAction>();

            if (item.Context is LocalDocumentBO localDocument)
            {
                actions.AddRange(ActionSelector.LocalDocumentSingleActions(localDocument));
                if (!actions.Contains(MenuAction.Remove))
                {
                    // Remove is inserted just before the last action. Example: [Open, Share, Mail]
                    // becomes [Open, Share, Remove, Mail].
                    actions.Insert(actions.Count - 1, MenuAction.Remove);
                }
                return actions;
            }

            if (item.Context is DocumentItem documentItem)
            {
                var localDoc = _localDocumentService.GetDocument(documentItem.DravevioDocumentId, documentItem.DravevioDocumentPartId);
                if (localDoc != null)
                {
                    actions.AddRange(ActionSelector.LocalDocumentSingleActions(localDoc));
                    if (!actions.Contains(MenuAction.Remove))
                    {
                        actions.Insert(actions.Count - 1, MenuAction.Remove);
                    }
                    // A downloaded remote document offers Download only when it has an update to
                    // fetch.
                    if (!documentItem.IsUpdated)
                    {
                        actions.Remove(MenuAction.Download);
                    }
                }
                else
                {
                    actions.AddRange(ActionSelector.DocumentDetailSingleActions(documentItem));
                }
            }

            return actions;
        }

        /// <summary>
        /// Sorts the selection into documents not yet downloaded, local copies, and downloaded
        /// documents with updates, then merges the action sets of those categories.
        /// </summary>
        protected override IEnumerable<MenuAction> MultipleItemsActionSelector(IEnumerable<IDocumentsManagerFileItem> items)
        {
            var documentDetails = new List<DocumentItem>();
            var localDocs = new List<LocalDocumentBO>();
            var localUpdates = new List<DocumentItem>();
            foreach (var item in items)
            {
                // A remote document with a local copy counts as local, and also as an update when
                // IsUpdated is set; one without a copy counts as a detail and skips the local
                // check below.
                var detail = item.Context as DocumentItem;
                if (detail != null)
                {
                    var cached = _localDocumentService.GetDocument(detail.DravevioDocumentId, detail.DravevioDocumentPartId);
                    if (cached != null)
                    {
                        localDocs.Add(cached);
                        if (detail.IsUpdated)
                        {
                            localUpdates.Add(detail);
                        }
                    }
                    else
                    {
                        documentDetails.Add(detail);
                        continue;
                    }
                }                   
                

                var localDoc = item.Context as LocalDocumentBO;
                if (localDoc != null)
                    localDocs.Add(localDoc);

                // Once more than one of each category has been seen, further items are not
                // inspected.
                if (localDocs.Count > 1 && documentDetails.Count > 1)
                    break;
            }

            var actions = new List<MenuAction>();
            if (localDocs.Any())
            {
                actions.AddRange(ActionSelector.LocalDocumentultipleActions(localDocs));
            }

            if (documentDetails.Any())
            {
                actions.AddRange(ActionSelector.DocumentDetailMultipleActions(documentDetails));
                // Documents not downloaded cannot be opened externally, so that action is dropped
                // whenever any are selected.
                actions.RemoveAll(action => action == MenuAction.OpenInExternalApp);
            }
            
            // Download stays only when something is not yet downloaded or has an update waiting.
            if (!documentDetails.Any() && !localUpdates.Any())
                actions.RemoveAll(action => action == MenuAction.Download);

            // Local and detail action sets may share entries; duplicates are removed.
            return actions.DistinctBy(action => action);
        }

        public event EventHandler ViewDetaching;

        /// <summary>
        /// Detaches from the download manager and messenger so the view model no longer reacts once
        /// the view is gone, raises CleanupEvent, then empties all four lists.
        /// </summary>
        public override void OnViewRemoved()
        {
            base.OnViewRemoved();
            _waitableDocumentDownloadManager.DownloadCompeted -= WaitableDocumentDownloadManagerOnDownloadCompeted;
            _cts.Cancel();
            _messenger.Unsubscribe(this, MessageKeys.ChangeSorting);
            CleanupEvent?.Invoke(this, null);
            _dravevioDocumentsGroup.Clear();
            _beingdownloadedDocumentsGroup.Clear();
            _createdByUserDocumentFileItemGroup.Clear();
            _importedDocumentFileItemGroup.Clear();
        }

        /// <summary>
        /// Reloads when a download ends in any status other than Complete, or when downloading rows
        /// are still shown; a completion with an empty downloading group is ignored.
        /// </summary>
        private void WaitableDocumentDownloadManagerOnDownloadCompeted(object sender, DocumentDownloadInfo downloadInfo)
        {
            if (downloadInfo.Status != DownloadStatus.Complete || _beingdownloadedDocumentsGroup.Any())
            {
                TaskManager.Run(async () =>
                {
                    // Only the last finishing download reloads, so a batch causes one refresh at
                    // the end rather than one per file.
                    if (!_waitableDocumentDownloadManager.IsAnyDownloadRunning)
                    {
                        // The 500 ms pause comes before the reload of downloaded and downloading
                        // groups.
                        await Task.Delay(500);
                        await ReloadSpecificKindDocuments(new []{DocumentsManagerFileItemGroupKind.PresentationDocuments, DocumentsManagerFileItemGroupKind.BeingDownloadedDocuments});
                    }
                });
            }
        }

        /// <summary>
        /// Remove, Download, Add, OpenInExternal, SendEmail, Share and Edit are enabled regardless
        /// of selection; which ones appear comes from the action selectors.
        /// </summary>
        protected override bool RemoveCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Deletes the local copies of the chosen items under a busy indicator, then reloads only
        /// the groups those items came from. The busy state is reset in finally even if a step
        /// throws.
        /// </summary>
        protected override async Task Remove(IEnumerable<IDocumentsManagerFileItem> items)
        {
            _navigator.SetIsBusy(true);
            try
            {
                var kinds = new HashSet<DocumentsManagerFileItemGroupKind>();
                // Fetched once and passed to each deletion from the downloaded portfolio; may be
                // null.
                var downloaded = (await _portfolioService.GetHiddenPortfolioDownloaded())?.ToList();
                foreach (var documentFileItem in items)
                {
                    var context = documentFileItem.Context;
                    var localDoc = context as LocalDocumentBO;
                    // Remote documents are resolved to their local copy by id pair; items without
                    // a copy are skipped and add no kind to reload.
                    if (localDoc == null)
                    {
                        var documentItem = documentFileItem.Context as DocumentItem;
                        localDoc = _localDocumentService.GetDocument(documentItem?.DravevioDocumentId,
                            documentItem?.DravevioDocumentPartId);
                        if (localDoc == null)
                            continue;

                        // Only remote documents are also removed from the downloaded hidden
                        // portfolio; local records go straight to deletion below.
                        await _localDocumentService.DeleteFromLocalAndFromDownloadedPortfolio(new List<LocalDocumentBO>{localDoc}, downloaded);
                    }

                    kinds.Add(documentFileItem.Kind);
                    // Clears the update flag for this id pair so a removed document is no longer
                    // offered as updatable.
                    await _documentService.SetUpdateIsUpdatedStatusToFalseAsync(localDoc.DravevioDocumentId,
                        localDoc.DravevioDocumentPartId);

                    await _localDocumentService.DeleteDocument(localDoc);
                }

                // Other screens are told the portfolio changed before this list is rebuilt.
                _messenger.Send(MessageKeys.PortfolioChanged);
                await ReloadSpecificKindDocuments(kinds);
                _notificationsService.MarkAsDirty();
            }
            finally
            {
                _navigator.SetIsBusy(false);
            }
        }

        protected override bool DownloadCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Starts offline downloads or updates for the chosen items, then refreshes the downloading
        /// group. It stops early with an alert when offline, when nothing is selected, or when a
        /// start fails.
        /// </summary>
        protected override async Task Download(IEnumerable<IDocumentsManagerFileItem> items)
        {
            var docDownloadPossible = await CanDownloadDocumentAsync();
            var downloadableItems = items?.ToList();
            if (!docDownloadPossible || downloadableItems == null || !downloadableItems.Any())
                return;

            try
            {
                // Device sleep is turned off while the downloads are being started and turned back
                // on in finally.
                _networkManager.EnableSleep(false);

                bool success = true;
                foreach (var item in downloadableItems)
                {
                    var context = item.Context;
                    if (context is LocalDocumentBO localDocument)
                    {
                        // Local records only take part when an update is available; without one
                        // they are passed over and success is left as it is.
                        if (item.CanUpdate)
                        {
                            success = await _documentService.StartUpdateDocumentOfflineAsync(localDocument.DravevioDocumentId, localDocument.DravevioDocumentPartId, new Progress<DownloadBytesProgress>());
                        }
                    }
                    else if (await _documentService.StartDownloadDocumentOfflineAsync(context as DocumentItem, new Progress<DownloadBytesProgress>()) != DocumentDownloadResult.Success)
                    {
                        success = false;
                    }
                }

                // On failure the method returns from inside try, so finally re-enables sleep but
                // the dirty mark and PortfolioChanged message after the block are skipped.
                if (!success)
                {
                    await PopupManager.DisplayAlert("Exception_Unhandled".Localize(), string.Empty, "Alert_DocumentManager_Vpn_Message".Localize(), "Error_Ok".Localize());
                    return;
                }

                await ReloadSpecificKindDocuments(new[] { DocumentsManagerFileItemGroupKind.BeingDownloadedDocuments });

                // If no downloads are active or queued after starting, nothing needed fetching, so
                // the user is told the documents are up to date.
                if (!_beingdownloadedDocumentsGroup.Any())
                {
                    await PopupManager.DisplaySimpleAlert("Alert_DocumentManager_DocumentsAreUpToDate".Localize());
                }
            }
            catch (OperationCanceledException)
            {
                LogHelper.UpdateSimpleLog("DocManagerVM Download OperationCanceledException");
            }
            catch (Exception e)
            {
                // Any other exception is reported to error tracking with device and app details,
                // then shown as a generic alert; execution continues to the notifications below.
                ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), "EXCEPTION in UpdateSelectedDocumentsAction" + e,
                    NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(),
                    NetworkManagerGateway.GetOsVersion(), NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer()));

                await PopupManager.DisplayAlert("Exception_Unhandled".Localize(), "Exception_Unhandled_StandardMessage".Localize(), "Error_Ok".Localize());
            }
            finally
            {
                _networkManager.EnableSleep(true);
            }

            _notificationsService.MarkAsDirty();
            _messenger.Send(MessageKeys.PortfolioChanged);
        }

        /// <summary>
        /// Returns false and shows the not-online alert when there is no connection; Download
        /// relies on this check before doing anything else.
        /// </summary>
        private async Task<bool> CanDownloadDocumentAsync()
        {
            if (!_networkManager.IsConnected)
            {
                await PopupManager.DisplayAlert(
                    "MessageBox_NotOnlineTitle".Localize(), 
                    "MessageBox_NotOnlineContent".Localize(), 
                    "MessageBox_NotOnlineOkButton".Localize());
                return false;
            }
            return true;
        }

        protected override bool AddCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Builds portfolio entries for every remote or local document in the selection and opens
        /// the selection view only if at least one was built.
        /// </summary>
        protected override async Task AddToPortfolio(IEnumerable<IDocumentsManagerFileItem> items)
        {
            var parameters = new List<PortfolioContentBO>();
            foreach (var item in items)
            {
                if (item.Context is DocumentItem documentItem)
                {
                    parameters.Add(DocumentsHelpers.CreatePortfolioItem(documentItem));
                }
                else if (item.Context is LocalDocumentBO localDocument)
                {
                    parameters.Add(DocumentsHelpers.CreatePortfolioItem(localDocument));
                }
            }

            if (parameters.Any())
            {
                await _navigator.ShowView(NavigationTypeKey.MySelectionView, new MySelectionViewParameter(parameters));
            }
        }

        protected override bool OpenInExternalCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Local records open from their stored path. A remote document opens only if it is not
        /// unavailable and has a downloaded copy with a non-empty path; every other case ends in
        /// the not-downloaded alert.
        /// </summary>
        protected override async Task OpenInExternal(IDocumentsManagerFileItem item)
        {
            if (item.Context is LocalDocumentBO localDocument)
            {
                await _externalAppOpener.OpenFile(localDocument.LocalPath);
                return;
            }

            if (item.Context is DocumentItem documentItem)
            {
                if (!documentItem.IsUnavailable)
                {
                    var localPath = _localDocumentService.GetDocument(documentItem.DravevioDocumentId, documentItem.DravevioDocumentPartId)?.LocalPath;
                    if (!string.IsNullOrEmpty(localPath))
                    {
                        await _externalAppOpener.OpenFile(localPath);
                        return;
                    }
                }
            }
            await PopupManager.DisplaySimpleAlert("DocumentsManager_CantOpenNotDownloadedDocument");
        }

        protected override bool SendEmailCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Collects remote documents for a mail. Local records are mapped to their stored
        /// DocumentItem by id pair and left out when none is found.
        /// </summary>
        protected override async Task SendEmail(IEnumerable<IDocumentsManagerFileItem> items)
        {
            var documents = new List<DocumentItem>();
            IEnumerable<DocumentMailAdapter> adapters;
            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                var documentRepo = new DocumentItemRepository(unitOfWork);
                foreach (var item in items)
                {
                    DocumentItem detail = item.Context as DocumentItem;
                    if (detail != null)
                    {
                        documents.Add(detail);
                        continue;
                    }

                    var localDoc = item.Context as LocalDocumentBO;
                    if (localDoc != null)
                    {
                        var document = documentRepo.Get(localDoc.DravevioDocumentId, localDoc.DravevioDocumentPartId);
                        if (document != null)
                            documents.Add(document);
                    }
                }

                // The projection only uses the collected documents and the URL generator, so
                // enumerating it after the unit of work is disposed is not tied to that unit of
                // work.
                adapters = documents.Select(document => new DocumentMailAdapter(document, _urlGenerator));
            }
            await _mailComposer.Compose(adapters);
        }

        protected override bool ShareCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Shares a remote document directly, or the stored DocumentItem matching a local record's
        /// id pair; nothing happens when no document can be resolved.
        /// </summary>
        protected override async Task Share(IDocumentsManagerFileItem item)
        {
            DocumentItem documentItem = null;
            if (item.Context is DocumentItem detail)
            {
                documentItem = detail;
            }

            if (item.Context is LocalDocumentBO localDocument)
            {
                using (var unitOfWork = UnitOfWorkFactory.Create())
                {
                    var documentRepo = new DocumentItemRepository(unitOfWork);
                    documentItem = documentRepo.Get(localDocument.DravevioDocumentId, localDocument.DravevioDocumentPartId);
                }
            }

            if (documentItem != null)
            {
                await _shareService.ShareDocument(documentItem);
            }
        }

        protected override bool EditCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Looks up the local copy by the item's id pair and opens its detail view, which needs a
        /// non-empty Gid; otherwise nothing happens.
        /// </summary>
        protected override async Task Edit(IDocumentsManagerFileItem item)
        {
            var document = _localDocumentService.GetDocument(item.DravevioDocumentId, item.DravevioDocumentPartId);
            if (document == null)
                return;

            if (document.Gid != Guid.Empty)
            {
                 await _navigator.ShowView(NavigationTypeKey.NewPortfolioItemShowDetail, document.Gid);
            }
        }
    }
}
