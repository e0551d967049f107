/*
 * Fills the sticky header's title, subtitle and image when the view is navigated to, then marks
 * the view model as initialized.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel;
using VelbeVik.Services.Language;
using VelbeVik.Services.Image;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.StickyHeader;
using ContentItem = VelbeVik.Services.ContentItem.ContentItem;

namespace VelbeVik.SubViews.News
{
    public class NewsOverviewContentViewModel : StickyHeaderRootViewModel
    {
        private readonly IOfflineImagesService _offlineImagesService;

        public NewsOverviewContentViewModel(IOfflineImagesService offlineImagesService)
        {
            _offlineImagesService = offlineImagesService;
        }

        public override Task OnNavigatedTo(object parameter)
        {
            // Uses the navigation element's localized title, falling back to the dashboard title
            // when there is no element or the title comes out empty.
            Title = (parameter as NavigationElement)?.ContentItem.Title.Localize();
            if (string.IsNullOrEmpty(Title))
            {
                Title = "Dashboard_NewsOverview_Title".Localize();
            }

            Subtitle = "NewsOverview_Description".Localize();
            // Any failure of the image lookup is swallowed, so ImagePath keeps its earlier value
            // and the view model is still marked initialized.
            try
            {
                ImagePath = _offlineImagesService.GetImagePathByConnectImageId("asset-newsOverviewContent");
            }
            catch (Exception)
            {
            }

            IsInitialized = true;
            return Task.FromResult(true);
        }

        public override string ViewAutomationId => "NewsOverviewContentView";
    }
}
