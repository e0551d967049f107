using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.ControlsBase
{
    public class RoundFramedLabel : TileButtonBase2
    {
        private SKColor _frameColor;
        public RoundFramedLabel()
        {
            _frameColor = Colors.ControlsGrayColor().ToSKColor();
            TitleLabel.FontStyle = FontStyleProvider.FSDocumentsStatus;
        }

        protected override bool IsDrawable => true;

        public SKColor FrameColor
        {
            get => _frameColor;
            set
            {
                _frameColor = value;
                Invalidate();
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var bounds = e.Info.Rect;
            // Nothing is drawn for empty text, a hidden tile or an empty surface.
            if (string.IsNullOrEmpty(TitleLabel.Text) || IsVisible == false || bounds.Size == SKSize.Empty)
                return;
            var verticalDiameter = e.Info.Height - ScaleDimension(AppConstants.StandardSpace);
            // The diameter terms cancel, so middle is Top plus half the height, e.g. 20 for a
            // 40-pixel rect at top 0; as the horizontal inset it lets the round caps, radius half
            // the stroke, end at the edges.
            var middle = e.Info.Rect.Top + (e.Info.Height - verticalDiameter + verticalDiameter) / 2f;

            var leftPoint = new SKPoint(e.Info.Rect.Left + middle, middle);
            var rightPoint = new SKPoint(e.Info.Rect.Right - middle, middle);
            var paint = _frameColor.ToPaint();
            paint.Style = SKPaintStyle.Stroke;
            paint.StrokeCap = SKStrokeCap.Round;
            paint.StrokeWidth = e.Info.Height;
            paint.IsAntialias = true;
            e.Surface.Canvas.DrawLine(leftPoint, rightPoint, paint);

            paint = Colors.BackgroundColor().ToSKColor().ToPaint();
            paint.Style = SKPaintStyle.Stroke;
            paint.StrokeCap = SKStrokeCap.Round;
            // Narrower by 4 pixels, so 2 pixels of frame colour show on each side.
            paint.StrokeWidth = e.Info.Height - 4;
            paint.IsAntialias = true;
            e.Surface.Canvas.DrawLine(leftPoint, rightPoint, paint);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var labelsize = TitleLabel.MeasureText(width, double.PositiveInfinity);
            var minHeight = labelsize.Height + AppConstants.StandardSpace;
            TitleLabel.Layout(GetBounds(AppConstants.StandardSpace, (minHeight - labelsize.Height) / 2d, labelsize.Width, labelsize.Height));
            return new Size(labelsize.Width + 2*AppConstants.StandardSpace, minHeight);
        }
    }
}
