/*
 * Shows a phone number as a bold title above a row with a close button on the left and a call
 * button on the right. Binding a DialNumberPopoutContext fills the title and wires the close and
 * confirm commands, and the number is also passed as the call command's parameter. Layout stacks
 * the title and the button row, with ContentMargin above, between and below them.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.SubViews.Products;
using System;
using System.Linq;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public class DialNumberPopoutContent : TileButtonBase2
    {
        private readonly GoToButton _closeButton;
        private readonly TileButton2 _callButton;

        public DialNumberPopoutContent()
        {
            BackgroundColor = AppConstants.ColorWhite;
            
            Children.Add(TitleLabel);
            TitleLabel.FontStyle = FontStyleProvider.FSStandardBold;
            
            _closeButton = new GoToButton
            {
                Text = VelbeVik.Services.Language.LanguageExtensions.Localize("CONTACTINFORMATION_POPUP_CLOSE"),
                Icon = SvgImageProvider.CloseRedButtonIconSource
            };
            
            _callButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.Engage,
                Text = LanguageExtensions.Localize("ContactInformation_Call_Button")
            };

            Children.Add(_closeButton);
            Children.Add(_callButton);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other context type leaves the previous number and commands in place.
            if (!(BindingContext is DialNumberPopoutContext context)) return;
            TitleLabel.Text = context.PhoneNumber;
            _closeButton.Command = context.CloseCommand;
            _callButton.Command = context.ConfirmCommand;
            // The confirm command receives the number through the button's CommandParameter when
            // it runs.
            _callButton.CommandParameter = context.PhoneNumber;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var offsetY = AppConstants.ContentMargin;

            var titleSize = TitleLabel.MeasureText(width, height);
            if (shouldLayout) TitleLabel.Layout(GetBounds((width - titleSize.Width) / 2, offsetY, titleSize.Width, titleSize.Height));
            offsetY += titleSize.Height + AppConstants.ContentMargin;

            var closeSize = _closeButton.GoodMeasure(width, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);
            var callSize = _callButton.GoodMeasure(width, AppConstants.PushButtonHeight, MeasureConstraint.WidthAndHeightUpTo);
            // Each button is centred vertically in a row as tall as the taller button. With
            // heights 44 and 40, the shorter one sits 2 lower.
            var rowHeight = Math.Max(callSize.Height, closeSize.Height);

            if (shouldLayout)
            {
                _closeButton.Layout(GetBounds(new Point(AppConstants.ContentMargin, offsetY + (rowHeight - closeSize.Height) / 2), closeSize));
                _callButton.Layout(GetBounds(new Point(width - callSize.Width - AppConstants.ContentMargin, offsetY + (rowHeight - callSize.Height) / 2), callSize));
            }
            offsetY += rowHeight + AppConstants.ContentMargin;
            // The width covers only the two buttons side by side, plus both margins and a gap of
            // two StandardSpace; the title's width does not count. The height is margin, title,
            // margin, row and margin.
            return new Size(AppConstants.ContentMargin * 2 + callSize.Width + closeSize.Width + AppConstants.StandardSpace * 2, offsetY);
        }
    }
}
