/*
 * Binarizes a grayscale surface by comparing each pixel with a threshold from a dither matrix
 * tiled over the image, using row and column modulo the matrix size. The parameterless constructor
 * uses a fixed 4x4 matrix.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
    public class PdfOrderedDitheringFilter : PdfBinarizationFilter
    {
        protected byte[,] matrix;
        private int matrixRows;
        private int matrixColumns;

        public PdfOrderedDitheringFilter()
            : this(new byte[,] { { 15, 143, 47, 175 }, { 207, 79, 239, 111 }, { 63, 191, 31, 159 }, { 255, 127, 223, 95 } })
        {
        }

        internal PdfOrderedDitheringFilter(byte[,] ditherMatrix)
        {
            this.matrix = ditherMatrix;
            this.matrixRows = ditherMatrix.GetLength(0);
            this.matrixColumns = ditherMatrix.GetLength(1);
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
                    // Pixel 100 at (0,0) meets 15 and becomes 1, but at (1,0) it is below 143 and
                    // stays 0. Only set bits are ORed into the high-bit-first packed row.
                    bit = (source.Bitmap[y * source.width + x] < this.matrix[y % this.matrixRows, x % this.matrixColumns]) ? (byte)0 : (byte)1;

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
