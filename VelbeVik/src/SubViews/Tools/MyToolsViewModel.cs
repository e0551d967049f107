/*
 * Supplies the grouped tool list and the command that runs a tool. Tools come from the repository
 * for the current platform, both in the constructor and whenever navigation passes no tool list,
 * or else from the items passed to OnNavigatedTo. CreateToolGroups removes internal tools unless
 * an internal user is logged in, sets each tool's image path, groups the tools by ContentName and
 * localizes each group header. Every tile shares RunToolCommand, which runs the tool first and
 * then records a tracking event and an analytics action.
 */
using VelbeVik.Controls.Buttons;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Image;
using VelbeVik.Services.Language;
using VelbeVik.Services.Tools;
using VelbeVik.Services.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericViewModel;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Tracking;
using Xamarin.Forms;


namespace VelbeVik.SubViews.Tools
{
    public class MyToolsViewModel : ViewModelBase, IBackable, INavigable
    {
        /// <summary>
        /// Joined with a group's ContentName to form the localization key of its header, so "Sales"
        /// becomes "Tools_Section_Sales".
        /// </summary>
        private const string LabelPrefix = "Tools_Section_";
        private readonly IOfflineImagesService _offlineImagesService;
        private readonly IToolActionGenerator _toolActionGenerator;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly ITrackingService _trackingService;

        public DelegateCommand BrowseCommand { get; protected set; }

        public List<ToolGroup> ToolGroups { get; private set; }

        public MyToolsViewModel(INavigator navigator, IOfflineImagesService offlineImagesService, IToolActionGenerator toolActionGenerator, IAuthenticationManager authenticationManager, ITrackingService trackingService)
        {
            _offlineImagesService = offlineImagesService;
            _toolActionGenerator = toolActionGenerator;
            _authenticationManager = authenticationManager;
            _trackingService = trackingService;
            // The browser call is not awaited, so the command returns before the browser opens.
            BrowseCommand = new DelegateCommand<string>(address => { navigator.ShowBrowser(address); });

            // This must be assigned before the LoadData call below, because each tile item copies
            // RunToolCommand when it is created and would otherwise hold null.
            RunToolCommand = new DelegateCommand<ToolItem>(async tool => { await RunToolAction(tool); });

            // Loads in the constructor, as the price list does: the tile and the menu item navigate
            // without a parameter, and OnNavigatedTo is not called then.
            LoadData();
        }

        public DelegateCommand RunToolCommand { get; }

        private async Task RunToolAction(ToolItem tool)
        {
            // Tracking runs only after RunAction completes. If it throws, nothing is recorded.
            await _toolActionGenerator.RunAction(tool);

            _trackingService.TrackEvent(EventsToTrack.ToolOpen.GetDescription());
            GoogleAnalyticsGateway.TrackAction(Actions.OpenTool, tool.Url);
        }

        public void LoadData()
        {
            // The groups are built while the unit of work is still open, and ToList materializes
            // the tools into a list that CreateToolGroups may modify.
            using (IUnitOfWork uow = UnitOfWorkFactory.Create())
            {
                var toolItemRepository = new ToolItemRepository(uow, Device.RuntimePlatform);
                var tools = toolItemRepository.GetAllToolsForCurrentPlatform().ToList();

                CreateToolGroups(tools);
            }
        }

        public Task OnBackAsync()
        {
            RaiseUpdateScrollPosition();
            return Task.FromResult(true);
        }

        public Task OnNavigatedTo(object parameter)
        {
            // A passed sequence of tools replaces the repository data. Any other parameter,
            // including null, reloads from the repository.
            if (parameter is IEnumerable<ToolItem> toolItems)
            {
                // ToList copies the sequence, so RemoveAll does not change the caller's
                // collection, though ImageUrl is still written on the caller's ToolItem objects.
                CreateToolGroups(toolItems.ToList());
            }
            else
            {
                LoadData();
            }
            return Task.FromResult(true);
        }

        private void CreateToolGroups(List<ToolItem> toolItems)
        {
            // Filtering happens in place, before image paths are assigned and before grouping.
            if (!_authenticationManager.IsInternalUserLoggedIn)
            {
                toolItems.RemoveAll(e => e.IsInternal);
            }

            foreach (var tool in toolItems)
            {
                tool.ImageUrl = _offlineImagesService.GetImagePathFor(tool);
            }

            // GroupBy keeps the order in which each ContentName first appears, so the groups
            // follow the order of the tool list.
            var grouping = toolItems.GroupBy(m => m.ContentName);
            // ToolGroups is replaced on every load rather than being updated.
            ToolGroups = new List<ToolGroup>(
                grouping.Select(groupedTool => new ToolGroup(groupedTool.Key, (LabelPrefix + groupedTool.Key).Localize(),
                    groupedTool.Select(CreateMyToolButtonStackItem).ToList())));
        }

        MyToolButtonStackItem CreateMyToolButtonStackItem(ToolItem tool)
        {
            return new MyToolButtonStackItem
            {
                ToolItem = tool,
                RunToolCommand = RunToolCommand
            };
        }
    }
}
