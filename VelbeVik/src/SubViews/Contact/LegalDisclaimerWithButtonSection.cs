/*
 * Extends the disclaimer section with a third row: a button whose label and command are set from
 * outside. The base constructor runs first, so the header and content labels are already children
 * when the button is added after them. The layout override repeats the base stacking of header and
 * content and then places the button below the content.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Contact
{
    public class LegalDisclaimerWithButtonSection : LegalDisclaimerSection
    {
        readonly GoToButton _showLiceseDetailsButton;

        public LegalDisclaimerWithButtonSection()
        {
            _showLiceseDetailsButton = new GoToButton
            {
                Icon = SvgImageProvider.ExpandRightIconRed,
                BackgroundColor = Color.Transparent,
                FontStyle = FontStyleProvider.FSAllCaps,
                TextColor = Colors.GrayTextColor(),
            };
            Children.Add(_showLiceseDetailsButton);
        }

        public string DetailButtonText
        {
            get => _showLiceseDetailsButton.Text;
            set
            {
                _showLiceseDetailsButton.Text = value;
            }
        }

        /// <summary>
        /// Reads and writes the button's own Command, so the command is held only by the button.
        /// </summary>
        public DelegateCommand ShowLiceseDetailsCommand
        {
            get => _showLiceseDetailsButton.Command;
            set
            {
                _showLiceseDetailsButton.Command = value;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, VelbeVik.Utilities.Layout.MeasureConstraint measureConstraint)
        {
            var distance = 2 * AppConstants.StandardSpace;
            var xMargin = Margin.Left;
            var yMargin = Margin.Top;

            var stackWidth = width - Margin.Left - Margin.Right;

            var headerSize = _header.Measure(stackWidth, height).Request;
            if (shouldLayout)
                _header.Layout(GetBounds(xMargin, yMargin, headerSize.Width, headerSize.Height));
            yMargin += headerSize.Height + distance;

            var contentSize = _content.Measure(stackWidth, height).Request;
            if (shouldLayout)
                _content.Layout(GetBounds(xMargin, yMargin, contentSize.Width, contentSize.Height));
            yMargin += contentSize.Height + distance;

            var detailButtonSize = _showLiceseDetailsButton.Measure(stackWidth, height).Request;
            // The button is stretched to the whole inner width rather than its measured width,
            // while its height is the measured one.
            if (shouldLayout)
                _showLiceseDetailsButton.Layout(GetBounds(xMargin, yMargin, stackWidth, detailButtonSize.Height));
            yMargin += detailButtonSize.Height + distance;

            // As in the base layout, one extra gap is added after the last row's trailing gap, so
            // two gaps follow the button before the section's bottom.
            return new Size(width, yMargin + distance);
        }
    }
}
