/*
 * Binarizes a grayscale surface with one fixed threshold: pixels at or above it become set bits in
 * the packed output.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
    public class PdfThresholdFilter : PdfBinarizationFilter
    {
        private byte threshold;

        public PdfThresholdFilter(byte threshold)
        {
            this.threshold = threshold;
        }

        internal override void SearchControl(PdfGrayscaleByteRenderingSurface source, PdfBlackWhiteByteRenderingSurface destination)
        {
            int x, y;
            byte destByte = 0;
            byte bit = 0;
            int stride = (destination.width + 7) / 8;

            for (y = 0; y < source.height; y++)
            {
                for (x = 0; x < source.width; x++)
                {
                    // Threshold 0 sets every pixel, and 255 sets only pixels of 255. Bits already
                    // set in the destination are never cleared, and each row starts at y times the
                    // byte stride, e.g. width 10 uses 2 bytes per row.
                    bit = (source.Bitmap[y * source.width + x] < this.threshold) ? (byte)0 : (byte)1;

                    if (bit == 1)
                    {
                        destByte = destination.Bitmap[y * stride + x / 8];
                        destByte = (byte)(destByte | (bit << (7 - (x % 8))));
                        destination.Bitmap[y * stride + x / 8] = destByte;
                    }
                }
            }
        }
    }
}
