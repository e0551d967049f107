/*
 * Top bar button drawn with SkiaSharp: the background follows pressed and hover state, the icon is
 * drawn on top, and a red dot is added when the IsRedDotVisible callback returns true. Its size is
 * the icon size plus padding.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace VelbeVik.Controls.Headers
{
    public class DownloadManagerTopBarButton : TileButton2
    {
        public DownloadManagerTopBarButton()
        {
            BackgroundColor = Color.Transparent;
            ClearAllViews();
        }

        /// <summary>
        /// Evaluated on every Draw, so the dot follows whatever state the callback reads; the
        /// default never shows it.
        /// </summary>
        public Func<bool> IsRedDotVisible { get; set; } = () => false;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(
                IsPressed
                    ? Colors.SimplePressedColor().ToSKColor()
                    : (IsHovered ? Colors.SimpleHoverColor().ToSKColor() : BackgroundColor.ToSKColor()));

            if (IsVisible || Height > 0 && Width > 0)
            {
                Icon?.DrawIcon(canvas, true);
                if (IsRedDotVisible.Invoke())
                {
                    // A point drawn with a round cap and stroke width 10 is a filled disc, centred
                    // 5 + StandardSpace in from the right and 5 up from the bottom, all scaled.
                    canvas.DrawPoint(
                        e.Info.Rect.Right - ScaleDimension(5 + AppConstants.StandardSpace),
                        e.Info.Rect.Bottom - ScaleDimension(5),
                        new SKPaint
                        {
                            Color = Colors.Red.ToSKColor(),
                            Style = SKPaintStyle.Stroke,
                            StrokeCap = SKStrokeCap.Round,
                            StrokeWidth = ScaleDimension(10),
                            IsAntialias = true
                        }
                    );
                }
            }
        }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // With no icon the size is empty, leaving only the padding.
            var size = Icon?.ImageSize ?? SKSize.Empty;

            var paddingVertical = 2 * AppConstants.StandardSpace;
            var actualHeight = size.Height + paddingVertical;

            // Width and height both add 2 * StandardSpace, and the height is capped by the offer;
            // a 24 by 24 icon with padding 16 in a height of 30 gives 40 by 30.
            return new Size(size.Width + paddingVertical, Math.Min(actualHeight, height));
        }
    }
}
