// Stand-in for the PDF core library that 003 names (not served): PdfFixedDocument, PdfPage and PdfException.
// Reading and writing hand on to PdfPig (served): a document read from a stream lists its pages, and saving a document
// copies each page from the PDF it came from, so a new document of chosen pages is written.
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Exceptions;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Writer;

namespace Mivoza.Pdf.Core.Exceptions
{
    public class PdfException : Exception
    {
        public PdfException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}

namespace Mivoza.Pdf.Graphics
{
    internal static class NamespaceMarker { }
}

namespace Mivoza.Pdf
{
    public class PdfPage
    {
        internal PdfPage(byte[] source, int number, double width, double height)
        {
            Source = source;
            Number = number;
            Width = width;
            Height = height;
        }

        /// <summary>The bytes of the PDF the page comes from, and its 1-based number there.</summary>
        internal byte[] Source { get; }

        internal int Number { get; }

        /// <summary>Page size in points.</summary>
        public double Width { get; }

        public double Height { get; }
    }

    public class PdfFixedDocument
    {
        public PdfFixedDocument()
        {
        }

        /// <summary>Reads the pages of a PDF; a stream that holds no readable PDF throws PdfException.</summary>
        public PdfFixedDocument(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            var bytes = memory.ToArray();
            try
            {
                using (var document = PdfDocument.Open(bytes))
                {
                    foreach (var page in document.GetPages())
                        Pages.Add(new PdfPage(bytes, page.Number, page.Width, page.Height));
                }
            }
            catch (Exception e)
            {
                throw new PdfException("The stream holds no readable PDF document.", e);
            }
        }

        public List<PdfPage> Pages { get; } = new List<PdfPage>();

        /// <summary>Writes the pages, in their order, as a new PDF.</summary>
        public void Save(Stream stream)
        {
            var sources = new Dictionary<byte[], PdfDocument>();
            try
            {
                using (var builder = new PdfDocumentBuilder())
                {
                    foreach (var page in Pages)
                    {
                        if (!sources.TryGetValue(page.Source, out var source))
                            sources[page.Source] = source = PdfDocument.Open(page.Source);
                        builder.AddPage(source, page.Number);
                    }
                    var bytes = builder.Build();
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            finally
            {
                foreach (var source in sources.Values)
                    source.Dispose();
            }
        }

        public void Save(string fileName)
        {
            using (var stream = File.Create(fileName))
                Save(stream);
        }
    }
}
