/*
 * Pop-out content that shows a phone number as a bold, centred title above a call button and a
 * close button. It binds to a DialNumberPopOutContext, which supplies the number, a close command
 * and a confirm command. Draw only clears the canvas to the background color, and OnGoodLayout
 * stacks the title and both buttons vertically.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.Views
{
	public class DialNumberPopOutContent : TileButtonBase2
	{
		private readonly VelbeVik.Controls.BasicControls.TileButton2 _closeButton;
		private readonly VelbeVik.Controls.BasicControls.TileButton2 _callButton;

		public DialNumberPopOutContent()
		{
			BackgroundColor = Colors.ControlsBackgroundColor();
			// TitleLabel comes from TileButtonBase2; it has to be added as a child here to be laid
			// out and shown.
			Children.Add(TitleLabel);
			TitleLabel.FontStyle = FontStyleProvider.FSStandardBold;
			_closeButton = new Controls.BasicControls.TileButton2()
			{
				Text = "CONTACTINFORMATION_POPUP_CLOSE".Localize(),
				Kind = Controls.BasicControls.TileButton2.TileButtonStyle.WireFrame
			};
			_callButton = new Controls.BasicControls.TileButton2()
			{
				Kind = Controls.BasicControls.TileButton2.TileButtonStyle.Engage,
				Text = "ContactInformation_Call_Button".Localize()
			};
			Children.Add(_closeButton);
			Children.Add(_callButton);
		}

		protected override bool IsDrawable => true;

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (!(BindingContext is DialNumberPopOutContext context))
			{
				return;
			}
			TitleLabel.Text = context.PhoneNumber;
			_closeButton.Command = context.CloseCommand;
			_callButton.Command = context.ConfirmCommand;
			// The number is passed as the command parameter, so ConfirmCommand receives the number
			// it should dial.
			_callButton.CommandParameter = context.PhoneNumber;
		}

		public override void Draw(object sender, SKPaintSurfaceEventArgs e)
		{
			e.Surface.Canvas.Clear(Colors.BackgroundColor().ToSKColor());
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout,MeasureConstraint measureConstraint)
		{
			var y = AppConstants.ContentMargin;
			var titleSize = TitleLabel.MeasureText(width, height);
			if (shouldLayout)
			{
				TitleLabel.Layout(GetBounds((width - titleSize.Width) / 2, y, titleSize.Width, titleSize.Height));
			}

			y += titleSize.Height + AppConstants.ContentMargin;
			// Only the close button is measured, and its size is used for both buttons so they
			// match. The call button goes first, with the close button 2*StandardSpace below it.
			var size = _closeButton.Measure(width, double.PositiveInfinity).Request;
			if (shouldLayout)
			{
				_callButton.Layout(GetBounds(new Point(width / 2 - size.Width / 2, y), size));
				_closeButton.Layout(GetBounds(new Point(width / 2 - size.Width / 2, y + size.Height + 2*AppConstants.StandardSpace), size));
			}
			y += 2 * size.Height+2*AppConstants.StandardSpace + AppConstants.ContentMargin;
			// The width is the close button's width plus four content margins and four standard
			// spaces, whatever the title width or offered width. The height ends one content
			// margin below the close button.
			return new Size(AppConstants.ContentMargin * 4 + AppConstants.StandardSpace * 4 + size.Width, y);
		}
	}
}
