/*
 * Presents a single event. Navigation hands in an EventItem, and from it the class builds display
 * strings for the start and end dates and a one-line location. It also exposes commands to open a
 * link, write a mail and add the event to the calendar. The culture for date formatting is read
 * from user settings once, in the constructor. AddToCalendarCommand reads Item, so OnNavigatedTo
 * must run before it.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Calendar;
using VelbeVik.Services.Events;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.Events
{
    public class EventDetailsViewModel : ViewModelBase, INavigable
    {
        /// <summary>
        /// Captured once at construction, so later changes to the user's culture setting are not
        /// seen by SetDates.
        /// </summary>
        private CultureInfo _cultureInfo;

        public EventDetailsViewModel(ICalendarManager calendarManager, INavigator navigator, IMailManager mailManager, IUserCurrentSettings userCurrentSettings)
        {
            BrowseCommand = new DelegateCommand<string>(async (url) => { await navigator.ShowBrowser(url, true); });
            MailCommand = new DelegateCommand<string>(async (email) =>
            {
                // A null or empty address makes the command do nothing instead of opening a
                // composer.
                if (!string.IsNullOrEmpty(email))
                {
                    await mailManager.ComposeMail(new[] { email }, null, string.Empty);
                }
            });

            AddToCalendarCommand = new DelegateCommand(
                async () =>
                {
                    // The action is tracked before the calendar call, so it is recorded even if
                    // adding the event fails.
                    GoogleAnalyticsGateway.TrackAction(Actions.ADD_EVENT_TO_CALENDAR, this.Item.Id.ToString());
                    await calendarManager.AddToCalendar(this.Item.Id);
                }
            );

            _cultureInfo = userCurrentSettings.CultureInfo;
        }

        public DelegateCommand BrowseCommand
        {
            get;
            protected set;
        }

        public DelegateCommand MailCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// Getter-only, unlike the two commands above, so only the constructor can assign it.
        /// </summary>
        public DelegateCommand AddToCalendarCommand { get; }

        public EventItem Item { get; private set; }
        public string Location { get; private set; }
        public string StartDate { get; private set; }
        public string EndDate { get; private set; }

        public Task OnNavigatedTo(object parameter)
        {
            // This is a direct cast, so a parameter of any other type throws InvalidCastException.
            this.Item = (EventItem)parameter;

            // Dates and location are both derived from Item, so Item must be assigned before these
            // calls.
            this.SetDates(_cultureInfo);
            this.SetLocation();

            return Task.FromResult(true);
        }
       
        private void SetDates(CultureInfo cultureInfo)
        {
            try
            {
                // "D" is the culture's long date pattern, and .Date drops the time of day before
                // formatting.
                this.StartDate = this.Item.StartDate.Date.SafeToString("D", cultureInfo);
                this.EndDate = this.Item.EndDate.Date.SafeToString("D", cultureInfo);
            }
            catch (CultureNotFoundException)
            {
                // When the culture cannot be found, both dates fall back to the overload that
                // takes no culture.
                this.StartDate = this.Item.StartDate.Date.SafeToString("D");
                this.EndDate = this.Item.EndDate.Date.SafeToString("D");
            }

        }

        private void SetLocation()
        {
            // Each non-empty part is appended with a trailing ", " except the country. For
            // example, description "Hall A", city "Oslo" and country "Norway" give "Hall A, Oslo,
            // Norway", and all parts empty give an empty string.
            string addressString = string.Empty;

            if (!string.IsNullOrEmpty(this.Item.LocationDescription))
            {
                addressString += $"{this.Item.LocationDescription}, ";
            }

            if (!string.IsNullOrEmpty(this.Item.LocationStreetAddress))
            {
                addressString += $"{this.Item.LocationStreetAddress}, ";
            }

            if (!string.IsNullOrEmpty(this.Item.City))
            {
                addressString += $"{this.Item.City}, ";
            }

            if (!string.IsNullOrEmpty(this.Item.LocationAddressRegion))
            {
                addressString += $"{this.Item.LocationAddressRegion}, ";
            }

            if (!string.IsNullOrEmpty(this.Item.LocationCountry))
            {
                addressString += $"{this.Item.LocationCountry}";
            }

            this.Location = addressString;
        }
    }
}
