/*
 * Fills the sticky header of the news notifications overview. The title is the navigation
 * element's localized content title, falling back to the localized default overview title when it
 * is null or empty. The subtitle is a fixed localized description, and the header image is looked
 * up by a fixed connect image id. IsInitialized is set at the end.
 */
using System.Threading.Tasks;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Services.Image;

namespace VelbeVik.SubViews.News
{
    public class NewsNotificationsOverviewContentViewModel : StickyHeaderRootViewModel
    {
        private readonly IOfflineImagesService _offlineImagesService;

        public override string ViewAutomationId
        {
            get
            {
                return "NewsNotificationsOverviewContentView";
            }
        }

        public NewsNotificationsOverviewContentViewModel(IOfflineImagesService offlineImagesService)
        {
            _offlineImagesService = offlineImagesService;
        }

        public override Task OnNavigatedTo(object parameter)
        {
            // Any parameter other than a NavigationElement yields null here, so the default title
            // is used.
            Title = parameter is NavigationElement element ? element.ContentItem.Title.Localize() : null;

            if (string.IsNullOrEmpty(Title))
            {
                Title = "NewsOverview_Title".Localize();
            }

            Subtitle = "NewsNotificationsOverview_Description".Localize();
            try
            {
                // Any failure of the image lookup is swallowed and leaves ImagePath as it was, so
                // initialisation still completes.
                ImagePath = this._offlineImagesService.GetImagePathByConnectImageId("asset-newsOverviewContent");
            }
            catch (System.Exception)
            {
            }

            IsInitialized = true;

            return Task.FromResult(true);
        }
    }
}
