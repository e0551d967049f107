/*
 * Pairs a language id with an event name in that language.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.AhEvents
{
    public class AhEventNameModel
    {
        public string LanguageId { get; set; }

        public string EventName { get; set; }
    }
}
