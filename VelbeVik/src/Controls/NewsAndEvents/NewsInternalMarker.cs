/*
 * Draws a semi-transparent white triangle in the bottom-right corner of the marker's Boundary and
 * the internal-content icon in that corner to mark internal news.
 */
using VelbeVik.Base.Drawable;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.NewsAndEvents
{
    public class NewsInternalMarker : DrawableItemFactory.DrawableItem
    {
        /// <summary>
        /// Fetched once per marker in the constructor.
        /// </summary>
        private readonly ImageProxy _internalImage;

        public NewsInternalMarker()
        {
            _internalImage = SvgImageProvider.InternalContentIconSource;
        }

        protected override void DrawItem(SKCanvas canvas, SKRect rect, TileButtonBase2 parent)
        {
            DrawTriangle(canvas);
            DrawPadlock(canvas);
        }

        private void DrawTriangle(SKCanvas canvas)
        {
            var triangle = new SKPath();
            // Boundary's Right and Bottom hold width and height, as set by NewsTileButton. The
            // triangle runs from top-right down to bottom-right and across to bottom-left, shifted
            // 1 unit up and, on the right side, 1 unit left.
            triangle.MoveTo(
                LogicalToPhysical(Boundary.Left + Boundary.Right - 1f),
                LogicalToPhysical(Boundary.Top - 1f)
            );
            triangle.LineTo(
                LogicalToPhysical(Boundary.Left + Boundary.Right - 1f),
                LogicalToPhysical(Boundary.Top - 1f + Boundary.Bottom)
            );
            triangle.LineTo(LogicalToPhysical(Boundary.Left), LogicalToPhysical(Boundary.Top - 1f + Boundary.Bottom));
            triangle.Close();

            var brush = SkiaSharpHelper.ToPaint(Colors.WhiteSemi.ToSKColor(), SKPaintStyle.Fill);
            brush.IsAntialias = true;
            canvas.DrawPath(triangle, brush);
        }

        private void DrawPadlock(SKCanvas canvas)
        {
            // The icon's position is the triangle's right-angle corner minus the icon's ImageSize
            // in each direction.
            _internalImage.DrawIcon(
                canvas,
                true,
                new SKPoint(
                    Boundary.Left + Boundary.Right - 1f - _internalImage.ImageSize.Width,
                    Boundary.Top - 1f + Boundary.Bottom - _internalImage.ImageSize.Height
                )
            );
        }
    }
}
