/*
 * Draws a bold section header with a divider under it. Layout measures the title within the width
 * less 4×space and sets the row height to the title height plus 2×space, truncated. It caches the
 * title size in a field and places the title at the bottom of the row. Drawing then strokes a line
 * across the bottom of the canvas.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.AZView
{
    /// <summary>
    /// Bold section header with a divider line under the title.
    /// </summary>
    public class AZViewCellHeaderButton : TileButton2
    {
        private Size _titleLabelSize;

        public AZViewCellHeaderButton()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            TitleLabel.VerticalOptions = LayoutOptions.Center;

            this.BackgroundColor = Colors.BackgroundColor();

            TitleLabel.TextColor = Colors.BaseTextColor();
            TitleLabel.FontAttributes = FontAttributes.Bold;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            _titleLabelSize = TitleLabel.MeasureText(width - (AppConstants.StandardSpace) * 4, double.PositiveInfinity);

            // For example, with StandardSpace 8 and a 19.5-high title, 16 + 19.5 = 35.5 becomes 35
            // after truncation.
            double finalCtrlHeight = (AppConstants.StandardSpace * 2) + (_titleLabelSize.Height);
            // Truncated so the header height is a whole number, keeping stacked rows from
            // accumulating fractional offsets.
            finalCtrlHeight = Math.Truncate(finalCtrlHeight);

            // The y origin bottom-aligns the title, so all padding sits above it: 35 − 19.5 = 15.5
            // in the example.
            TitleLabel.Layout(GetBounds(AppConstants.StandardSpace * 2,
                finalCtrlHeight - _titleLabelSize.Height, _titleLabelSize.Width, _titleLabelSize.Height));

            return new Size(width, finalCtrlHeight);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            var separatorPaint = SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor());
            // The canvas is in pixels, so ScaleDimension scales the 2×space insets and stroke
            // offset from layout units, keeping the line inside the bottom edge.
            e.Surface.Canvas.DrawLine(new SKPoint(
                    ScaleDimension(AppConstants.StandardSpace * 2),
                    e.Info.Height - ScaleDimension(separatorPaint.StrokeWidth)),
                new SKPoint(
                    e.Info.Width - ScaleDimension(AppConstants.StandardSpace * 2),
                    e.Info.Height - ScaleDimension(separatorPaint.StrokeWidth)),
                separatorPaint);
        }
    }
}
