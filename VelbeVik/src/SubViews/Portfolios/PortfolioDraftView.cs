/*
 * Shows the draft input section inside a ScrollView with the background colour, and uses that as
 * the page content.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioDraftView : BindableContextBaseCustom<PortfolioDraftViewModel>
    {
        private ScrollView _scrollView;
        private PortfolioDraftInputSection _inputSection;

        protected override void AddContent()
        {
            _scrollView = new ScrollView
            {
                BackgroundColor = Colors.BackgroundColor()
            };
            Content = _scrollView;

            _inputSection = new PortfolioDraftInputSection();
            _scrollView.Content = _inputSection;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Both the scroll view and the section get the full page rectangle, so the section is
            // laid out at the page height rather than at a measured height.
            _scrollView.Layout(new Rectangle(x, y, width, height));
            _inputSection.Layout(new Rectangle(x, y, width, height));
        }
    }
}
