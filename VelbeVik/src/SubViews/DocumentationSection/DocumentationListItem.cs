/*
 * Backs one row of the documentation list. It holds a DocumentItem and two derived status flags,
 * and exposes commands to add the document to a portfolio, open it, share it by mail, copy its
 * download URL, and toggle its favourite and flag status. Assigning DocumentItem runs
 * ReloadStatus, which recomputes the flags through the icon provider and raises StatusReloaded.
 * Expanding the row while ImagePath is still null starts a background thumbnail download and
 * raises ImageLoaded after ImagePath is set. Favourite and flag toggles are saved through a unit
 * of work resolved at call time, and favourites are also mirrored into the favourites portfolio.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.Utilities.Icons;
using VelbeVik.Utilities.Image;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentationSection
{
    public class DocumentationListItem
    {
        private readonly INavigator _navigator;
        private readonly IToastService _toastService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IShareService _shareService;
        private readonly IIconProvider _iconProvider;
        private readonly ITrackingService _trackingService;

        private bool _isExpanded;
        private bool _isLoadingImage;
        /// <summary>
        /// One manager stores the handlers of both ImageLoaded and StatusReloaded, and each is
        /// raised by passing that event's name as a string to InvokeHandlers.
        /// </summary>
        private readonly ConnectWeakEventManager _eventManager;
        /// <summary>
        /// Run after a flag toggle has been saved; it stays null when the six-argument constructor
        /// is used, and the null-conditional call then skips it.
        /// </summary>
        private readonly DelegateCommand _deselectFlaggedDocumentsExecuteChanged;
        private DocumentItem _documentItem;

        public DocumentationListItem(INavigator navigator, IShareService shareService, IUrlGenerator urlGenerator,
            IIconProvider iconProvider, ITrackingService trackingService, IToastService toastService)
        {
            _navigator = navigator;
            _toastService = toastService;
            _shareService = shareService;
            _urlGenerator = urlGenerator;
            _iconProvider = iconProvider;
            _trackingService = trackingService;

            AddItemCommand = new DelegateCommand(async () => { await AddItemAction(); });
            OpenDocumentCommand = new DelegateCommand(ShowDocumentAction);
            ShareDocumentCommand =
                new DelegateCommand(async () => { await ShareDocumentAction(); });
            ShareDocumentUrlCommand =
                new DelegateCommand(async () => { await CopyDocumentUrlAction(); });
            ChangeFavoriteStatusCommand = new DelegateCommand(async () =>
            {
                await ChangeFavoriteStatusAction();
            });
            ChangeFlagStatusCommand = new DelegateCommand(async () => { await ChangeFlagStatusAction(); });

            _eventManager = new ConnectWeakEventManager();
        }

        public DocumentationListItem(INavigator navigator, IShareService shareService, IUrlGenerator urlGenerator,
            IIconProvider iconProvider, ITrackingService trackingService, IToastService toastService, DelegateCommand deselectFlaggedDocumentsExecuteChanged)
            : this(navigator, shareService, urlGenerator, iconProvider, trackingService, toastService)
        {
            _deselectFlaggedDocumentsExecuteChanged = deselectFlaggedDocumentsExecuteChanged;
        }

        public DelegateCommand ShareDocumentCommand { get; set; }

        public DelegateCommand ShareDocumentUrlCommand { get; set; }

        public DelegateCommand AddItemCommand { get; set; }

        public DelegateCommand OpenDocumentCommand { get; set; }

        public DelegateCommand ChangeFavoriteStatusCommand { get; set; }

        public DelegateCommand ChangeFlagStatusCommand { get; set; }

        /// <summary>
        /// The setter compares references, so assigning the same instance again does not rerun
        /// ReloadStatus; after changing the item in place, call ReloadStatus directly.
        /// </summary>
        public DocumentItem DocumentItem
        {
            get => _documentItem;
            set
            {
                if (_documentItem != value)
                {
                    _documentItem = value;
                    ReloadStatus();
                }
            }
        }

        public bool IsUpdated { get; set; }

        public bool IsAvailableOffline { get; set; }

        /// <summary>
        /// Reads the backing field directly, so DocumentItem must be set before this is read.
        /// </summary>
        public bool IsExternal => !_documentItem.IsInternal;

        /// <summary>
        /// A thumbnail load starts only on a change to true while ImagePath is null; collapsing, or
        /// expanding again after the image has arrived, changes only the flag.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    if (!_isLoadingImage && value && ImagePath == null)
                    {
                        _isLoadingImage = true;
                        // The download runs on a background task. ImagePath raises no change
                        // notification, so ImageLoaded is the only signal that the thumbnail is
                        // ready, and handlers should read ImagePath there rather than right after
                        // setting IsExpanded.
                        TaskManager.Run(async () =>
                        {
                            ImagePath = await GetImageSource();
                            _eventManager.InvokeHandlers("ImageLoaded", this);
                        });
                        _isLoadingImage = false;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the download service on each call and requests the thumbnail by
        /// DravevioDocumentId, with "_Thumbnail" appended for the second argument (id "D1" gives
        /// "D1_Thumbnail"), then converts the result into an ImageSource.
        /// </summary>
        private async Task<ImageSource> GetImageSource()
        {
            var downloadService = Resolver.Resolve<IDownloadService>();
            return ImageSourceFactory.GetImageSource(await downloadService.DownloadDocumentThumbnail(
                DocumentItem.DravevioDocumentId,
                DocumentItem.DravevioDocumentId + "_Thumbnail"));
        }

        public ImageSource ImagePath { get; set; }
        /// <summary>
        /// Set by the factory. The add and open actions run it first when it is present and skip it
        /// when it is null.
        /// </summary>
        public DelegateCommand UnselectAllContextMenuItemsCommand { get; set; }

        /// <summary>
        /// Computed on every read from the document's category, so DocumentItem must be set first.
        /// </summary>
        public ImageProxy DocumentIcon => _iconProvider.GetIconByDocumentCategory(DocumentItem.Category);

        public event EventHandler ImageLoaded
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target);
        }

        public event EventHandler StatusReloaded
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target);
        }

        /// <summary>
        /// Clears any context-menu selection first, then opens the add-to-portfolios view with an
        /// entry built from the current document.
        /// </summary>
        private async Task AddItemAction()
        {
            UnselectAllContextMenuItemsCommand?.Execute(null);

            var portfolioContent = CreatePortfolioItem(DocumentItem);

            await _navigator.ShowView(NavigationTypeKey.AddDocToPortfolios, new MySelectionViewParameter(portfolioContent));
        }

        private static PortfolioContentBO CreatePortfolioItem(DocumentItem document)
        {
            // Unlike the favourites entry, the linked id here is the plain DravevioDocumentId.
            return new PortfolioContentBO(
                null, 
                document.Title,
                document.DravevioDocumentId,
                LinkedItemType.Document,
                true,
                false,
                PortfolioKind.HomeScreen,
                ContentType.AnyDocumentation,
                false,
                document.DravevioDocumentPartId);
        }

        /// <summary>
        /// Tracks the open in both the tracking service and Google Analytics before navigating. The
        /// task from ShowDocument is discarded, so the command returns without waiting for the
        /// document to open.
        /// </summary>
        private void ShowDocumentAction()
        {
            UnselectAllContextMenuItemsCommand?.Execute(null);

            _trackingService.TrackEvent(EventsToTrack.DocumentationSectionOpenPDF.GetDescription());
            GoogleAnalyticsGateway.TrackAction(Actions.DOCUMENT_OPEN_PDF, DocumentItem.DravevioDocumentId);

            var _ = _navigator.ShowDocument(DocumentItem);
        }

        /// <summary>
        /// Does nothing without a document; otherwise it wraps the document and the URL generator
        /// in a mail adapter and passes it to the share service together with the document id.
        /// </summary>
        private async Task ShareDocumentAction()
        {
            if (DocumentItem != null)
            {
                var mailAdapter = new DocumentMailAdapter(DocumentItem, _urlGenerator);
                await _shareService.ShareByEmail(mailAdapter, DocumentItem.DravevioDocumentId);
            }
        }
        
        /// <summary>
        /// Tracks the event, copies the document's download URL to the system clipboard, and only
        /// then shows the localized confirmation toast.
        /// </summary>
        private async Task CopyDocumentUrlAction()
        {
            if (DocumentItem != null)
            {
                _trackingService.TrackEvent(EventsToTrack.DocumentationSectionCopyURL.GetDescription());
                await Clipboard.SetTextAsync(_urlGenerator.GetDocumentDownloadUrl(DocumentItem));
                _toastService.ShowToast("Action_Copied".Localize());
            }
        }

        /// <summary>
        /// The favourite flag is inverted in memory before it is saved, and that new value then
        /// decides whether the entry is added to or removed from the favourites portfolio. The
        /// entry's linked id joins both ids with a caret: for DravevioDocumentId "D1" it is "D1^"
        /// followed by DocumentId's text.
        /// </summary>
        private async Task ChangeFavoriteStatusAction()
        {
            if (DocumentItem != null)
            {
                // The unit of work is disposed right after the save, before the portfolio service
                // is used.
                using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                {
                    var repository = new DocumentItemRepository(uow);
                    DocumentItem.Favorite = !DocumentItem.Favorite;
                    await repository.UpdateFavoriteStatus(
                        DocumentItem.DocumentId.ToString(),
                        DocumentItem.DravevioDocumentId,
                        DocumentItem.DravevioDocumentPartId,
                        DocumentItem.Favorite);
                }
                var portfolioService = Resolver.Resolve<IPortfolioService>();

                var portfolioContent = new PortfolioContentBO(
                    null,
                    DocumentItem.Title,
                    $"{DocumentItem.DravevioDocumentId}^{DocumentItem.DocumentId}",
                    LinkedItemType.Document,
                    true, 
                    false,
                    PortfolioKind.HomeScreen,
                    ContentType.AnyDocumentation,
                    false,
                    DocumentItem.DravevioDocumentPartId);

                // When no favourites portfolio is returned, only the local favourite status is
                // saved.
                var favoritesPortfolio = await portfolioService.GetFavoritesDocumentationSection(false);

                if (favoritesPortfolio != null)
                {
                    var portfolioGid = favoritesPortfolio.Gid;
                    if (DocumentItem.Favorite)
                    {
                        await portfolioService.AddContentToPortfolioAsync(portfolioContent, portfolioGid,
                            Guid.Empty);
                    }
                    else
                    {
                        await portfolioService.RemoveContentFromPortfolioAsync(portfolioContent,
                            portfolioGid
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Same toggle-then-save pattern as the favourite action, with no portfolio step; once the
        /// save finishes, the optional command given at construction is run.
        /// </summary>
        private async Task ChangeFlagStatusAction()
        {
            if (DocumentItem != null)
            {
                using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
                {
                    var repository = new DocumentItemRepository(uow);
                    DocumentItem.IsFlagged = !DocumentItem.IsFlagged;
                    await repository.UpdateFlagStatus(
                        DocumentItem.DocumentId,
                        DocumentItem.DravevioDocumentId,
                        DocumentItem.DravevioDocumentPartId,
                        DocumentItem.IsFlagged);
                }

                _deselectFlaggedDocumentsExecuteChanged?.Execute(null);
            }
        }

        /// <summary>
        /// Copies the offline and updated state from the icon provider's result into the two
        /// properties, then raises StatusReloaded. Those properties raise no change notification of
        /// their own, so this event is how listeners learn the new values.
        /// </summary>
        public void ReloadStatus()
        {
            var result = _iconProvider.GetAdditionalElementsIcon(_documentItem);

            IsAvailableOffline = result.IsAvailableOffline;
            IsUpdated = result.IsUpdated;

            _eventManager.InvokeHandlers("StatusReloaded", this);
        }
    }
}
