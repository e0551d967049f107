/*
 * Wraps a list of changed documents as DocumentUpdatesDocInfoDto entries.
 */
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class DocumentUpdates
    {
        public List<DocumentUpdatesDocInfoDto> ChangedDocuments { get; set; }
    }
}
