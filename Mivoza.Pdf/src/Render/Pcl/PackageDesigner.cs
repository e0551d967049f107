/*
 * Helpers for 2-D affine matrices: a scale measure, an axis-alignment test, building a matrix from
 * a six-number array, and mapping a rectangle to the box that encloses its image. They share only
 * the tolerance Epsilon and keep no state.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class PackageDesigner
    {
        /// <summary>
        /// This is the double-precision machine epsilon, used to treat tiny off-axis terms as zero.
        /// </summary>
        private const double Epsilon = 2.220446049250313e-16;

        internal static double GetScale(PdfMatrix matrix)
        {
            // The square root of the absolute determinant gives the side length of a square with
            // the same area scale; scaling by 2 and by 3 gives about 2.449.
            return Math.Sqrt(Math.Abs(matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21));
        }

        /// <summary>
        /// Returns true when the off-diagonal terms vanish (scale and flip only) or when the
        /// diagonal terms vanish (quarter turns with scaling).
        /// </summary>
        internal static bool IsRectilinear(PdfMatrix matrix)
        {
            if ((Math.Abs(matrix.M12) < Epsilon) && (Math.Abs(matrix.M21) < Epsilon))
            {
                return true;
            }

            return (Math.Abs(matrix.M11) < Epsilon) && (Math.Abs(matrix.M22) < Epsilon);
        }

        internal static PdfMatrix MatrixFromArray(PdfCosArray array)
        {
            // Reads elements 0 to 5 in PDF's a, b, c, d, e, f order.
            double m11 = array.GetElementAsNumber(0);
            double m12 = array.GetElementAsNumber(1);
            double m21 = array.GetElementAsNumber(2);
            double m22 = array.GetElementAsNumber(3);
            double offsetX = array.GetElementAsNumber(4);
            double offsetY = array.GetElementAsNumber(5);

            return new PdfMatrix(m11, m12, m21, m22, offsetX, offsetY);
        }

        /// <summary>
        /// Overwrites rect, given as x1, y1, x2, y2, in place. When there is no off-diagonal term,
        /// a negative scale swaps the matching edges first, so an ordered rect stays ordered: with
        /// M11 of -1, x 0..10 becomes 10..0, then -10..0.
        /// </summary>
        internal static void TransformBounds(PdfMatrix matrix, double[] rect)
        {
            if ((Math.Abs(matrix.M12) < Epsilon) && (Math.Abs(matrix.M21) < Epsilon))
            {
                if (matrix.M11 < 0)
                {
                    double swap = rect[0];
                    rect[0] = rect[2];
                    rect[2] = swap;
                }

                if (matrix.M22 < 0)
                {
                    double swap = rect[1];
                    rect[1] = rect[3];
                    rect[3] = swap;
                }

                PdfPoint topLeft = matrix.TransformPoint(rect[0], rect[1]);
                PdfPoint bottomRight = matrix.TransformPoint(rect[2], rect[3]);

                rect[0] = topLeft.X;
                rect[1] = topLeft.Y;
                rect[2] = bottomRight.X;
                rect[3] = bottomRight.Y;
                return;
            }

            // Any other matrix maps all four corners and keeps their extremes, giving a box that
            // encloses the rotated shape.
            PdfPoint[] corners = new PdfPoint[4];
            corners[0] = new PdfPoint(rect[0], rect[1]);
            corners[1] = new PdfPoint(rect[0], rect[3]);
            corners[2] = new PdfPoint(rect[2], rect[3]);
            corners[3] = new PdfPoint(rect[2], rect[1]);

            matrix.TransformPoints(corners);

            rect[0] = Math.Min(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[2].X, corners[3].X));
            rect[1] = Math.Min(Math.Min(corners[0].Y, corners[1].Y), Math.Min(corners[2].Y, corners[3].Y));
            rect[2] = Math.Max(Math.Max(corners[0].X, corners[1].X), Math.Max(corners[2].X, corners[3].X));
            rect[3] = Math.Max(Math.Max(corners[0].Y, corners[1].Y), Math.Max(corners[2].Y, corners[3].Y));
        }
    }
}
