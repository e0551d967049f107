/*
 * Two-column row for a sub-product list, with the id in a narrow left column and the description
 * in the remaining width. Both labels wrap over several lines, and a one-pixel border is drawn
 * along the bottom edge.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductListCellButton : TileButton2
    {
        #region Fields

        private readonly ExtendedLabel _idLabel;
        private readonly ExtendedLabel _descriptionLabel;

        #endregion

        public SubProductListCellButton()
        {
            Kind = TileButtonStyle.SimpleHover;

            _idLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Ellipsis = EllipsisMode.MultiLineClip,
                HorizontalTextAlignment = TextAlignment.Start,
            };

            Children.Add(_idLabel);

            _descriptionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Ellipsis = EllipsisMode.MultiLineClip,
                HorizontalTextAlignment = TextAlignment.Start,
            };

            Children.Add(_descriptionLabel);
        }

        /// <summary>
        /// The label texts come only from a SubProductListItem context; any other context leaves
        /// them unchanged.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (!(BindingContext is SubProductListItem item))
            {
                return;
            }

            _idLabel.Text = item.SubProductId;
            _descriptionLabel.Text = item.Description;
        }
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            // The line sits one stroke width above the bottom so that it stays inside the canvas.
            var paint = Colors.BorderColor().ToSKColor().ToPaint(strokeWidth: 1);
            e.Surface.Canvas.DrawLine(new SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom - paint.StrokeWidth),
                                      new SKPoint(e.Info.Rect.Right, e.Info.Rect.Bottom - paint.StrokeWidth),
                                      paint);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double horizontalPadding = 2 * AppConstants.StandardSpace;
            double verticalPadding = 2 * AppConstants.StandardSpace;


            var verticalY = verticalPadding;

            // The id column gets 1/3.5 of the width left after three paddings; with width 400 and
            // padding 16, floor(352 / 3.5) gives 100.
            var iconColumnWidth = System.Math.Floor((width - (3 * horizontalPadding)) / 3.5);

            var idLabelSize = _idLabel.MeasureText(iconColumnWidth, double.PositiveInfinity);
            _idLabel.Layout(GetBounds(horizontalPadding, verticalY  , iconColumnWidth, idLabelSize.Height));

            // In that example the description column is 400 − 100 − 32 = 268, and its label is 252
            // wide at x 132, which leaves 16 on the right.
            var descriptionColumnWidth = width - iconColumnWidth - (2 * horizontalPadding);
            var descriptionLabelSize = _descriptionLabel.MeasureText(descriptionColumnWidth- horizontalPadding, double.PositiveInfinity);
            var descriptionXPosition = iconColumnWidth + (2 * horizontalPadding);
            _descriptionLabel.Layout(GetBounds(descriptionXPosition, verticalY, descriptionColumnWidth - horizontalPadding, descriptionLabelSize.Height));

            // The row height is the taller label plus padding above and below; both labels start
            // at the same top.
            verticalY += System.Math.Max(idLabelSize.Height, descriptionLabelSize.Height);
            verticalY += verticalPadding;

            // The returned width and height are rounded to whole units.
            return new Size(System.Math.Round(width), System.Math.Round(verticalY));
        }
    }
}
