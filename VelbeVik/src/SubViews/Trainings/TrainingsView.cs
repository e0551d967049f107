/*
 * Shows a training list page whose whole area is filled by one container that receives this page's
 * view model. The page also records its last width and safe area when its size changes.
 */
using System;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.Trainings;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Trainings
{
    public class TrainingsView : BindableContextBase<TrainingsViewModel>
    {
        private TrainingsContainer _trainingsContainer;
        private SafeArea _lastSafeArea = SafeArea.Empty;
        private double _previousWidth;

        protected override void AddContent()
        {
            BackgroundColor = Colors.BackgroundColor();
            _trainingsContainer = new TrainingsContainer();
            Content = _trainingsContainer;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Because && binds tighter than ||, the method returns early when the width moved by
            // less than one unit and the safe area is unchanged, or when the container does not
            // exist yet; otherwise it stores the new width and safe area.
            if (Math.Abs(_previousWidth - width) < 1.0 && AppConstants.Compare(_lastSafeArea, SafeArea) ||
                _trainingsContainer == null)
            {
                return;
            }

            _previousWidth = width;
            _lastSafeArea = SafeArea;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is TrainingsViewModel viewModel))
            {
                return;
            }

            _trainingsContainer.BindingContext = viewModel;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The container gets the full rectangle before the base layout runs.
            _trainingsContainer.Layout(new Rectangle(x, y, width, height));
            base.LayoutChildren(x, y, width, height);
        }
    }
}
