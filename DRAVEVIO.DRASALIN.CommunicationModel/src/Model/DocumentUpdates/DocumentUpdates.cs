/*
 * Wraps a list of changed documents, each described by a DocumentUpdatesDocInfo record.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates
{
    [ExcludeFromCodeCoverage]
    public class DocumentUpdates
    {
        public List<DocumentUpdatesDocInfo> ChangedDocuments { get; set; }
    }
}
