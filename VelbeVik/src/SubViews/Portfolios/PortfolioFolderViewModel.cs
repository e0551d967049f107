/*
 * View model for one folder inside a portfolio. Navigation passes the folder's Guid. OnNavigatedTo
 * loads the folder and its owning portfolio from the portfolio service, and marks both read-only
 * when the portfolio is predefined. FillViewItems turns the folder's sub-items into view items in
 * the current sort order and announces the refresh. MoveContent stores a drag reorder through the
 * service and then rebuilds the list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.AZView;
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
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Icons;
using VelbeVik.VmServices.Portfolio;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using AutoMapper;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioFolderViewModel : PortfolioContextMenuViewModel
    {
        public PortfolioFolderViewModel(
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
            INetworkManager networkManager
        )
            : base(
                  documentService,
                  navigationElementService,
                  presentationService,
                  clipboardService,
                  mySelectionDocumentsHelper,
                  iconProvider,
                  localDocumentService,
                  messenger,
                  navigator,
                  portfolioService,
                  updateService,
                  subProductService,
                  shareService,
                  trackingService,
                  portfolioMenuActionsHelper,
                  appOpener,
                  pisService,
                  networkManager)
        { }

        public override Task OnNavigatedTo(object parameter)
        {
            // The parameter must be a boxed Guid: unboxing null throws NullReferenceException, and
            // any other type throws InvalidCastException.
            var folderId = (Guid)parameter;
            Folder = PortfolioService.GetFolder(folderId);
            PortfolioGid = Folder.PortfolioGid;
            PortfolioModel = PortfolioService.GetPortfolioByGid(PortfolioGid);
            IsReadOnly = PortfolioModel.IsPredefined;
            // Copies the portfolio's predefined flag onto the folder, which the folder view reads
            // to hide its bottom button.
            Folder.IsPredefined = PortfolioModel.IsPredefined;
            // The base call comes last, so anything it triggers already sees Folder, PortfolioGid
            // and PortfolioModel set.
            return base.OnNavigatedTo(parameter);
        }

        public override PortfolioMeta PortfolioModel { get; set; }

        public PortfolioContentBO Folder { get; set; }

        protected override string CurrentFolderGid
        {
            get { return Folder.ContentKey; }
        }

        protected override Guid PortfolioGid { get; set; }

        public string EmptyMessage
        {
            get { return "PortfolioFolder_Empty".Localize(); }
        }

        protected override void FillViewItems()
        {
            // ToList builds the view items once; OrderBy is deferred, so the sort by SortOrder
            // runs again each time Items is enumerated.
            Items = PortfolioService.GetFolderSubItems(Folder)
                                .Select(CreateViewItem)
                                .ToList()
                                .OrderBy(SortOrder);

            RaiseContentRefreshed();
        }

        protected override async Task MoveContent(ReorderItemsCommandParameter parameter)
        {
            // Picks the dragged item by platform: iOS and UWP read it at the old index, and other
            // platforms at the new one. Example: a drag from row 3 to row 0 takes element 3 on iOS
            // and element 0 on Android.
            var fromItem = Items.ElementAt(Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.UWP ? parameter.OldIndex : parameter.NewIndex).Item;
            // Items without an Id can't be moved, so the drag ends here without touching the
            // service or the list.
            if (fromItem.Id == null)
            {
                return;
            }

            // The service gets the target index, and the list is refilled afterwards so Items
            // reflects the stored order.
            await PortfolioService.MoveFolderContentAsync(Folder, fromItem.Id.Value, parameter.NewIndex);
            FillViewItems();
        }
    }
}
