/*
 * Carries the fields of one calendar event, filled by the constructor and left settable. Nothing
 * here checks them, for example that the end comes after the start.
 */
using System;

namespace VelbeVik.Services.Calendar
{
    public class CalendarParameters
    {
        public CalendarParameters(
            string eventName, string eventDetails, 
            DateTime startDateTime, DateTime? endDateTime, 
            string startTimeZone, string endTimeZone, 
            string eventLocation)
        {
            EventName = eventName;
            EventDetails = eventDetails;
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            StartTimeZone = startTimeZone;
            EndTimeZone = endTimeZone;
            EventLocation = eventLocation;
        }

        public string EventName { get; set; }
        public string EventDetails { get; set; }
        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// Nullable, so an event can be built without an end time; the time zones are kept as plain
        /// strings.
        /// </summary>
        public DateTime? EndDateTime { get; set; }
        public string StartTimeZone { get; set; }
        public string EndTimeZone { get; set; }
        public string EventLocation { get; set; }
    }
}
