/*
 * Prepares the product landing content. When the caller passes an offering view model with
 * sections, or a navigation element with children, the products image is shown. Otherwise a
 * placeholder is shown with a command that opens the industry profile.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Navigator;
using VelbeVik.Services.Image;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.SubViews.Products
{
    public class OfferingContentViewModel : StickyHeaderRootViewModel
    {
        private readonly INavigator _navigator;
        private readonly IOfflineImagesService _imageService;
        public OfferingContentViewModel(INavigator navigator, IOfflineImagesService offlineImagesService)
        {
            _navigator = navigator;
            _imageService = offlineImagesService;
        }

        public override string ViewAutomationId => "OfferingContentView";

        public override Task OnNavigatedTo(object parameter)
        {
            Title = "MyProduct_Title".Localize();
            Subtitle = "MyProduct_Text".Localize();
            // && binds tighter than ||, so each parameter type is tested with its own emptiness
            // check. A null parameter, or any other type, falls to the placeholder branch.
            if (parameter is OfferingViewModel offeringViewModel && offeringViewModel.Sections.Any() ||
                parameter is NavigationElement containerNavigationElement &&
                containerNavigationElement.SubItems.Any())
            {
                try
                {
                    ImagePath = _imageService.GetImagePathByConnectImageId("asset-myProducts");
                }
                catch (Exception)
                {

                }
            }
            else
            {
                ShowMyProfilePlaceholder = true;
                // The command opens the industry profile as a root view and passes no parameter.
                GoToMyProfileCommand = new DelegateCommand(() => { _navigator.ShowRootView(NavigationTypeKey.IndustryProfile, null); });
            }
            IsInitialized = true;
            return Task.FromResult(true);
        }
    }
}
