/*
 * A context-menu bar holding one close button, whose command is taken from a
 * TrainingDetailsViewModel binding context. The button is a square of ButtonSize placed at the
 * left safe-area inset. The bar reports the full offered width and a height of one button.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Trainings
{
    public class TrainingDetailMenu : ContextMenu
    {
        private readonly IconButton _closeButton;

        public TrainingDetailMenu()
        {
            _closeButton = new IconButton
            {
                Icon = SvgImageProvider.CloseButtonIconSource,
                IsEnabled = true
            };
            Children.Add(_closeButton);
        }

        /// <summary>
        /// Forwards straight to the button's Command. The getter is private, so outside code can
        /// only assign it.
        /// </summary>
        public DelegateCommand CloseCommand
        {
            private get => _closeButton.Command;
            set => _closeButton.Command = value;
        }

        protected override void OnBindingContextChanged()
        {
            // Any other context leaves the previously assigned command in place.
            if (BindingContext is TrainingDetailsViewModel seminarDetailsViewModel)
            {
                CloseCommand = seminarDetailsViewModel.CloseCommand;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double x = SafeArea.Left;
            _closeButton.Layout(GetBounds(x, 0, AppConstants.ButtonSize, AppConstants.ButtonSize));

            return new Size(width, AppConstants.ButtonSize);
        }
    }
}
