/*
 * PDF operations: rendering a page to an image, extracting pages, counting them, and building,
 * saving or extending documents from chosen pages. Two PdfPage types appear. The imported
 * library's type is used for rendering and extraction, and the app's Services.Pdf.PdfPage is used
 * for the page lists that drive document creation.
 */
using VelbeVik.Services.Document;
using Mivoza.Pdf;
using Mivoza.Pdf.Rendering;

using System.Collections.Generic;

using VelbeVik.Utilities;

using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.VmServices.Pdf
{
    public interface IPdfProcessorService
    {
        /// <summary>
        /// Takes a CancellationToken so rendering can be stopped, and returns a string.
        /// </summary>
        Task<string> RenderImage(PdfPage page, string dir, string filename, CancellationToken cancellationToken);

        PdfPage ExtractPage(int pageNumber, string filePath, bool isLocal);

        IList<PdfPage> ExtractPages(string filePath, int from, int to);

        PdfFixedDocument CreateFixedDocument(string filePath);

        /// <summary>
        /// This overload takes app-side page descriptions, not library pages.
        /// </summary>
        PdfFixedDocument CreateFixedDocument(string filePath, IList<Services.Pdf.PdfPage> pages);

        int PageNumber(string filePath);

        void CreateNewPdf(LocalDocumentBO newDocument, LocalDocumentBO sourceDocument, IList<Services.Pdf.PdfPage> pages);

        void CreateNewPdfBasedOnExisting(LocalDocumentBO newDocument, LocalDocumentBO pagesSourceDocument, IList<Services.Pdf.PdfPage> pages, LocalDocumentBO existingDocument);

        void AppendExistingPdf(LocalDocumentBO existingDocument, LocalDocumentBO pagesSourceDocument, IList<Services.Pdf.PdfPage> pages);

        /// <summary>
        /// This CreateNewPdf overload saves an already built PdfFixedDocument under a file name,
        /// unlike the LocalDocumentBO overload.
        /// </summary>
        void CreateNewPdf(PdfFixedDocument newDocument, string fileName);
    }
}
