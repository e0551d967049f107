/*
 * Fills the services landing content: it records a tracking event, sets the localized title and
 * subtitle, looks up the services image and marks the view initialised. All of this finishes
 * synchronously.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Services.Image;
using VelbeVik.Services.Language;
using VelbeVik.Services.Tracking;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.SubViews.Products
{
    public class MyServicesContentViewModel : StickyHeaderRootViewModel
    {
        private readonly ITrackingService _trackingService;
        private readonly IOfflineImagesService _offlineImagesService;

        public MyServicesContentViewModel(ITrackingService trackingService, IOfflineImagesService offlineImagesService)
        {
            _trackingService = trackingService;
            _offlineImagesService = offlineImagesService;
        }

        public override string ViewAutomationId => "MyServicesContentView";

        public override Task OnNavigatedTo(object parameter)
        {
            _trackingService.TrackEvent(EventsToTrack.MyServices.GetDescription());

            var imagesService = _offlineImagesService;

            Title = "MyServices_Title".Localize();
            Subtitle = "MyServices_SubTitle".Localize();

            // Any exception from the image lookup is discarded and ImagePath stays unchanged.
            // IsInitialized is therefore still set, and the page shows without the image.
            try
            {
                ImagePath = imagesService.GetImagePathByConnectImageId("asset-services");
            }
            catch (Exception)
            {

            }

            IsInitialized = true;
            // The returned task is already complete, so awaiting callers continue at once.
            return Task.FromResult(true);
        }
    }
}
