/*
 * Three event states; NoChange aliases UpToDate (1) and NoEventsAvailable aliases NoEvent (0).
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents
{
    public enum AhEventResponseStatus
    {
        NoEvent = 0,
        UpToDate = 1,
        NeedsUpdating = 2,
        NoChange = UpToDate,
        NoEventsAvailable = NoEvent
    }
}
