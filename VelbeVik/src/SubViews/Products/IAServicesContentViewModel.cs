/*
 * Fills the IA services content page on navigation with a localized title and subtitle. It then
 * shows either an image or, when there is nothing to show, a placeholder with a command that opens
 * the MyProfile root view.
 */
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Navigator;
using VelbeVik.Services.Image;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.SubViews.Products
{
    public class IAServicesContentViewModel: StickyHeaderRootViewModel
    {
        private readonly INavigator _navigator;
        private readonly IOfflineImagesService _imageService;

        public IAServicesContentViewModel(INavigator navigator, IOfflineImagesService offlineImagesService)
        {
            _navigator = navigator;
            _imageService = offlineImagesService;
        }

        public override string ViewAutomationId => "IAServicesContentView";

        public override Task OnNavigatedTo(object parameter)
        {
            Title = "IAServices_Title".Localize();
            Subtitle = "IAServices_Text".Localize();

            // An image is shown when the parameter is a sticky header with at least one section,
            // or a navigation element with at least one sub item. Any other parameter, including
            // null, gets the placeholder.
            if (parameter is IAServicesStickyHeaderViewModel stickyHeader && stickyHeader.Sections.Any()
                || parameter is NavigationElement navigationElement && navigationElement.SubItems.Any())
            {
                ImagePath = _imageService.GetImagePathByConnectImageId("asset-IAservices");
            }
            else
            {
                ShowMyProfilePlaceholder = true;

                GoToMyProfileCommand = new DelegateCommand(() => _navigator.ShowRootView(NavigationTypeKey.MyProfile));
            }
            // Set in both branches. The work is synchronous, so an already completed task is
            // returned.
            IsInitialized = true;

            return Task.FromResult(true);
        }
    }
}
