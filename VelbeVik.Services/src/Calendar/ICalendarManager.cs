/*
 * Adds a calendar entry, either from an event id or from a CalendarParameters object.
 */
namespace VelbeVik.Services.Calendar
{
    using System.Threading.Tasks;

    public interface ICalendarManager
    {
        Task AddToCalendar(int eventId);

        Task AddToCalendar(CalendarParameters calendarParameters);
    }
}
