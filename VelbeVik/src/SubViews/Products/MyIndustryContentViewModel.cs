/*
 * Prepares the industry screen's header and decides between content and a profile prompt. The
 * title and subtitle keys depend on whether the current business stream is General. If the
 * navigation parameter carries sections or sub-items, the header image is resolved for the content
 * item stored under "myIndustry2". Otherwise a placeholder is shown with a command that opens the
 * MyProfile root view. Both paths set IsInitialized and return an already completed task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Image;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.StickyHeader;
using DRAVEVIO.DRASALIN.Common.Enums;
using VelbeVik.Services.BusinessStream;

namespace VelbeVik.SubViews.Products
{
    public class MyIndustryContentViewModel : StickyHeaderRootViewModel
    {
        public MyIndustryContentViewModel(
            INavigator navigator,
            IUnitOfWorkFactory unitOfWorkFactory,
            IOfflineImagesService offlineImagesService,
            IBusinessStreamService businessStreamService)
        {
            _navigator = navigator;
            _uowFactory = unitOfWorkFactory;
            _imageService = offlineImagesService;
            _businessStreamService = businessStreamService;
        }

        public override string ViewAutomationId => "MyIndustryContentView";

        public override Task OnNavigatedTo(object parameter)
        {

            // Only the General stream uses the MyIndustry texts. Every other stream gets the
            // IAIndustries texts.
            if (_businessStreamService.CurrentBusinessStream == BusinessStream.General)
            {
                Title = VelbeVik.Services.Language.LanguageExtensions.Localize("MyIndustry_Title");
                Subtitle = VelbeVik.Services.Language.LanguageExtensions.Localize("MyIndustry_Text");
            }
            else
            {
                Title = VelbeVik.Services.Language.LanguageExtensions.Localize("IAIndustries_Title");
                Subtitle = VelbeVik.Services.Language.LanguageExtensions.Localize("IAIndustries_Text");
            }
            

            // Because && binds tighter than ||, either a sticky-header model with at least one
            // section or a navigation element with at least one sub-item counts as content.
            if (parameter is MyIndustryStickyHeaderViewModel stickyHeaderViewModel && stickyHeaderViewModel.Sections.Any() ||
                parameter is NavigationElement ne && ne.SubItems.Any())
            {
                // The unit of work is disposed as soon as the image path is looked up.
                using (var uow = _uowFactory.Create())
                {
                    var contentItemRepo = new Services.ContentItem.ContentItemRepository(uow);
                    var contentItem = contentItemRepo.GetBy("myIndustry2");

                    // Any exception from the image lookup is swallowed, so ImagePath keeps its
                    // previous value and the screen still initializes.
                    try
                    {
                        ImagePath = _imageService.GetImagePathFor(contentItem);
                    }
                    catch (Exception)
                    {
                    }
                }

                IsInitialized = true;
                return Task.FromResult(true);
            }

            // This path is reached when the parameter matches neither form or has no items. The
            // view then shows the placeholder and uses the command to send the user to their
            // profile.
            ShowMyProfilePlaceholder = true;
            GoToMyProfileCommand = new DelegateCommand(() =>
                _navigator.ShowRootView(NavigationTypeKey.MyProfile));

            IsInitialized = true;
            return Task.FromResult(true);
        }

        private readonly INavigator _navigator;
        private readonly IUnitOfWorkFactory _uowFactory;
        private readonly IOfflineImagesService _imageService;
        private readonly IBusinessStreamService _businessStreamService;
    }
}
