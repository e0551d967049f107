using Xamarin.Forms;
using NGraphics;

namespace VelbeVik.Utilities
{
    public static class PointExtension
    {
        /// <summary>
        /// Converts <see cref="Xamarin.Forms.Point"/> to <see cref="NGraphics.Point"/>.
        /// </summary>
        /// <param name="point"><see cref="Xamarin.Forms.Point"/> to convert</param>
        /// <returns><see cref="NGraphics.Point"/> containing the point coordinates.</returns>
        public static NGraphics.Point ToNGraphicsPoint(this Xamarin.Forms.Point point)
        {
            // Coordinates are copied unchanged, with no density scaling.
            return new NGraphics.Point(point.X, point.Y);
        }
    }
}
