/*
 * Identifies a document and its content by id, with a change date, optional change ticks and a
 * size.
 */
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class DocumentUpdatesDocInfoDto
    {
        public int DocumentContentId { get; set; }
        public int DocumentId { get; set; }
        public DateTime ChangedDate { get; set; }
        public long? ChangedDateTicks { get; set; }
        public long Size { get; set; }
    }
}
