// Stand-in for the PDF core's page renderer (Mivoza.Pdf.Rendering, not served). A renderer is not rebuilt, and
// PdfPig.Rendering.Skia needs SkiaSharp 3, which does not load beside the 2.88.9 in use: a page becomes a blank white
// image of the page's size at the given resolution.
using System;
using System.IO;
using SkiaSharp;

namespace Mivoza.Pdf.Rendering
{
    public enum PdfPageImageFormat
    {
        Png = 1,
        Jpg = 3
    }

    public class PdfPageRenderer
    {
        private readonly PdfPage _page;

        public PdfPageRenderer(PdfPage page)
        {
            _page = page;
        }

        /// <summary>Writes the page image to the stream; resolution is in dots per inch (a page is measured in points).</summary>
        public void ConvertPageToImage(double resolution, Stream stream, PdfPageImageFormat pageImageFormat)
        {
            var width = Math.Max(1, (int)Math.Round(_page.Width * resolution / 72));
            var height = Math.Max(1, (int)Math.Round(_page.Height * resolution / 72));
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.White);
                using (var data = bitmap.Encode(pageImageFormat == PdfPageImageFormat.Jpg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 90))
                    data.SaveTo(stream);
            }
        }
    }
}
