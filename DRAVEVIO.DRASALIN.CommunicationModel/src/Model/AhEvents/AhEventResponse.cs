/*
 * Pairs an AhEventResponseStatus value with the AhEventModel it describes.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents
{
    [ExcludeFromCodeCoverage]
    public class AhEventResponse
    {
        public AhEventResponseStatus Status { get; set; }

        public AhEventModel AhEvent { get; set; }
    }
}
