/*
 * Info message row that places an icon at the left and centres it vertically beside a wrapping
 * title label. Drawing paints only the icon, and nothing at all while the row is hidden.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductMessageButton : TileButton2
    {
        #region Fields

        /// <summary>
        /// Icon offset set by OnGoodLayout; it stays null until a layout runs with an icon.
        /// </summary>
        private SKPoint? _iconTranslationPoint;

        #endregion

        #region Overrides

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }

            Icon?.DrawIcon(e.Surface.Canvas, IsEnabled, _iconTranslationPoint);
        }

        #endregion

        #region Layout

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Without an icon the base layout is used unchanged.
            if (Icon == null)
            {
                return base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            }

            float verticalPadding = AppConstants.StandardSpace;
            // Icon width plus one StandardSpace gap; the label starts at this x.
            float iconWidth = Icon.ImageSize.Width + verticalPadding;

            var labelSize = TitleLabel
                .MeasureText(width - iconWidth - AppConstants.ContentMargin, height);

            var rowHeight = System.Math.Max(labelSize.Height, Icon.ImageSize.Height);

            // Centres the shorter element in the row: with a 40-high label and a 24-high icon, the
            // icon moves down 8.
            _iconTranslationPoint = new SKPoint(0, (float)(rowHeight - Icon.ImageSize.Height) / 2);

            TitleLabel.Layout(new Rectangle(
                iconWidth,
                (rowHeight - labelSize.Height) / 2,
                labelSize.Width,
                labelSize.Height));

            return new Size(width, rowHeight);
        }

        #endregion
    }
}
