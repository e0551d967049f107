/*
 * Popout view for the no-downloaded-file notice. When its binding context becomes a
 * NoDownloadedFilePopOutContext, it builds a title, body text, checkbox and OK button from that
 * context. Its layout stacks them vertically, centered horizontally. Toggling the checkbox writes
 * the new state back through the context, and the OK button runs the context's close command.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public class NoDownloadedFilePopOut : PopOutMenuBase
    {
        private ExtendedLabel _bodyLabel;

        private TileButton2 _okButton;

        private CheckBox _checkBox;

        public NoDownloadedFilePopOut()
        {
            // The background is set once here; the child controls are only created once a context
            // is bound.
            BackgroundColor = Colors.ControlsBackgroundColor();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context type leaves the view without building controls.
            var viewModel = BindingContext as NoDownloadedFilePopOutContext;
            if (viewModel != null)
            {
                TitleLabel = new ExtendedLabel()
                {
                    Text = viewModel.Title,
                    TextColor = Colors.BaseTextColor(),
                    FontStyle = FontStyleProvider.FSHeader,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };
                Children.Add(TitleLabel);

                _bodyLabel = new ExtendedLabel()
                {
                    Text = viewModel.Body,
                    TextColor = Colors.BaseTextColor(),
                    FontStyle = FontStyleProvider.FSCarouselStandardText,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };
                Children.Add(_bodyLabel);

                _checkBox = new CheckBox()
                {
                    Text = viewModel.CheckBoxText,
                    IsEnabled = true,
                    BackgroundColor = Color.Transparent,
                    AutomationId = "NoDownloadedFilePopOut_CheckBox",
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                // Each toggle is stored immediately rather than when the popout closes.
                _checkBox.SelectionChanged += CheckBoxOnSelectionChanged;
                Children.Add(_checkBox);

                // The OK button has no handler of its own; tapping it runs the context's
                // CloseCommand.
                _okButton = new TileButton2()
                {
                    Kind = TileButton2.TileButtonStyle.Engage,
                    WrapText = false,
                    Text = "OK",
                    HorizontalTextAlignment = TextAlignment.Center,
                    Command = viewModel.CloseCommand
                };

                Children.Add(_okButton);
            }
        }

        private async void CheckBoxOnSelectionChanged(object checkBox, bool isSelected)
        {
            // The context is read again at event time; if it is no longer a
            // NoDownloadedFilePopOutContext, the toggle is ignored.
            var viewModel = BindingContext as NoDownloadedFilePopOutContext;
            if (viewModel != null)
            {
                // The checkbox's selected state is passed as the isDisabled flag.
                await viewModel.SetNoDownloadedPopOutKey(isSelected);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var space = AppConstants.ContentMargin;
            var heightCounter = space;
            // Controls get the width minus a margin on each side, and on UWP only 60% of the
            // width; e.g. width 500 and margin 16 give 268 on UWP and 468 elsewhere.
            var avaliableWidthForControlsAtFirstPage = Device.RuntimePlatform == Device.UWP ? width * 0.6 - space * 2 : width - space * 2;

            Size measuredTitleLabel = TitleLabel.MeasureText(avaliableWidthForControlsAtFirstPage, height);
            Size measuredBodyLabel = _bodyLabel.MeasureText(avaliableWidthForControlsAtFirstPage, height);
            Size measuredCheckBox = _checkBox.GoodMeasure(avaliableWidthForControlsAtFirstPage, double.PositiveInfinity);

            TitleLabel.Layout(new Rectangle(new Point((width - measuredTitleLabel.Width) / 2, heightCounter), measuredTitleLabel));
            // heightCounter runs down the popout, advancing past each control plus one margin.
            heightCounter += measuredTitleLabel.Height + AppConstants.ContentMargin;

            _bodyLabel.Layout(new Rectangle(new Point((width - measuredBodyLabel.Width) / 2, heightCounter), measuredBodyLabel));
            heightCounter += AppConstants.ContentMargin + measuredBodyLabel.Height;

            _checkBox.Layout(GetBounds((width - _checkBox.Width) / 2, heightCounter - measuredCheckBox.Height / 2, measuredCheckBox.Width, measuredCheckBox.Height));
            heightCounter += AppConstants.ContentMargin;

            var measuredGoodSolutionLabel = TitleLabel.MeasureText(avaliableWidthForControlsAtFirstPage, height);
            double buttonWidth = System.Math.Max(measuredGoodSolutionLabel.Width, System.Math.Max(measuredGoodSolutionLabel.Width, AppConstants.MinimumButtonWidth));
            // The button is ButtonSize tall and at least MinimumButtonWidth wide.
            _okButton.Layout(new Rectangle(new Point((width - buttonWidth) / 2, heightCounter), new Size(buttonWidth, AppConstants.ButtonSize)));
            heightCounter += AppConstants.ButtonSize + AppConstants.ContentMargin;

            // The returned height is the stacked total, ending with a margin after the button.
            return new Size(width, heightCounter);
        }
    }
}
