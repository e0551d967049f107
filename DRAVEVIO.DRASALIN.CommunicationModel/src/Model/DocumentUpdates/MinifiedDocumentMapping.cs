/*
 * Pairs a string CID with an integer DId and carries no behavior.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates
{
    [ExcludeFromCodeCoverage]
    public class MinifiedDocumentMapping
    {
        public string CID { get; set; }

        public int DId { get; set; }
    }
}
