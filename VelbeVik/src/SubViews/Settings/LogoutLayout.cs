/*
 * Stacks a close button, an 8-unit-high progress bar and a LogoutWebView from top to bottom, and
 * hands the bar to the web view so navigation drives it. When bound to a LogoutViewModel, the
 * button runs CloseCommand and is disabled once UserSuccessfullyLoggedOut fires.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings
{
    public class LogoutLayout : TileButtonBase2
    {
        readonly LogoutWebView _layout;

        readonly IconButton _closeButton;
        readonly DashboardProgressBar _progressBar;

        public LogoutLayout()
        {
            _closeButton = new IconButton
            {
                Icon = SvgImageProvider.CloseButtonIconSource,
                BackgroundColor = Colors.GraySnow,
                IsEnabled = true,
                HeightRequest = AppConstants.ButtonSize,
                WidthRequest = AppConstants.ButtonSize
            };
            Children.Add(_closeButton);

            _progressBar = new DashboardProgressBar { HeightRequest = 8 };
            Children.Add(_progressBar);

            // The same progress bar instance is laid out here and toggled by the web view's
            // navigation handlers.
            _layout = new LogoutWebView { ProgressBar = _progressBar };
            Children.Add(_layout);
        }

        protected override bool IsDrawable => false;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is LogoutViewModel viewModel))
            {
                return;
            }

            _closeButton.Command = viewModel.CloseCommand;

            // Once logout has run, the button stays disabled, in line with the view model's
            // blocked close command.
            viewModel.UserSuccessfullyLoggedOut += (sender, e) =>
            {
                _closeButton.IsEnabled = false;
                _closeButton.Invalidate();
            };
        }

        /// <summary>
        /// Each child starts at the rounded-up bottom of the one above it. For example, with height
        /// 600 and a 44-high button, the bar sits at y 44 and the web view at y 52 with height 548.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var currentY = 0;
            var currentX = 0;

            _closeButton.Layout(GetBounds(currentX, currentY, _closeButton.WidthRequest, _closeButton.HeightRequest));
            currentY += (int)Math.Ceiling(_closeButton.Height);

            _progressBar.Layout(GetBounds(currentX, currentY, width, _progressBar.HeightRequest));
            currentY += (int)Math.Ceiling(_progressBar.Height);

            var layoutHeight = height - currentY;
            _layout.Layout(GetBounds(currentX, currentY, width, layoutHeight));
            currentY += (int)Math.Ceiling(_layout.Height);

            return new Size(currentY, width);
        }
    }
}
