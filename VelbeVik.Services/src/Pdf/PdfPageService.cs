/*
 * Lists a PDF's pages from the thumbnail images stored for it. The images sit in a folder named
 * after the document guid in "N" format: 32 hex digits with no hyphens. Each non-empty file
 * becomes one PdfPage, whose page number comes from the file name. A missing folder gives an empty
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.FileSystem;

namespace VelbeVik.Services.Pdf
{
    public class PdfPageService : IPdfPageService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IPathManager _pathManager;

        public PdfPageService()
        {
            _pathManager = Resolver.Resolve<IPathManager>();
            _fileSystem = Resolver.Resolve<IFileSystem>();
        }

        public IEnumerable<PdfPage> Pages(Guid guid)
        {
            var documentThumbnailsPath = Path.Combine(_pathManager.GetPdfThumbnailsPath(), guid.ToString("N"));
            if (!_fileSystem.DirectoryExists(documentThumbnailsPath))
                return Enumerable.Empty<PdfPage>();

            return _fileSystem.Files(documentThumbnailsPath).Select(filePath =>
            {
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                var size = _fileSystem.GetFileSize(filePath);
                // A name that does not parse leaves pageNumber at 0: "12.png" gives 12,
                // "cover.png" gives 0. Pages keep the order Files returns and are not sorted.
                int.TryParse(fileName, out var pageNumber);
                // Zero-byte files are dropped by the null filter below.
                if (size == 0L)
                    return null;
                return new PdfPage {DocumentGid = guid, ImagePath = filePath, PageNumber = pageNumber};
            }).Where(x => x != null).ToList();
        }
    }
}
