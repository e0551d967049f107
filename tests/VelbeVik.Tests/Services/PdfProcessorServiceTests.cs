/*
 * Tests the PDF editor service with a blank three-page A4 source that PdfPig builds in a temporary
 * folder. The faked path manager points every path at that folder, and the faked document service
 * names the output after the new document's Gid. CreateNewPdf and AppendExistingPdf both write to
 * that one file, and PageNumber counts its pages.
 */
using System;
using System.IO;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Writer;
using VelbeVik.Services.Document;
using VelbeVik.Services.FileSystem;
using VelbeVik.VmServices.Pdf;
using Xunit;
using PdfPage = VelbeVik.Services.Pdf.PdfPage;

namespace VelbeVik.Tests.Services
{
    public class PdfProcessorServiceTests
    {
        // The PDF editor writes the chosen pages as the user's new document, and appending adds
        // chosen pages after those of an existing one.
        [Fact]
        public void CreateNewPdf_WritesTheChosenPages_AndAppendAddsToThem()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var source = new LocalDocumentBO { LocalPath = Path.Combine(folder, "source.pdf") };
            using (var builder = new PdfDocumentBuilder())
            {
                for (int i = 0; i < 3; i++)
                {
                    builder.AddPage(PageSize.A4);
                }
                File.WriteAllBytes(source.LocalPath, builder.Build());
            }
            // Both fakes ignore which member is called. The document service fake casts its first
            // argument, so that argument must be a LocalDocumentBO.
            var service = new PdfProcessorService(Fake<IPathManager>.Of((name, args) => folder),
                Fake<ILocalDocumentService>.Of((name, args) => ((LocalDocumentBO)args[0]).Gid.ToString("N") + ".pdf"));
            var created = new LocalDocumentBO { Gid = Guid.NewGuid() };

            // Two of the three source pages are chosen, so the new file should have 2 pages.
            service.CreateNewPdf(created, source, new[] { new PdfPage { PageNumber = 0 }, new PdfPage { PageNumber = 2 } });
            // The test sets LocalPath itself to the name the fake gave, so PageNumber reads the
            // file that CreateNewPdf wrote.
            created.LocalPath = Path.Combine(folder, created.Gid.ToString("N") + ".pdf");
            Assert.Equal(2, service.PageNumber(created.LocalPath));

            // One more page goes after the existing two, giving 2 + 1 = 3.
            service.AppendExistingPdf(created, source, new[] { new PdfPage { PageNumber = 1 } });
            Assert.Equal(3, service.PageNumber(created.LocalPath));
        }
    }
}
