/*
 * Lays out one or two TrainingButtons side by side in a single row, chosen by the binding context.
 * A single TrainingViewItem gives one button across the full inner width. A Tuple of two items
 * gives two equal columns, and when the second item is null only the first is shown. On each
 * rebind the border, binding context and tap recognizer of the buttons in use are reset.
 * OnGoodLayout uses the second button's IsVisible value, which is set during binding, to choose
 * between the one-column and two-column layout.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Trainings
{
    public class TrainingButtonChangableView : EmptyTileButton
    {
        private readonly TrainingButton _trainingButton;
        private readonly TrainingButton _trainingButtonTwo;

        public TrainingButtonChangableView()
        {
            _trainingButton = new TrainingButton();
            Children.Add(_trainingButton);

            _trainingButtonTwo = new TrainingButton
            {
                IsVisible = false,
                DisplayRightBorder = true
            };
            Children.Add(_trainingButtonTwo);
        }

        protected override void OnBindingContextChanged()
        {
            // The switch has no default branch, so any other context, including null, leaves both
            // buttons as they were.
            switch (BindingContext)
            {
                case TrainingViewItem seminarViewItem:
                    _trainingButton.BindingContext = seminarViewItem;
                    _trainingButton.DisplayRightBorder = true;
                    _trainingButtonTwo.IsVisible = false;
                    // Earlier tap recognizers are removed on every rebind, so reused rows keep
                    // only the current handler.
                    _trainingButton.GestureRecognizers.Clear();
                    _trainingButton.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = seminarViewItem.ShowEventCommand
                    });
                    break;

                // In the paired case, the first button drops its right border and the second
                // button draws one, presumably so the pair shares one divider between them.
                case Tuple<TrainingViewItem, TrainingViewItem> seminars:
                    _trainingButton.IsVisible = true;
                    _trainingButton.DisplayRightBorder = false;
                    _trainingButton.BindingContext = seminars.Item1;
                    _trainingButton.GestureRecognizers.Clear();
                    _trainingButton.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = seminars.Item1.ShowEventCommand
                    });
                    // A null second item hides the second button, and layout then gives the first
                    // button the full width.
                    if (seminars.Item2 != null)
                    {
                        _trainingButtonTwo.IsVisible = true;
                        _trainingButtonTwo.DisplayRightBorder = true;
                        _trainingButtonTwo.BindingContext = seminars.Item2;
                        _trainingButtonTwo.GestureRecognizers.Clear();
                        _trainingButtonTwo.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = seminars.Item2.ShowEventCommand
                        });
                    }
                    else
                    {
                         _trainingButtonTwo.IsVisible = false;
                    }
                    break;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (_trainingButtonTwo.IsVisible)
            {
                // Example: with width 400 and ContentMargin 16, each column is 184 wide. The first
                // column sits at x 16, the second at x 200, and the second ends at 384, leaving a
                // 16-unit margin on the right.
                var columnWidth = ((width - 2 *AppConstants.ContentMargin) / 2);
                _trainingButton.Layout(GetBounds(AppConstants.ContentMargin, 0, columnWidth, height));
                _trainingButtonTwo.Layout(GetBounds(columnWidth + AppConstants.ContentMargin, 0, columnWidth, height));
            }
            else
            {
                _trainingButton.Layout(GetBounds(AppConstants.ContentMargin, 0, width - AppConstants.ContentMargin * 2, height));
                // The hidden second button is given an empty rectangle at the origin.
                _trainingButtonTwo.Layout(GetBounds(0, 0, 0, 0));
            }

            // The row always reports exactly the size it was offered.
            return new Size(width, height);
        }
    }
}
