/*
 * Draws a semi-transparent red triangle in the top-right corner of the marker's Boundary to flag
 * unread news.
 */
using VelbeVik.Base.Drawable;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Color = SkiaSharp.SKColor;

namespace VelbeVik.Controls.NewsAndEvents
{
    public class NewsHasNotBeenReadMarker : DrawableItemFactory.DrawableItem
    {
        protected override void DrawItem(SkiaSharp.SKCanvas canvas, SkiaSharp.SKRect rect, TileButtonBase2 parent)
        {
            var triangle = new SkiaSharp.SKPath();
            // Boundary's Right and Bottom carry width and height (NewsTileButton builds it as x,
            // y, size, size), so Left + Right is the right edge; the triangle joins top-left,
            // top-right and bottom-right.
            triangle.MoveTo(
                LogicalToPhysical(Boundary.Left),
                LogicalToPhysical(Boundary.Top)
            );
            triangle.LineTo(
                LogicalToPhysical(Boundary.Left + Boundary.Right),
                LogicalToPhysical(Boundary.Top)
            );
            triangle.LineTo(
                LogicalToPhysical(Boundary.Left + Boundary.Right),
                LogicalToPhysical(Boundary.Top + Boundary.Bottom)
            );
            triangle.Close();

            var brush = SkiaSharpHelper.ToPaint(Colors.RedSemi.ToSKColor(), SkiaSharp.SKPaintStyle.Fill);     
            canvas.DrawPath(triangle, brush);
        }
    }
}
