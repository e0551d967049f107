/*
 * Holds a document count and the documents picked for highlighting.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.Document
{
    public class DocumentsSummary
    {
        public int DocumentsCount { get; set; }

        public IEnumerable<DocumentItem> HighlightedDocuments { get; set; }
    }
}
