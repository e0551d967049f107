/*
 * Header row for the sub-product list, with two localized bold column titles and a one-pixel
 * bottom border. Its columns use the same 3.5 divisor as SubProductListCellButton. At the same
 * width and with zero safe areas, both rows start their columns at the same x, so each title sits
 * above its column.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductListHeader : TileButton2
    {
        #region Fields

        private readonly ExtendedLabel _productColumnLabel;
        private readonly ExtendedLabel _descriptionColumnLabel;
        #endregion

        #region Ctor - Dispose - Init

        public SubProductListHeader()
        {
            _productColumnLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardBoldSingleLine,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Subproduct_Product_Column".Localize(),
            };

            Children.Add(_productColumnLabel);

            _descriptionColumnLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardBoldSingleLine,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Subproduct_Information_Column".Localize(),
            };

            Children.Add(_descriptionColumnLabel);
        }

        #endregion

        /// <summary>
        /// Only the border line is drawn; base Draw is not called here.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var paint = Colors.BorderColor().ToSKColor().ToPaint(strokeWidth: 1);
            e.Surface.Canvas.DrawLine(new SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom - paint.StrokeWidth),
                                      new SKPoint(e.Info.Rect.Right, e.Info.Rect.Bottom - paint.StrokeWidth),
                                      paint);
        }
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double horizontalPaddingWithoutSafeArea = 2 * AppConstants.StandardSpace;
            // The left and right paddings each add their own safe-area inset to 2 × StandardSpace.
            double horizontalPadding = horizontalPaddingWithoutSafeArea + SafeArea.Left;
            double horizontalPadding2 = horizontalPaddingWithoutSafeArea + SafeArea.Right;
            double verticalPadding = 2 * AppConstants.StandardSpace;

            double verticalY=verticalPadding;
            // With width 400, StandardSpace 8 and no safe areas: floor((400 − 16 − 16 − 16) / 3.5)
            // = floor(100.57) = 100.
            var iconColumnWidth = System.Math.Floor((width - horizontalPadding- horizontalPadding2 - (AppConstants.StandardSpace*2))/ 3.5);

            var idLabelDescriptionSize = _productColumnLabel.MeasureText(iconColumnWidth, double.PositiveInfinity);
            // Labels are measured on every pass but placed only when shouldLayout is true, so the
            // returned size is the same either way.
            if (shouldLayout)
            {
                _productColumnLabel.Layout(GetBounds(horizontalPadding, verticalY, iconColumnWidth, idLabelDescriptionSize.Height));
            }
            // The description title is measured across the width minus the first column only,
            // which is 300 in the example.
            var descriptionColumnWidth = width - iconColumnWidth;
            var descriptionLabelDescriptionSize = _descriptionColumnLabel.MeasureText(descriptionColumnWidth, double.PositiveInfinity);
            // The description x is computed the same way for right-to-left and left-to-right
            // layouts, as for the product column.
            var descriptionXPosition = horizontalPadding + iconColumnWidth + (AppConstants.StandardSpace*2);
            // In the example this title starts at 16 + 100 + 16 = 132.
            if (shouldLayout)
            {
                _descriptionColumnLabel.Layout(GetBounds(descriptionXPosition, verticalY, descriptionColumnWidth, descriptionLabelDescriptionSize.Height));
            }
            // The height is the taller title plus 2 × StandardSpace above and below, rounded like
            // the row cells.
            verticalY += System.Math.Max(idLabelDescriptionSize.Height, descriptionLabelDescriptionSize.Height);
            verticalY += (AppConstants.StandardSpace*2);
            return new Size(System.Math.Round(width), System.Math.Round(verticalY));
        }
    }
}
