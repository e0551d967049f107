/*
 * Provides fallback content for media opened outside the app: a centered message and a wireframe
 * button that runs the view model's OpenInExternalAndCloseCommand. The class serves as its own
 * ContentViewer and reports a scroll position of zero, ignoring any writes. Layout measures the
 * label against the width minus both content margins, centers the label and button vertically, and
 * centers the button horizontally. It then returns the full width with the height it has
 * accumulated.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Autofac;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System;
using Xamarin.Forms;

namespace VelbeVik.Pages.Browser
{
    public class ExternalBrowser : TileButtonBase2, IOfflineBrowser
    {
        private readonly Label _messageLabel;
        private readonly TileButton2 _launchBtn;

        public ExternalBrowser(MediaViewModel context)
        {
            BackgroundColor = Colors.BackgroundColor();

            _messageLabel = new ExtendedLabel
            {
                Text = "ExternalBrowser_Launch_Request".Localize(),
                TextColor = Colors.BaseTextColor(),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = AppConstants.IsRightToLeft ? LayoutOptions.End : LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                FontStyle = FontStyleProvider.FSHeader,
                AutomationId = "Label_ExternalBrowser_Launch_Request"
            };
            Children.Add(_messageLabel);

            _launchBtn = new TileButton2
            {
                Text = "ExternalBrowser_Launch".Localize(),
                Command = context.OpenInExternalAndCloseCommand,
                Kind = TileButton2.TileButtonStyle.WireFrame,
                AutomationId = "Button_ExternalBrowser_Launch"
            };
            Children.Add(_launchBtn);
        }

        protected override bool IsDrawable => false;

        public View ContentViewer => this;

        public float ScrollPosition { get => 0; set { } }

        protected override Size OnGoodLayout(double width, double availableHeight, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var layoutWidth = width - 2.0 * AppConstants.ContentMargin;

            // Label to tell user why we're opening this outside the app
            _messageLabelSize = _messageLabel.Measure(layoutWidth, double.PositiveInfinity).Request;

            // Content height is label + button
            var height = _messageLabelSize.Height + AppConstants.ButtonSize;
            // The fraction is dropped, so the vertical offset below is computed from a whole-unit
            // height.
            height = Math.Truncate(height);

            // Content is centered vertically
            var y = (availableHeight - height) / 2.0;

            // The label is centered using its measured width, which can be narrower than
            // layoutWidth.
            _messageLabel.Layout(GetBounds((width - _messageLabelSize.Width) / 2.0, y, _messageLabelSize.Width, _messageLabelSize.Height));
            y += _messageLabelSize.Height + AppConstants.ContentMargin;

            // Launch button, centered horizontally and 4x as wide as it is tall
            var preferredBtnSize = AppConstants.ButtonSize * 4;
            // For example, with a ButtonSize of 40 the button is 160 wide, and at a width of 400
            // it starts at x = 120.
            _launchBtn.Layout(GetBounds((width - preferredBtnSize) / 2.0, y, preferredBtnSize, AppConstants.ButtonSize));
            y += _launchBtn.Height; // Our height is the label height + the big OpenInExternal button

            // The returned height includes the top offset plus the label, the margin and the
            // button, so it grows with availableHeight.
            return new Size(width, Math.Truncate(y));
        }

        /// <summary>
        /// This size is cached from the most recent layout pass. Only OnGoodLayout reads and writes
        /// it.
        /// </summary>
        private Size _messageLabelSize;
    }
}
