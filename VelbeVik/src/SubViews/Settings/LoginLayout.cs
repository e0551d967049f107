/*
 * Builds a login panel that stacks a close button, a thin progress bar and a login web view from
 * top to bottom. The web view reports to that progress bar. A LoginViewModel binding context
 * supplies the close command and disables the button after login. Layout places each child under
 * the previous one, and the web view takes whatever height remains.
 */
using Xamarin.Forms;

using System;

using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.SubViews.Settings
{
    public class LoginLayout : TileButtonBase2
    {
        private LoginWebView _layout;
        private IconButton _closeButton;
        private DashboardProgressBar _progressBar;

        public LoginLayout() : base()
        {
            Init();
        }

        protected override bool IsDrawable => false;

        public void Init()
        {
            _closeButton = new IconButton
            {
                Icon = SvgImageProvider.CloseButtonIconSource,
                BackgroundColor = Colors.BackgroundColor(),
                IsEnabled = true,
                HeightRequest = AppConstants.ButtonSize,
                WidthRequest = AppConstants.ButtonSize,
            };
            Children.Add(_closeButton);

            _progressBar = new DashboardProgressBar()
            {
                HeightRequest = 8,
            };
            Children.Add(_progressBar);

            // The progress bar is created before the web view so it can be handed to the web view
            // here.
            _layout = new LoginWebView()
            {
                ProgressBar = _progressBar,
            };
            Children.Add(_layout);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is LoginViewModel viewModel)
            {
                _closeButton.Command = viewModel.CloseCommand;
                // After a successful login the close button is disabled and redrawn.
                viewModel.UserSuccessfullyLoggedIn += (sender, e) =>
                {
                    _closeButton.IsEnabled = false;
                    _closeButton.Invalidate();
                };
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // heightLeft is the running top offset. Each child's height is rounded up with
            // Math.Ceiling, so a 40.5 tall button puts the bar's top at 41.
            int heightLeft = 0, left = 0;
            _closeButton.Layout(GetBounds(left, heightLeft, _closeButton.WidthRequest, _closeButton.HeightRequest));
            heightLeft += (int)Math.Ceiling(_closeButton.Height);

            _progressBar.Layout(GetBounds(left, heightLeft, width, _progressBar.HeightRequest));
            heightLeft += (int)Math.Ceiling(_progressBar.Height);

            // The web view fills the rest: with height 600, the 41 offset plus an 8 tall bar
            // leaves 551.
            var layoutHeight = height - heightLeft;

            _layout.Layout(GetBounds(left, heightLeft, width, layoutHeight));
            heightLeft += (int)Math.Ceiling(_layout.Height);
            return new Size(heightLeft, width);
        }
    }
}
