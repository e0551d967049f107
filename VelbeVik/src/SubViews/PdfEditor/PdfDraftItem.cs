/*
 * Carries the pages chosen for a new PDF, the document they came from, and an optional existing
 * PDF to build on.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Services.Document;
using VelbeVik.Services.Pdf;

namespace VelbeVik.SubViews.PdfEditor
{
    public class PdfDraftItem
    {
        public IList<PdfPage> Pages { get; set; }

        public Guid SourceDocumentGid { get; set; }

        public LocalDocumentBO BaseDocument { get; set; }
    }
}
