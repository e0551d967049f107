/*
 * Request body carrying an array of DocumentUpdatesDocInfo, the same record type DocumentUpdates
 * lists.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates
{
    [ExcludeFromCodeCoverage]
    public class DocumentUpdatesRequest
    {
        public DocumentUpdatesDocInfo[] Documents { get; set; }
    }
}
