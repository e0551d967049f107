/*
 * View model base for lists of locally stored documents. It rebuilds its items through the
 * abstract UpdateDocuments when the view appears, when a back-navigation message arrives, when the
 * sort order changes, and after remove or rename. Context menu commands (remove, rename, add to
 * portfolio, edit, share, email) override MenuActionViewModel hooks and hand the work to the
 * navigator, local document service, share service or mail composer. Subclasses choose which
 * documents are listed. PersonalDocumentsViewModel keeps only documents not flagged as imported,
 * sorts them by the current order and raises DocumentsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.Utilities.Icons;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using Xamarin.Forms;
using MessageKeys = VelbeVik.Services.Utilities.Messaging.MessageKeys;

namespace VelbeVik.SubViews.MySelectionFolders
{
    /// <summary>
    /// Subclasses supply UpdateDocuments and NoContentLabelText; the base class calls
    /// UpdateDocuments after every step here that can change or reorder the list.
    /// </summary>
    public abstract class LocalDocumentsViewModelBase : MenuActionViewModel<LocalDocumentBO>, ISortableViewModel
    {
        private readonly IIconProvider _iconProvider;
        private readonly IMailComposer _mailComposer;
        private readonly IUrlGenerator _urlGenerator;
        protected readonly INavigator Navigator;
        protected readonly IMessenger Messenger;
        protected readonly IShareService ShareService;
        protected readonly ILocalDocumentService LocalDocumentService;
        private List<string> _sortOrderLabels;
        /// <summary>
        /// Called from OnViewAppearing, OnNavigationBack, the CurrentSortIndex setter, Remove and
        /// Rename, so it must be able to run repeatedly.
        /// </summary>
        protected abstract void UpdateDocuments();
        
        public abstract string NoContentLabelText { get; protected set; }
        /// <summary>
        /// Starts as Natural; within this class, only the CurrentSortIndex setter changes it.
        /// </summary>
        protected PortfolioSortOrders SortOrder = PortfolioSortOrders.Natural;

        public event EventHandler DocumentsChanged;

        protected LocalDocumentsViewModelBase(INavigator navigator,
                                              IIconProvider iconProvider,
                                              IMessenger messenger,
                                              ILocalDocumentService localDocumentService,
                                              IShareService shareService,
                                              IUrlGenerator urlGenerator,
                                              IMailComposer mailComposer)
        {
            _urlGenerator = urlGenerator;
            _mailComposer = mailComposer;
            Navigator = navigator;
            _iconProvider = iconProvider;
            ShareService = shareService;
            Messenger = messenger;
            LocalDocumentService = localDocumentService;
        }

        /// <summary>
        /// The null-conditional plus "!= true" makes a null Items count as having no documents, the
        /// same as an empty list.
        /// </summary>
        public bool NoDocuments => Items?.Any() != true;
        protected override IEnumerable<MenuAction> SingleItemActionSelector(LocalDocumentBO item)
        {
            return ActionSelector.LocalDocumentSingleActions(item);
        }

        protected override IEnumerable<MenuAction> MultipleItemsActionSelector(IEnumerable<LocalDocumentBO> items)
        {
            return ActionSelector.LocalDocumentultipleActions(items);
        }

        public override void OnViewAppearing()
        {
            // The subscription is made on each appearance and removed only in OnViewRemoved, so
            // back-navigation messages refresh the list while the view is alive.
            Messenger.Subscribe(this, MessageKeys.CBNavigationBack, OnNavigationBack);
            base.OnViewAppearing();
            UpdateDocuments();
        }

        public override void OnViewRemoved()
        {
            Messenger.Unsubscribe(this, MessageKeys.CBNavigationBack);
            base.OnViewRemoved();
        }

        private void OnNavigationBack(IMessenger messenger)
        {
            UpdateDocuments();
        }

        public int CurrentSortIndex
        {
            // The enum value is mapped back to the picker index through GetIndex.
            get => SortOrder.GetIndex();
            set
            {
                // Negative indices are ignored and leave the current order unchanged.
                if (value < 0)
                    return;

                var oldValue = SortOrder;
                // An index that maps to no PortfolioSortOrders value falls back to Natural, the
                // default passed here.
                SortOrder = EnumExtensions.GetEnum<PortfolioSortOrders>(value, PortfolioSortOrders.Natural);

                // Only a real change clears the selection and reloads, so setting the same index
                // again causes no reload.
                if (oldValue != SortOrder)
                {
                    UnselectAllItems();
                    UpdateDocuments();
                }
            }
        }

        /// <summary>
        /// Labels are built on first access and cached; sorting the translations by key gives the
        /// labels a fixed order.
        /// </summary>
        public IEnumerable<string> AvailableSortOrders => _sortOrderLabels ?? (_sortOrderLabels = PortfolioSortOrderHelper.GetTranslations().OrderBy(x => x.Key).Select(x => x.Value).ToList());

        public bool CanSort => true;

        protected override void PopulateViewItem(ContextMenuViewItem<LocalDocumentBO> viewItem, LocalDocumentBO item)
        {
            viewItem.Text = item.Name;
            // ChangedDate is passed to the DateTime(long) constructor, so it is read as a tick
            // count and only its year is shown beside the converted size.
            viewItem.SubText = $"{SizeUtils.ConvertSize(item.Size)}  |  {new DateTime(item.ChangedDate).Year}";
            viewItem.Icon = _iconProvider.GetIcon(item);
            viewItem.IsIconEnabled = true;
        }
        protected override async Task ShowItemAction(ContextMenuViewItem<LocalDocumentBO> viewItem)
        {
            // A null view item is ignored; otherwise the local file viewer is opened by the item's
            // Gid.
            if (viewItem == null)
                return;

            await Navigator.ShowLocalFile(viewItem.Item.Gid);
        }

        protected void RaiseDocumentsChanged()
        {
            DocumentsChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Remove


        protected override bool RemoveCanExecute()
        {
            return true;
        }

        protected override async Task Remove(IEnumerable<LocalDocumentBO> items)
        {
            // Nothing is deleted unless the user confirms; deletions run one at a time, and the
            // list is rebuilt once after all of them.
            if (!await ConfirmDelete())
                return;

            foreach (var localDocumentBO in items)
            {
                await LocalDocumentService.DeleteDocument(localDocumentBO);
            }

            UpdateDocuments();
        }

        protected async Task<bool> ConfirmDelete()
        {
            // Shows a localized alert with title, message, accept and cancel texts; its result
            // decides whether Remove goes ahead.
            return await PopupManager.DisplayAlert("Settings_About_Text_ColoredAppName".Localize(), "Settings_ConfirmDeleteOfData_Title".Localize(), "Settings_ConfirmDeleteOfData_Ok".Localize(), "Settings_ConfirmDeleteOfData_Cancel".Localize());
        }

        #endregion

        #region Rename

        protected override bool RenameCanExecute()
        {
            return true;
        }

        protected override async Task Rename(LocalDocumentBO item)
        {
            var gid = item.Gid;
            // The list is rebuilt once the awaited navigation call returns, so a changed name is
            // picked up.
            await Navigator.ShowView(NavigationTypeKey.ChangeDocumentNameView, gid);
            UpdateDocuments();
        }
        #endregion

        #region AddToPortfolio

        protected override bool AddCanExecute()
        {
            return true;
        }


        protected override async Task AddToPortfolio(IEnumerable<LocalDocumentBO> items)
        {
            // Each document becomes an offline portfolio entry whose id is its Gid in the
            // hyphen-free 32-digit "N" format; user-created documents are typed as Note, all
            // others as Document.
            var itemArray = items
                           .Select(item => new PortfolioContentBO(null, item.Name,
                                                                  item.Gid.ToString("N"), LinkedItemType.Offline,
                                                                  true, false, PortfolioKind.None,
                                                                  item.IsCreatedByUser ? ContentType.Note : ContentType.Document, false,
                                                                  item.DravevioDocumentPartId))
                           .ToList();

            // An empty selection skips navigation; otherwise the target-folder picker receives the
            // prepared entries.
            if (itemArray.Any())
                await Navigator.ShowView(NavigationTypeKey.MySelectionSelectTargetFolder,
                                             new MySelectionViewParameter(itemArray, false));
        }

        #endregion

        #region Edit

        protected override bool EditCanExecute()
        {
            return true;
        }

        protected override async Task Edit(LocalDocumentBO item)
        {
            // A document with an empty Gid is not opened in the note editor.
            if (item.Gid != Guid.Empty)
            {
                await Navigator.ShowView(NavigationTypeKey.EditNote, item.Gid);
            }
        }
        #endregion

        #region Share

        protected override bool ShareCanExecute()
        {
            return true;
        }

        protected override async Task Share(LocalDocumentBO item)
        {
            await ShareService.ShareDocument(item);
        }

        #endregion

        #region SendEmail

        protected override bool SendEmailCanExecute()
        {
            return true;
        }

        protected override async Task SendEmail(IEnumerable<LocalDocumentBO> items)
        {
            var choosenDocuments = new List<DocumentItem>();

            // Each selected document is looked up by its document id and part id within a single
            // unit of work; selections with no matching repository entry are skipped.
            using (var uow = UnitOfWorkFactory.Create())
            {
                var documentRepository = new DocumentItemRepository(uow);

                foreach (var localDocumentBO in items)
                {
                    var currentDocument = documentRepository.Get(localDocumentBO.DravevioDocumentId, localDocumentBO.DravevioDocumentPartId);
                    if (currentDocument != null)
                    {
                        choosenDocuments.Add(currentDocument);
                    }
                }
            }

            // Select is lazy, so the mail adapters are created only when Compose enumerates the
            // sequence, after the unit of work has been disposed.
            var adapters = choosenDocuments.Select(document => new DocumentMailAdapter(document, _urlGenerator));
            await _mailComposer.Compose(adapters);
        }

        #endregion

    }

    /// <summary>
    /// Lists local documents that are not flagged as imported.
    /// </summary>
    public sealed class PersonalDocumentsViewModel : LocalDocumentsViewModelBase
    {
        public override string NoContentLabelText { get; protected set; } = "No_Personal_Documents_Label".Localize();
        public PersonalDocumentsViewModel(INavigator navigator,
                                          IIconProvider iconProvider,
                                          IMessenger messenger,
                                          ILocalDocumentService localDocumentService,
                                          IShareService shareService,
                                          IUrlGenerator urlGenerator,
                                          IMailComposer mailComposer) : base(navigator, iconProvider, messenger, localDocumentService, shareService, urlGenerator, mailComposer)
        {
        }

        protected override void UpdateDocuments()
        {
            // Wraps each non-imported document in a view item, orders the list by the current
            // SortOrder, then raises DocumentsChanged for listeners.
            Items = LocalDocumentService.LocalDocuments().Where(document => !document.ImportedDocument).Select(CreateViewItem).ToList().OrderBy(SortOrder);
            RaiseDocumentsChanged();
        }
    }
}
