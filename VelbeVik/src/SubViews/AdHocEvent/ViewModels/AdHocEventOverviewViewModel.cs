/*
 * Fills an overview screen of an ad hoc event from an OverviewDto. The DTO comes from the
 * navigation parameter or, failing that, from IAhEventService. A command adds the event's start
 * and end times to the device calendar through ICalendarManager.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Calendar;
using VelbeVik.Services.Image;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.AdHocEvent.ViewModels
{
    public class AdHocEventOverviewViewModel : ViewModelBase, INavigable
    {
        private readonly IAhEventService _ahEventService;
        private readonly IOfflineImagesService _imageService;
        private readonly ICalendarManager _calendarManager;


        public AdHocEventOverviewViewModel(IAhEventService ahEventService, IOfflineImagesService offlineImagesService, ICalendarManager calendarManager)
        {
            _imageService = offlineImagesService;
            _ahEventService = ahEventService;
            _calendarManager = calendarManager;
        }
        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string Description { get; set; }

        public string ImagePath { get; set; }

        public string BannerText { get; set; }

        public bool IsInitialized { get; set; }
      
        public DateTime? EventStartDateTime { get; set; }

        public DateTime? EventEndDateTime { get; set; }

        public string ViewAutomationId => "AdHocEventOverview";

        /// <summary>
        /// The getter builds a new command on each read. Running it needs EventStartDateTime to
        /// hold a value, while the end time and the last three arguments may be null.
        /// </summary>
        public DelegateCommand AddToCalendarCommand => new DelegateCommand(async () =>
        {
            await _calendarManager.AddToCalendar(new CalendarParameters(this.Title, this.Description, EventStartDateTime.Value, EventEndDateTime, null, null, null));
        });

        public async Task OnNavigatedTo(object parameter)
        {
            // Set first, so even a load that finds no overview marks the model as initialized.
            IsInitialized = true;

            // A parameter of any other type, or null, falls through to the service call.
            var overviewInfo = parameter as OverviewDto;
            if (overviewInfo == null)
                overviewInfo = await _ahEventService.GetOverview();

            if (overviewInfo == null)
            {
                return;
            }

            // Nothing is copied when neither source yields an overview, so earlier values stay in
            // place.
            Title = overviewInfo.OverviewTitle;
            Description = overviewInfo.OverviewText;
            Subtitle = overviewInfo.OverviewSubtitle;
            ImagePath = _imageService.GetImagePathByConnectImageId(overviewInfo.OverviewImageId);
            BannerText = overviewInfo.OverviewBannerText;
            EventStartDateTime = overviewInfo.OverviewEventStartDateTime;
            EventEndDateTime = overviewInfo.OverviewEventEndDateTime;

        }
    }
}
