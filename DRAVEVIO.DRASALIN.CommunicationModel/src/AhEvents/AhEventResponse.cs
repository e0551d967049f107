/*
 * Wraps an AhEventModel together with one of three AhEventResponseStatus values.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.AhEvents
{
    public class AhEventResponse
    {
        public AhEventResponseStatus Status { get; set; }
        public AhEventModel AhEvent { get; set; }
    }

    public enum AhEventResponseStatus
    {
        NoEvent,
        UpToDate,
        NeedsUpdating
    }
}
