/*
 * Builds DocumentationListItem rows that share the six services injected here, and attaches the
 * per-list commands each row needs.
 */
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Share;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Utilities.Icons;

namespace VelbeVik.SubViews.DocumentationSection
{
    public class DocumentationListItemFactory : IDocumentationListItemFactory
    {
        private readonly INavigator _navigator;
        private readonly IToastService _toastService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IShareService _shareService;
        private readonly IIconProvider _iconProvider;
        private readonly ITrackingService _trackingService;

        public DocumentationListItemFactory(INavigator navigator, IShareService shareService, IUrlGenerator urlGenerator, IIconProvider iconProvider, ITrackingService trackingService, IToastService toastService)
        {
            _navigator = navigator;
            _toastService = toastService;
            _shareService = shareService;
            _urlGenerator = urlGenerator;
            _iconProvider = iconProvider;
            _trackingService = trackingService;
        }

        /// <summary>
        /// Uses the seven-argument constructor so the flag-change command is attached, then sets
        /// DocumentItem in the initializer. That runs ReloadStatus during creation, so
        /// IsAvailableOffline and IsUpdated are already filled, while the StatusReloaded raised
        /// then reaches no handler because none can be attached yet.
        /// </summary>
        public DocumentationListItem CreateContext(DocumentItem documentItem, DelegateCommand unselectAllContextMenuItemsCommand,  DelegateCommand deselectFlaggedDocumentsExecuteChanged)
        {
            return new DocumentationListItem(_navigator, _shareService, _urlGenerator, _iconProvider, _trackingService, _toastService, deselectFlaggedDocumentsExecuteChanged)
            {
                DocumentItem = documentItem,
                UnselectAllContextMenuItemsCommand = unselectAllContextMenuItemsCommand
            };
        }
    }
}
