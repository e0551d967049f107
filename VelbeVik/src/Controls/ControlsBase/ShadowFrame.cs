/*
 * A touch-transparent overlay that paints a drop shadow along its bottom edge. The shadow is a
 * strip ShadowSize tall, scaled by EmptyTileButton.ScaleDimension, that fades from
 * DropShadowStartColor to transparent. It keeps only the canvas child and takes whatever size it
 * is given.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using VelbeVik.SubViews.Base;
using Xamarin.Forms;

namespace VelbeVik.Controls.ControlsBase
{
    public class ShadowFrame : TileButtonBase2
    {
        public ShadowFrame()
        {
            ClearAllViews();

            BackgroundColor = Color.Transparent;
            InputTransparent = true;
        }

        protected override bool IsDrawable => true;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // The canvas is cleared first, so nothing remains when the view is hidden or too small
            // to draw.
            e.Surface.Canvas.Clear();
            if (IsVisible && Width > 1 && Height > 1)
            {
                float shadowSize = EmptyTileButton.ScaleDimension(AppConstants.ShadowSize);
                var backgroundPaint = new SKPaint
                {
                    Shader = SKShader.CreateLinearGradient(
                        new SKPoint(0, e.Info.Rect.Bottom - shadowSize),
                        new SKPoint(0, e.Info.Rect.Bottom),
                        new[] {Colors.DropShadowStartColor(), SKColors.Transparent},
                        null, SKShaderTileMode.Clamp),
                    IsAntialias = true
                };
                e.Surface.Canvas.DrawRect(
                    new SKRect(
                        e.Info.Rect.Left,
                        e.Info.Rect.Bottom - shadowSize,
                        e.Info.Rect.Right,
                        e.Info.Rect.Bottom), backgroundPaint);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // Requests a redraw on every layout pass so the strip follows the new size, and
            // accepts the offered size unchanged.
            Invalidate();
            return new Size(width, height);
        }
    }
}
