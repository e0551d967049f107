/*
 * Consent dialog with a scrollable stack above two buttons. The stack holds a localized title and
 * subtitle bar and a hyperlink label. A ConsentPopupContext binding context supplies the commands:
 * CloseCommand for reject and AcceptCommand for accept. OnGoodLayout puts the scroll view at the
 * top and the buttons at the bottom. The buttons sit side by side when both fit in one row with
 * three margins, and are stacked otherwise. The scroll view's height shrinks by whichever button
 * area is chosen.
 */
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;
using Button = VelbeVik.Controls.BasicControls.TileButton2;
using ExtendedLabelWithHyperlink = VelbeVik.Controls.BasicControls.ExtendedLabelWithHyperlink;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.Controls.PopOutMenu.Views
{
	public class ConsentPopup : PopOutMenuBase
	{
		private readonly ScrollView _scrollView;
		private readonly VelbeVik.Controls.BasicControls.TileButton2 _rejectButton;
		private readonly VelbeVik.Controls.BasicControls.TileButton2 _acceptButton;

		public ConsentPopup()
		{
			BackgroundColor = Colors.BackgroundColor();
			var stack = new StackLayout() { Spacing = 2 * AppConstants.StandardSpace };
			var titleBar = new ProductTitleBar(true) {
				Title = "ConsentPopup_Title".Localize("Welcome to  Contoso  Connect!"),
				Subtitle = "ConsentPopup_Body".Localize("Contoso respect your data privacy a top priority! \n\n1. In order to provide you with basic services, we only collect the information provided by your equipment: installation ID. \n2. In order to provide you with better service, you can log via MyContoso account and share your contact information and other information related to our business with you.Such as your name, email, interest and preference for Contoso products and your feedback to us. \n3. We use your personal data to provide you with product and service information, provide customer support, send marketing information, etc."),
				SubtitleFontStyle = FontStyleProvider.FSStandard,
				Margin = () => 0
			};
			stack.Children.Add(titleBar);
			var hyper = new ExtendedLabelWithHyperlink
			{
				Text = "ConsentPopup_BottomUrlText".Localize("You can read the full version of the <a href=\"https://www.contoso.example/privacy-policy\">Privacy Policy</a>"),
				TextColor = Colors.BaseTextColor(),
				FontStyle = FontStyleProvider.FSStandard
			};
			stack.Children.Add(hyper);
			_scrollView = new ScrollView
			{
				Content = stack
			};
			Children.Add(_scrollView);
			_acceptButton = new VelbeVik.Controls.BasicControls.TileButton2
			{
				Kind = Button.TileButtonStyle.Engage,
                WrapText = false,
				Text= "ConsentPopup_AcceptButtonText".Localize("Accept"),
				HorizontalTextAlignment= TextAlignment.Center
			};
			Children.Add(_acceptButton);
			_rejectButton = new VelbeVik.Controls.BasicControls.TileButton2
			{
				Kind = Button.TileButtonStyle.WireFrame,
                WrapText = false,
				Text= "ConsentPopup_RejectButtonText".Localize("Reject"),
				HorizontalTextAlignment = TextAlignment.Center
			};
			Children.Add(_rejectButton);
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// Other context types leave the button commands as they were.
			if (BindingContext is ConsentPopupContext context)
			{
				_rejectButton.Command = context.CloseCommand;
				_acceptButton.Command = context.AcceptCommand;
			}
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout,MeasureConstraint measureConstraint)
		{
			var margin = AppConstants.ContentMargin;
			var x = margin;
			var y = margin;
			// The content is measured with unbounded height so its full height is known. It is
			// then laid out at that size inside the scroll view, which lets it scroll past the
			// visible area.
			var size = _scrollView.Content.Measure(width - 2 * margin, double.PositiveInfinity).Request;
			// Each button is offered half the width left after three margins: left, between and
			// right.
			var rejectButtonSize = _rejectButton.Measure((width - 3 * margin) / 2, AppConstants.ButtonSize).Request;
			var acceptButtonSize = _acceptButton.Measure((width - 3 * margin) / 2, AppConstants.ButtonSize).Request;
			// With width 360 and margin 16, each button is offered (360-48)/2=156. If measured
			// widths are 120 and 130, then 120+130+48=298 fits within 360, so there is one row and
			// buttonArea is ButtonSize. Otherwise the buttons stack, and buttonArea is the reject
			// height plus half a margin plus ButtonSize.
			var buttonArea = rejectButtonSize.Width + acceptButtonSize.Width + 3 * margin <= width
				? AppConstants.ButtonSize
				: rejectButtonSize.Height + margin / 2 + AppConstants.ButtonSize;
			if (shouldLayout)
			{
				_scrollView.Content.Layout(GetBounds(0, 0, size.Width, size.Height));
				// The scroll view stops above the buttons. Its height leaves room for four
				// margins and the button rows.
				_scrollView.Layout(GetBounds(x, y, width - 2 * margin, height - 4*margin-buttonArea));
			}
            // This puts y at height-2*margin-buttonArea, one margin below the scroll view's bottom
            // edge. In both branches y then ends at height-margin, so the returned height is
            // always one margin less than offered.
            y += height - 3 * margin - buttonArea;
			if (rejectButtonSize.Width + acceptButtonSize.Width + 3*margin <= width)
			{
				if (shouldLayout)
				{
					// Each button is centred in its own half. With width 360, a 120-wide reject
					// button starts at x=30 and a 130-wide accept button at 180+25=205.
					double center = width / 2;
					_rejectButton.Layout(GetBounds((center - rejectButtonSize.Width) / 2, y, rejectButtonSize.Width, AppConstants.ButtonSize));
					_acceptButton.Layout(GetBounds(center+(center-acceptButtonSize.Width) / 2, y, acceptButtonSize.Width, AppConstants.ButtonSize));
				}
				y += AppConstants.ButtonSize + margin;
			}
			else
			{
				// Stacked: reject on top and accept below it, each centred. The gap uses reject's
				// measured height, but both are laid out ButtonSize tall.
				if (shouldLayout) _rejectButton.Layout(GetBounds((width - rejectButtonSize.Width) / 2, y, rejectButtonSize.Width, AppConstants.ButtonSize));
				y += rejectButtonSize.Height + margin/2;
				if (shouldLayout) _acceptButton.Layout(GetBounds((width - acceptButtonSize.Width) / 2, y, acceptButtonSize.Width, AppConstants.ButtonSize));
				y += AppConstants.ButtonSize + margin;
			}
			return new Size(width, y);
		}
	}
}
