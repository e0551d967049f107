/*
 * A header row showing a ToolGroup's header text in a title bar spaced ContentMargin from the top,
 * sized to the title bar's measured height.
 */
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Tools
{
    public class ToolGroupHeader : EmptyTileButton
    {
        private readonly ProductTitleBar _header;

        public ToolGroupHeader()
        {
            _header = new ProductTitleBar(true)
            {
                TopSpacing = () => AppConstants.ContentMargin,
            };

            Children.Add(_header);
        }

        protected override void OnBindingContextChanged()
        {
            // Any other binding context leaves the previous text in place.
            if (BindingContext is ToolGroup tg)
            {
                _header.Text = tg.Header;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // An unbounded width is replaced by the screen width, so the title bar is measured
            // against a finite width.
            if (double.IsPositiveInfinity(width))
            {
                width = AppConstants.ScreenWidth;
            }

            double y = 0;

            var headerMeasure = _header.GoodMeasure(width, height, MeasureConstraint.Width);
            _header.Layout(GetBounds(0, y, headerMeasure.Width, headerMeasure.Height));
            y += headerMeasure.Height;

            return new Size(width, y);
        }
    }
}
