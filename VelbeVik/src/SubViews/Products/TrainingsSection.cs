/*
 * A list section for trainings. On binding to a BaseProductViewModel, it fills Items from
 * Trainings. When more trainings exist, it adds a "show more" button labelled with the count of
 * trainings not shown. The section is visible only when at least one training is listed. Its
 * layout places that button below the base list.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class TrainingsSection : SingleLineListSection
    {
        GoToButton _goToButton;
        bool _hasMoreTrainings;

        public TrainingsSection()
        {
            Title = "Dashboard_Trainings_Title".Localize();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is BaseProductViewModel viewModel))
            {
                return;
            }

            // The Items setter rebuilds the rows and sets the section visible; visibility is
            // decided again below.
            Items = viewModel.Trainings;
            if (viewModel.HasMoreTrainings)
            {
                // The button and its text are created only once; later bindings update only its
                // Command. For example, 12 trainings with 5 shown gives the label suffix "(7)".
                if (_goToButton == null)
                {
                    _goToButton = new GoToButton
                    {
                        Icon = SvgImageProvider.ShowMoreIconSource,
                        BackgroundColor = Colors.ControlsBackgroundColor(),
                        Text = $"{"Show_More".Localize().ToUpper()} ({viewModel.TrainingsCount - viewModel.TrainingsToShowCount})"
                    };
                    Children.Add(_goToButton);
                    _hasMoreTrainings = true;
                }
                _goToButton.Command = viewModel.ShowMoreTrainingsCommand;
            }
            else
            {
                // With nothing more to show, the button is removed so layout no longer reserves
                // space for it.
                _hasMoreTrainings = false;
                if (_goToButton != null)
                {
                    Children.Remove(_goToButton);
                    _goToButton = null;
                }
            }
            IsVisible = Items?.Any() ?? false;
            MakeDirty();

            // Forces a relayout only once a layout has happened; before that, MakeDirty is enough.
            if (PerformedLayout)
            {
                ForceLayout();
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Zero height when there are no items and no more trainings; with no items but more
            // trainings, the base layout still runs.
            if (Items == null || !Items.Any())
            {
                if (!_hasMoreTrainings)
                {
                return new Size(width, 0);
                }
            }
            var showLabelSize = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            var yPos = showLabelSize.Height;

            if (_goToButton != null)
            {
                // Measured against the same ControlWidth as the list rows.
                var goToButtonSize = _goToButton.Measure(ControlWidth, height).Request;
                if (shouldLayout)
                {
                    _goToButton.Layout(GetBounds(new Point(AppConstants.ContentMargin + SafeArea.Left, yPos), goToButtonSize));
                }
                yPos = yPos + goToButtonSize.Height;
            }

            // Adds one ContentMargin below the last control.
            return new Size(width, yPos + AppConstants.ContentMargin);
        }
    }
}
