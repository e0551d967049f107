/*
 * Shows one portfolio, or the favorites portfolio, and saves title and headline edits when the
 * view goes away. Navigation passes a Tuple<Guid, bool> that decides whether favorites or the
 * portfolio with that Gid is loaded into PortfolioModel. FillViewItems renumbers the stored item
 * positions through the portfolio service. For relations folders it swaps the top-level folders
 * for the contents of the folders the user profile selects. It then builds sorted Items, signals a
 * refresh and broadcasts PortfolioChanged. The Title and SubTitle setters set a change flag, and
 * OnViewDisappearing uses it to decide whether to push an edit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.TopBar.TopBarDynamicItem;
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
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Icons;
using VelbeVik.VmServices.Portfolio;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioViewModel : PortfolioContextMenuViewModel
    {
        /// <summary>
        /// Used only to read the selected industry keys when a relations folder is filled.
        /// </summary>
        private readonly IUserProfileService _userProfileService;
        private bool _portfolioChanged;
        /// <summary>
        /// Becomes true after the first FillViewItems; IsEmpty falls back to it while Items is
        /// null.
        /// </summary>
        private bool _loadingFinished = false;

        public PortfolioViewModel(IDocumentService documentService, INavigationElementService navigationElementService,
            IPresentationService presentationService, IClipboardService clipboardService,
            IMySelectionDocumentsHelper mySelectionDocumentsHelper, IIconProvider iconProvider,
            ILocalDocumentService localDocumentService, IMessenger messenger, INavigator navigator,
            IPortfolioService portfolioService, IUpdateService updateService, ISubProductService subProductService,
            IShareService shareService, IUserProfileService userProfileService, ITrackingService trackingService, IPortfolioMenuActionsHelper portfolioMenuActionsHelper, IExternalAppOpener appOpener, IPisService pisService, INetworkManager networkManager)
            : base(documentService, navigationElementService, presentationService, clipboardService,
                mySelectionDocumentsHelper, iconProvider, localDocumentService, messenger, navigator, portfolioService,
                updateService, subProductService, shareService, trackingService, portfolioMenuActionsHelper, appOpener, pisService, networkManager)
        {
            _userProfileService = userProfileService;
        }

        /// <summary>
        /// Set from the loaded model's Gid by FillPortfolioData or LoadFavorites.
        /// </summary>
        protected override Guid PortfolioGid { get; set; }

        /// <summary>
        /// Always null here, so base logic gets no folder Gid from this class.
        /// </summary>
        protected override string CurrentFolderGid => null;

        /// <summary>
        /// Only key-document and favourite portfolios get a label; other kinds, and a null model
        /// (null Kind), give an empty string.
        /// </summary>
        public string PredefinedTitle
        {
            get
            {
                switch (PortfolioModel?.Kind)
                {
                    case DRAVEVIO.DRASALIN.CommunicationModel.Enum.PortfolioKind.KeyDocument:
                        return "Portfolios_KeyDocuments_Label".Localize();
                    case DRAVEVIO.DRASALIN.CommunicationModel.Enum.PortfolioKind.Favourite:
                        return "Portfolios_FavoriteDocuments_Label".Localize();
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// A null model also falls to the default, the my-selection message.
        /// </summary>
        public string EmptyMessage
        {
            get
            {
                switch (PortfolioModel?.Kind)
                {
                    case DRAVEVIO.DRASALIN.CommunicationModel.Enum.PortfolioKind.KeyDocument:
                        return "KeyDocuments_NoData_SubHeadline".Localize();
                    case DRAVEVIO.DRASALIN.CommunicationModel.Enum.PortfolioKind.Favourite:
                        return "Favorites_NoData_SubHeadline".Localize();
                    default:
                        return "MySelection_NoData_SubHeadline".Localize();
                }
            }
        }

        private string _title;
        public string Title
        {
            get => _title;
            // Writes are ignored while no model is loaded or the value is unchanged; otherwise the
            // model's Name is updated and the change flag is set. The loaders write _title
            // directly, so loading does not count as an edit.
            set
            {
                if (_title != value && PortfolioModel != null)
                {
                    _title = value;
                    _portfolioChanged = true;
                    PortfolioModel.Name = value;
                }
            }
        }

        private string _subTitle;
        public string SubTitle
        {
            get => _subTitle;
            // Same rule as Title, applied to the model's Headline.
            set
            {
                if (_subTitle != value && PortfolioModel != null)
                {
                    _portfolioChanged = true;
                    _subTitle = value;
                    PortfolioModel.Headline = value;
                }
            }
        }

        public override PortfolioMeta PortfolioModel { get; set; }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();

            // An empty title is replaced by the current time in invariant format (MM/dd/yyyy
            // HH:mm:ss). Because this passes through the setter, it also sets the change flag
            // whenever a model is loaded.
            if (string.IsNullOrEmpty(Title))
            {
                Title = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            }

            if (_portfolioChanged)
            {
                EditPortfolio(Title, SubTitle);
            }
        }

        /// <summary>
        /// Callers do not await this; the change message goes out only after the service call
        /// completes.
        /// </summary>
        private async void EditPortfolio(string title, string headline)
        {
            if (PortfolioModel != null)
            {
                await PortfolioService.EditPortfolioAsync(PortfolioModel.Gid, title, headline);
                NotifyPortfolioChanged();
            }
        }

        /// <summary>
        /// `!Items?.Any()` is null when Items is null, and then the loading flag decides. Null
        /// Items gives false before loading and true after; a non-empty list gives false and an
        /// empty one gives true.
        /// </summary>
        public bool IsEmpty()
        {
            return !Items?.Any() ?? _loadingFinished;
        }

        /// <summary>
        /// If no portfolio matches, the method returns and leaves earlier state untouched.
        /// Predefined portfolios become read-only, and an empty headline leaves any previous
        /// _subTitle in place.
        /// </summary>
        private void FillPortfolioData(Guid id)
        {
            PortfolioModel = PortfolioService.GetPortfolioByGid(id);
            if (PortfolioModel == null) return;

            IsReadOnly = PortfolioModel.IsPredefined;
            IsPredefined = PortfolioModel.IsPredefined;
            _title = PortfolioModel.Name;
            if (!string.IsNullOrEmpty(PortfolioModel.Headline))
            {
                _subTitle = PortfolioModel.Headline;
            }

            PortfolioGid = PortfolioModel.Gid;
        }

        protected override async void FillViewItems()
        {
            // Only top-level items (empty ParentGuid) are kept here.
            var portfolioItems = PortfolioService.GetPortfolioItems(PortfolioModel).Where(item => item.ParentGuid == Guid.Empty).ToList();
            var position = 0;
            // Positions are assigned in list order and awaited one by one; items without an Id are
            // skipped and use no position. For example, A(Id), B(no Id), C(Id) gives A at 0 and C
            // at 1.
            foreach (var portfolioItem in portfolioItems)
            {
                if (!portfolioItem.Id.HasValue)
                    continue;

                await PortfolioService.MovePortfolioContentAsync(PortfolioGid, portfolioItem.Id.Value, position);
                position++;
            }

            if (PortfolioModel != null && PortfolioModel.Kind == DRAVEVIO.DRASALIN.CommunicationModel.Enum.PortfolioKind.RelationsFolder)
            {
                var userProfile = _userProfileService.GetCurrentProfile();
                if (userProfile?.SelectedIndustryKeys != null)
                {
                    // Each selected key pulls in the sub-items of the top-level folder whose Name
                    // equals that key; keys with no matching folder add nothing.
                    foreach (var relationshipKey in userProfile?.SelectedIndustryKeys)
                    {
                        var item = portfolioItems.FirstOrDefault(i => i.IsFolder && i.Name == relationshipKey);
                        if (item != null)
                        {
                            var folderPortfolioItems = PortfolioService.GetFolderSubItems(item);
                            portfolioItems.AddRange(folderPortfolioItems);
                        }
                    }
                }

                // The ToList copy is needed because removing from portfolioItems while enumerating
                // it would throw. What is left is the top-level non-folders plus the sub-items
                // added above.
                portfolioItems.Where(i => i.IsFolder && i.ParentGuid == Guid.Empty).ToList().ForEach(i => portfolioItems.Remove(i));
            }

            // OrderBy is deferred, so the sort runs each time Items is enumerated.
            Items = portfolioItems.Select(CreateViewItem).ToList().OrderBy(SortOrder);
            
            _loadingFinished = true;
            await System.Threading.Tasks.Task.Delay(200);
            RaiseContentRefreshed();

            NotifyPortfolioChanged();
        }

        private void NotifyPortfolioChanged() 
        {
            // The model is sent only when Items holds at least one entry; an empty or unset list
            // sends null.
            MessengerInstance.Send(MessageKeys.PortfolioChanged, (Items?.Any() ?? false) ? PortfolioModel : null);
        }

        public override Task OnNavigatedTo(object parameter)
        {
            // The parameter must be a Tuple<Guid, bool>; anything else fails the cast. When Item2
            // is true, Item1 is ignored.
            var navigationParameters = (Tuple<Guid, bool>) parameter;
            if (navigationParameters.Item2)
            {
                LoadFavorites();
            }
            else
            {
                FillPortfolioData(navigationParameters.Item1);
            }
            
            // The base call comes after loading, so PortfolioModel is already set when it runs.
            return base.OnNavigatedTo(parameter);
        }

        /// <summary>
        /// Mirrors FillPortfolioData, but uses the favorites portfolio instead of a Gid lookup.
        /// </summary>
        private void LoadFavorites()
        {
            PortfolioModel = PortfolioService.GetFavorites();
            if (PortfolioModel == null) return;

            IsReadOnly = PortfolioModel.IsPredefined;
            IsPredefined = PortfolioModel.IsPredefined;
            _title = PortfolioModel.Name;
            if (!string.IsNullOrEmpty(PortfolioModel.Headline))
            {
                _subTitle = PortfolioModel.Headline;
            }

            PortfolioGid = PortfolioModel.Gid;
        }

        protected override async Task MoveContent(ReorderItemsCommandParameter parameter)
        {
            // iOS and UWP look up the moved item by its old index; other platforms use the new
            // index.
            var item = Items.ElementAt(Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.UWP ? parameter.OldIndex : parameter.NewIndex).Item;
            if (!item.Id.HasValue)
                return;

            await PortfolioService.MovePortfolioContentAsync(PortfolioGid, item.Id.Value, parameter.NewIndex);
            // Not awaited; it rebuilds Items and renumbers every position after the move.
            FillViewItems();
        }
    }
}
