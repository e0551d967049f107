/*
 * Holds an integer UId, a string Data value and an int array RemovedDocuments; it is data only.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates
{
    [ExcludeFromCodeCoverage]
    public class MinifiedDocumentUpdate
    {
        public int UId { get; set; }

        public string Data { get; set; }

        public int[] RemovedDocuments { get; set; }
    }
}
