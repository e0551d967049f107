/*
 * Wraps a details section in a vertical scroll view that fills whatever area the scroller is
 * given. The section can be swapped through DetailsSection, and ContentHeight reports the
 * section's full height so a parent can size the scroller.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.SubSections.BirdsEyeView
{
    public class BirdsEyeDetailsScroller : TileButtonBase2
    {
        private readonly ScrollView _scrollView;
        private BirdsEyeDetailsSection _detailsSection;

        public BirdsEyeDetailsScroller()
        {
            ClearAllViews();

            _scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                BackgroundColor = Colors.ControlsBackgroundColor()
            };
            Children.Add(_scrollView);

            _detailsSection = new BirdsEyeDetailsSection();
            _scrollView.Content = _detailsSection;
        }

        protected override bool IsDrawable => false;

        public BirdsEyeDetailsSection DetailsSection
        {
            get => _detailsSection;
            set
            {
                // Field and scroll content are replaced together, so ContentHeight always measures
                // the section being shown.
                _detailsSection = value;
                _scrollView.Content = value;
            }
        }

        public double ContentHeight(double width)
        {
            // Measuring at the given width with unbounded height yields the whole content height,
            // whatever height the scroller itself has.
            return _detailsSection.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width).Height;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            _scrollView.Layout(GetBounds(0, 0, width, height));
            return new Size(width, height);
        }
    }
}
