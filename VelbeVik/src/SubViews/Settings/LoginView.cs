/*
 * Hosts a LoginLayout as its content. On every layout pass it hands the layout the current safe
 * area, pads its bottom by the safe-area bottom inset, and then lays it over the full bounds.
 */
using VelbeVik.Base.GenericView;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings
{
    public class LoginView : ContentBase
    {
        readonly LoginLayout _loginLayout;

        public LoginView()
        {
            _loginLayout = new LoginLayout();
            Content = _loginLayout;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content != null)
            {
                _loginLayout.Padding = new Thickness(0, 0, 0, SafeArea.Bottom);
                _loginLayout.SafeArea = SafeArea;
            }

            _loginLayout.Layout(new Rectangle(0, 0, width, height));
        }
    }
}
