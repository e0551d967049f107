/*
 * Binarizes a grayscale surface by error diffusion. Each pixel becomes set when it is at or above
 * 128, and the gap between the pixel and the chosen black or white level is spread to pixels not
 * yet visited. A subclass supplies the coefficient rows, and each weight is divided by their
 * total. The spreading alters the source bitmap in place.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
    public class PdfErrorDiffusionDitheringFilter : PdfBinarizationFilter
    {
        private byte threshold;
        /// <summary>
        /// Row 0 spreads to the pixels right of the current one on the same row, and each later row
        /// k spreads to row y+k, centered on the current column.
        /// </summary>
        private int[][] coefficients;
        private int coefficientSum;

        private PdfErrorDiffusionDitheringFilter()
        {
            this.threshold = 128;
        }

        protected PdfErrorDiffusionDitheringFilter(int[][] coefficients)
            : this()
        {
            this.coefficients = coefficients;
            this.coefficientSum = 0;

            for (int i = 0; i < coefficients.Length; i++)
            {
                for (int j = 0; j < coefficients[i].Length; j++)
                {
                    this.coefficientSum += coefficients[i][j];
                }
            }
        }

        internal override void SearchControl(PdfGrayscaleByteRenderingSurface source, PdfBlackWhiteByteRenderingSurface destination)
        {
            int x, y;
            byte destByte = 0;
            byte pixel = 0;
            byte bit = 0;
            int error = 0;
            int stride = (destination.width + 7) / 8;

            for (y = 0; y < source.height; y++)
            {
                for (x = 0; x < source.width; x++)
                {
                    pixel = source.Bitmap[y * source.width + x];
                    if (pixel >= this.threshold)
                    {
                        bit = 1;
                        // A set pixel leaves a negative error that darkens its neighbors, e.g.
                        // pixel 200 gives -55, while a clear pixel passes on its full value.
                        error = pixel - 255;
                    }
                    else
                    {
                        bit = 0;
                        error = pixel;
                    }

                    this.DiffuseError(error, source.Bitmap, x, y, source.width, source.height);

                    // Only set bits are written, so any bit already set in the destination stays
                    // set. Bits are packed high bit first, e.g. x=10 goes to byte 1 with mask
                    // 0x20.
                    if (bit == 1)
                    {
                        destByte = destination.Bitmap[y * stride + x / 8];
                        destByte = (byte)(destByte | (bit << (7 - (x % 8))));
                        destination.Bitmap[y * stride + x / 8] = destByte;
                    }
                }
            }
        }

        internal void DiffuseError(int error, byte[] bitmap, int x, int y, int width, int height)
        {
            int value;
            int[] row = this.coefficients[0];
            int offset = 1;

            for (int i = 0, len = row.Length; i < len; i++)
            {
                if (x + offset >= width)
                {
                    break;
                }

                // Integer division truncates toward zero, and clamping to 0..255 keeps the byte
                // store from wrapping. With error 100 and weights {2},{1,1}, the right neighbor
                // gains 50.
                value = bitmap[y * width + x + offset] + ((error * row[i]) / this.coefficientSum);
                value = value < 0 ? 0 : value > 255 ? 255 : value;
                bitmap[y * width + x + offset] = (byte)value;
                offset++;
            }

            for (int k = 1; k < this.coefficients.Length; k++)
            {
                if (y + k >= height)
                {
                    return;
                }

                y++;
                row = this.coefficients[k];
                int i = 0;
                int len = row.Length;
                // Starts len>>1 columns to the left, so two weights land on columns x-1 and x;
                // columns left of 0 are skipped.
                int m = -(len >> 1);

                for (; i < len; i++)
                {
                    if (x + m >= width)
                    {
                        break;
                    }

                    if (x + m >= 0)
                    {
                        value = bitmap[y * width + x + m] + ((error * row[i]) / this.coefficientSum);
                        value = value < 0 ? 0 : value > 255 ? 255 : value;
                        bitmap[y * width + x + m] = (byte)value;
                    }

                    m++;
                }
            }
        }
    }
}
