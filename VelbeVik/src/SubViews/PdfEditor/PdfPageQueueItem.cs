/*
 * Pairs a page with a page number; both are set once in the constructor and cannot be changed from
 * outside.
 */
using Mivoza.Pdf;

namespace VelbeVik.SubViews.PdfEditor
{
   public class PdfPageQueueItem
    {
        public PdfPageQueueItem(PdfPage page, int pageNumber)
        {
            Page = page;
            PageNumber = pageNumber;
        }

        public PdfPage Page { get; private set; }
        
        public int PageNumber { get; private set; }
    }
}
