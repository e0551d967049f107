/*
 * View-all link button that holds a single GoToButton with localized text and a show-more icon,
 * centres it in the space it is given, and runs whatever DelegateCommand is set as its binding
 * context.
 */
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductLinkTextButton : SubProductLinkButton
    {
        #region Fields

        private readonly GoToButton _linkButton;

        #endregion

        #region Ctor - Dispose - Init

        public SubProductLinkTextButton()
        {
            var text = "ProductPage_TechnicalSpec_ViewAll".Localize();

            _linkButton = new GoToButton
            {
                HoverColor = Color.Transparent,
                Text = text,
                WrapText = true,
                Icon = SvgImageProvider.ShowMoreIconSource,
                Margin = new Thickness(0, 0, 0, 0),
            };

            Children.Add(_linkButton);
        }
        #endregion

        #region Life Cycle

        /// <summary>
        /// Any other binding context is ignored and the previous command stays; a DelegateCommand
        /// becomes the Command of both this button and the inner link.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (!(BindingContext is DelegateCommand delegateCommand))
            {
                return;
            }

            Command = delegateCommand;

            _linkButton.Command = Command;
        }

        #endregion

        #region Layout

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The base layout always runs with shouldLayout set to true.
            base.OnGoodLayout(width, height, true, measureConstraint);

            var size = _linkButton.Measure(width, double.PositiveInfinity).Request;

            // Centres the link: with width 300, height 100 and a 120×40 link, it goes to x 90, y
            // 30.
            var x = (width - size.Width) / 2;
            var y = (height - size.Height) / 2;

            if (shouldLayout)
            {
                _linkButton.Layout(GetBounds(x, y, size.Width, size.Height));
            }

            // The height is the link's height plus its Y from the last Layout call, so 70 in that
            // example.
            return new Size(width, size.Height + _linkButton.Y);
        }

        #endregion
    }
}
