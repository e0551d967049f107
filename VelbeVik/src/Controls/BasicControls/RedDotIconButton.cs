/*
 * Adds a red dot to an IconButton. After the base draw, if the button is visible and
 * IsRedDotVisible is set, it paints a round point at the bottom-right corner of the icon. Setting
 * IsRedDotVisible repaints only on change.
 */
using VelbeVik.Controls.ControlsBase;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class RedDotIconButton : IconButton
    {
        private bool _isRedDotVisible;
        public bool IsRedDotVisible
        {
            get { return _isRedDotVisible; }
            set
            {
                if (value != _isRedDotVisible)
                {
                    _isRedDotVisible = value;
                    Invalidate();
                }
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);
            // base.Draw returns early when hidden but cannot stop this override, so visibility is
            // checked again here.
            if (!IsVisible || !IsRedDotVisible)
                return;
            var canvas = e.Surface.Canvas;
            // On each axis the point sits at the scaled icon size plus half the leftover space,
            // which is the far edge of an icon centered on the surface. For example, a 100 px wide
            // surface with a 40 px scaled icon gives 40 + 30 = 70, the icon's right edge. The
            // round cap makes the point a filled circle as wide as the scaled stroke.
            canvas.DrawPoint(
                EmptyTileButton.ScaleDimension(Icon.ImageSize.Width) +
                (e.Info.Width - EmptyTileButton.ScaleDimension(Icon.ImageSize.Width)) / 2, 
                            EmptyTileButton.ScaleDimension(Icon.ImageSize.Height) +
                            (e.Info.Height - EmptyTileButton.ScaleDimension(Icon.ImageSize.Height)) / 2, 
                            new SKPaint
                                { Color = Colors.Red.ToSKColor(), 
                                    Style = SKPaintStyle.Stroke, 
                                    StrokeCap = SKStrokeCap.Round, 
                                    StrokeWidth = EmptyTileButton.ScaleDimension(10),
                                    IsAntialias = true
                                });
        }
    }
}
