/*
 * Pairs two integer values, DId and CId, and carries no behavior.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates
{
    [ExcludeFromCodeCoverage]
    public class MinifiedDocumentContentId
    {
        public int DId { get; set; }

        public int CId { get; set; }
    }
}
