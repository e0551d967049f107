/*
 * Adds events to the device calendar by starting Android's calendar insert activity, with the
 * event fields passed as intent extras. One overload loads the event by id from the local
 * repository inside a unit of work; the other takes the fields directly from CalendarParameters.
 * Both send times as milliseconds since the Unix epoch and set both timezone extras to UTC. They
 * return an already-completed task once the activity has started, and the user finishes the insert
 * in the calendar app.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Calendar;
using VelbeVik.Services.Events;
using Android.App;
using Android.Content;
using Android.Provider;
using Plugin.CurrentActivity;

namespace VelbeVik.IoCImplementations
{
    public class CalendarManager : ICalendarManager
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        /// <summary>
        /// Captured at construction and used to start the calendar intent.
        /// </summary>
        private readonly Activity _context = CrossCurrentActivity.Current.Activity;

        public CalendarManager()
        {
            // Resolved from the container when the manager is created, so IUnitOfWorkFactory must
            // be registered before then.
            unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
        }

        public Task AddToCalendar(int eventId)
        {
            AddToCalendarInternal(eventId);
            return Task.FromResult(0);
        }

        public Task AddToCalendar(CalendarParameters calendarParameters)
        {

            var intent = new Intent(Intent.ActionInsert);
            const string timezone = "UTC";

            intent.SetData(CalendarContract.Events.ContentUri);
            intent.PutExtra("title", calendarParameters.EventName);
            intent.PutExtra("description", calendarParameters.EventDetails);
            intent.PutExtra("beginTime", GetDateInMilliseconds(calendarParameters.StartDateTime));

            // The end time is optional; when it is null, no endTime extra is sent.
            if (calendarParameters.EndDateTime != null)
            {
                intent.PutExtra("endTime", GetDateInMilliseconds((DateTime)calendarParameters.EndDateTime));
            }

            intent.PutExtra("eventTimezone", timezone);
            intent.PutExtra("eventEndTimezone", timezone);
            intent.PutExtra("eventLocation", calendarParameters.EventLocation);

            _context.StartActivity(intent);

            return Task.FromResult(0);
        }

        private void AddToCalendarInternal(int eventId)
        {
            var item = GetEventById(eventId);
            var intent = new Intent(Intent.ActionInsert);
            const string timezone = "UTC";

            intent.SetData(CalendarContract.Events.ContentUri);
            intent.PutExtra("title", item.Name);
            intent.PutExtra("description", item.Details);
            intent.PutExtra("beginTime", GetDateInMilliseconds(item.StartDate));
            intent.PutExtra("endTime", GetDateInMilliseconds(item.EndDate));
            intent.PutExtra("eventTimezone", timezone);
            intent.PutExtra("eventEndTimezone", timezone);
            intent.PutExtra("eventLocation", item.City);

            _context.StartActivity(intent);
        }

        private EventItem GetEventById(int eventId)
        {
            // The unit of work is disposed as soon as the lookup returns.
            using (var unitOfWork = unitOfWorkFactory.Create())
            {
                var eventRepository = new Repository<EventItem>(unitOfWork);
                // The repository key is a string, so the integer id is converted, e.g. 42 becomes
                // "42".
                return eventRepository.GetByKey(eventId.ToString());
            }
        }

        /// <summary>
        /// ToUniversalTime treats a DateTime of Unspecified kind as local. Example: 1970-01-02
        /// 00:00 UTC gives 86,400,000.
        /// </summary>
        private long GetDateInMilliseconds(DateTime date)
        {
            return (long)date.ToUniversalTime()
                .Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))
                .TotalMilliseconds;
        }
    }
}
