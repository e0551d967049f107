/*
 * A navigation page that passes back-button presses to the base only when
 * FormsBackNavigationEnabled is true. Otherwise it reports the press as unhandled without popping
 * a page.
 */
using Xamarin.Forms;

namespace VelbeVik.Pages
{
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage() : base()
        {

        }

        public CustomNavigationPage(Page root) : base(root)
        { }

        public bool FormsBackNavigationEnabled { get; set; }

        protected override bool OnBackButtonPressed()
        {
            return FormsBackNavigationEnabled && base.OnBackButtonPressed();
        }
    }
}
