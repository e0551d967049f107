/*
 * Per-document change record holding content and document ids, a change date, optional ticks, a
 * size as long and a revision string.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.DocumentUpdates
{
    [ExcludeFromCodeCoverage]
    public class DocumentUpdatesDocInfo
    {
        public int DocumentContentId { get; set; }

        public int DocumentId { get; set; }

        public DateTime ChangedDate { get; set; }

        /// <summary>
        /// Nullable and set independently of ChangedDate; nothing here keeps the two consistent.
        /// </summary>
        public long? ChangedDateTicks { get; set; }

        public long Size { get; set; }

        public string Revision { get; set; }
    }
}
