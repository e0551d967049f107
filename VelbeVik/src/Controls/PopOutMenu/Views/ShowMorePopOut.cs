/*
 * Popout view that wraps a ShowMorePopOutMenu in a scroll view, so a menu taller than the space it
 * is given can be scrolled.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Utilities;
using Xamarin.Forms;
using MeasureConstraint = VelbeVik.Utilities.Layout.MeasureConstraint;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public class ShowMorePopOut : PopOutMenuBase
    {
        private readonly ShowMorePopOutMenu _stack;
        private readonly ScrollView _scrollView;

        protected override bool IsDrawable => false;

        public ShowMorePopOut()
        {
            BackgroundColor = Colors.SideListBackgroundColor();
            _scrollView = new ScrollView();
            // The menu is transparent so the popout's side-list background shows through.
            _stack = new ShowMorePopOutMenu {BackgroundColor = Color.Transparent};
            _scrollView.Content = _stack;
            Children.Add(_scrollView);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The popout takes the menu's measured size, limited to the available height, and the
            // scroll view is given that same size.
            var size = _stack.GoodMeasure(width, height, MeasureConstraint.Width);
            // E.g. a menu measuring 600 high with 400 of available height yields 400, and the rest
            // scrolls.
            if (size.Height > height)
            {
                size = new Size(size.Width, height);
            }
            // A measure-only pass returns the size without placing the scroll view.
            if (shouldLayout)
            {
                _scrollView.Layout(new Rectangle(0, 0, size.Width, size.Height));
            }

            return size;
        }
    }
}
