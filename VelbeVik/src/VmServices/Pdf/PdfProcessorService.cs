/*
 * Works on PDFs through the PDF library: it renders pages to PNG thumbnails and builds new
 * documents from chosen pages of existing files. Each reading method opens and parses the file
 * again rather than caching it. Page selections are looked up by their PageNumber, used as a
 * zero-based index, and added in list order. New documents go to the local PDF folder under the
 * file name the local document service gives. Appending rewrites the existing file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mivoza.Pdf;
using Mivoza.Pdf.Rendering;
using VelbeVik.Services.Document;
using VelbeVik.Services.FileSystem;

namespace VelbeVik.VmServices.Pdf
{
    /// <summary>
    /// The PDF editor's work over the PDF core: page thumbnails under the PDF thumbnails folder,
    /// and new PDFs of chosen pages (numbered from 0, as the page selector numbers them), written
    /// where the user's local documents are kept ("&lt;Gid&gt;.pdf").
    /// </summary>
    public class PdfProcessorService : IPdfProcessorService
    {
        /// <summary>
        /// Thumbnails are rendered at screen resolution.
        /// </summary>
        private const double ThumbnailResolution = 72;

        private readonly IPathManager _pathManager;
        private readonly ILocalDocumentService _localDocumentService;

        public PdfProcessorService(IPathManager pathManager, ILocalDocumentService localDocumentService)
        {
            _pathManager = pathManager;
            _localDocumentService = localDocumentService;
        }

        public Task<string> RenderImage(PdfPage page, string dir, string filename, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                // The dir argument becomes a subfolder of the thumbnails folder; CreateDirectory
                // does nothing when it already exists.
                var folder = Path.Combine(_pathManager.GetPdfThumbnailsPath(), dir);
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, filename);
                // File.Create replaces any thumbnail already at this path.
                using (var stream = File.Create(path))
                {
                    new PdfPageRenderer(page).ConvertPageToImage(ThumbnailResolution, stream, PdfPageImageFormat.Png);
                }
                // Returns the full path of the PNG file it wrote.
                return path;
            }, cancellationToken);
        }

        public PdfPage ExtractPage(int pageNumber, string filePath, bool isLocal)
        {
            return CreateFixedDocument(filePath).Pages[pageNumber];
        }

        /// <summary>
        /// From and to are both included.
        /// </summary>
        public IList<PdfPage> ExtractPages(string filePath, int from, int to)
        {
            // Example: from 2 and to 4 skip two pages and take three, giving pages 2, 3 and 4.
            // When to is below from, the count is zero or less and the list is empty. A range past
            // the end is simply shortened.
            return CreateFixedDocument(filePath).Pages.Skip(from).Take(to - from + 1).ToList();
        }

        public PdfFixedDocument CreateFixedDocument(string filePath)
        {
            // The stream is disposed when this method returns, right after the document has been
            // built from it.
            using (var stream = File.OpenRead(filePath))
            {
                return new PdfFixedDocument(stream);
            }
        }

        public PdfFixedDocument CreateFixedDocument(string filePath, IList<Services.Pdf.PdfPage> pages)
        {
            var source = CreateFixedDocument(filePath);
            var document = new PdfFixedDocument();
            // Each selection maps to the page at its index in the source. Duplicates give repeated
            // pages, and an index past the end throws.
            document.Pages.AddRange(pages.Select(p => source.Pages[p.PageNumber]));
            return document;
        }

        public int PageNumber(string filePath)
        {
            // Returns the page count of the file, loading the whole document to get it.
            return CreateFixedDocument(filePath).Pages.Count;
        }

        public void CreateNewPdf(LocalDocumentBO newDocument, LocalDocumentBO sourceDocument, IList<Services.Pdf.PdfPage> pages)
        {
            CreateNewPdf(CreateFixedDocument(sourceDocument.LocalPath, pages), NewPath(newDocument));
        }

        public void CreateNewPdfBasedOnExisting(LocalDocumentBO newDocument, LocalDocumentBO pagesSourceDocument, IList<Services.Pdf.PdfPage> pages, LocalDocumentBO existingDocument)
        {
            CreateNewPdf(Join(existingDocument, pagesSourceDocument, pages), NewPath(newDocument));
        }

        public void AppendExistingPdf(LocalDocumentBO existingDocument, LocalDocumentBO pagesSourceDocument, IList<Services.Pdf.PdfPage> pages)
        {
            // The existing file is read completely in Join before it is saved over, so its old
            // pages come first in the result.
            CreateNewPdf(Join(existingDocument, pagesSourceDocument, pages), existingDocument.LocalPath);
        }

        public void CreateNewPdf(PdfFixedDocument newDocument, string fileName)
        {
            // Creates the target folder first, since the local PDF folder may not exist before the
            // first save.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            newDocument.Save(fileName);
        }

        /// <summary>
        /// All pages of the existing document, then the chosen pages of the source.
        /// </summary>
        private PdfFixedDocument Join(LocalDocumentBO existingDocument, LocalDocumentBO pagesSourceDocument, IList<Services.Pdf.PdfPage> pages)
        {
            // Both documents are loaded from disk; the source's chosen pages are added after every
            // page of the existing document.
            var document = CreateFixedDocument(existingDocument.LocalPath);
            document.Pages.AddRange(CreateFixedDocument(pagesSourceDocument.LocalPath, pages).Pages);
            return document;
        }

        private string NewPath(LocalDocumentBO newDocument)
        {
            // The file is placed in the local PDF folder under the name the local document service
            // gives the new document.
            return Path.Combine(_pathManager.GetLocalPdfPath(), _localDocumentService.GetFilename(newDocument));
        }
    }
}
