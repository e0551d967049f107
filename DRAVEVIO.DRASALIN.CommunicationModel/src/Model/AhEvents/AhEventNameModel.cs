/*
 * Pairs a language identifier with the event name given in that language.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents
{
    [ExcludeFromCodeCoverage]
    public class AhEventNameModel
    {
        public string LanguageId { get; set; }

        public string EventName { get; set; }
    }
}
