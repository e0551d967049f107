/*
 * Hosts a LogoutLayout as its content. On every layout pass it hands the layout the current safe
 * area, pads its bottom by the safe-area bottom inset, and then lays it over the full bounds.
 */
using VelbeVik.Base.GenericView;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings
{
    public class LogoutView : ContentBase
    {
        readonly LogoutLayout _logoutLayout;

        public LogoutView()
        {
            _logoutLayout = new LogoutLayout();
            Content = _logoutLayout;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content != null)
            {
                _logoutLayout.Padding = new Thickness(0, 0, 0, SafeArea.Bottom);
                _logoutLayout.SafeArea = SafeArea;
            }

            _logoutLayout.Layout(new Rectangle(0, 0, width, height));
        }
    }
}
