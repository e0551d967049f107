/*
 * Shows the localized title of the sub-product filter as a single label, with no custom drawing.
 */
namespace VelbeVik.SubViews.Products.SubProduct
{
    using VelbeVik.Controls.ControlsBase;
    using VelbeVik.Controls.BasicControls;
    using VelbeVik.Services.Language;
    using VelbeVik.Utilities;
    using VelbeVik.Utilities.Layout;
    using Xamarin.Forms;

    public class SubProductFilterHeader : TileButtonBase2
    {
        private readonly ExtendedLabel _titleLabel;

        public SubProductFilterHeader()
        {
            ClearAllViews();
            _titleLabel = new ExtendedLabel
            {
                Text = "ProductFilterHeader2".Localize(),
                FontStyle = FontStyleProvider.FSHeader
            };
            Children.Add(_titleLabel);
        }

        protected override bool IsDrawable => false;

        /// <summary>
        /// Places the title at the content margin from the top and reports a height of the label
        /// plus one standard space; the label is measured against the full width, not the width
        /// left after the margin.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double margin = AppConstants.ContentMargin;
            float space = AppConstants.StandardSpace;

            double y = 0;
            double x = margin;

            var size = _titleLabel.MeasureText(width, double.PositiveInfinity);
            _titleLabel.Layout(GetBounds(x, y, size.Width, size.Height));
            y += size.Height + space;

            return new Size(width, y);
        }
    }
}
