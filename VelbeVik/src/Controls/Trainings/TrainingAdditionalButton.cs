/*
 * Shows a training's registration state as either a single register button or a row made of a
 * "registered" label, an "unregister" label and an "X" label. When the binding context is a
 * TrainingViewItem, its IsUserRegistered value is copied into _userRegistered and the matching set
 * of children is swapped in. OnGoodLayout reads the same flag, so it places exactly the children
 * that are currently attached. Every child is input-transparent, so a tap anywhere on the control
 * reaches this control's own recognizer, which forwards it to TapCommand.
 */
using System;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using EllipsisMode = VelbeVik.Controls.Other.EllipsisMode;

namespace VelbeVik.Controls.Trainings
{
    public class TrainingAdditionalButton : TileButtonBase2
    {
        private readonly GoToButton _goToRegisterButton;
        private readonly ExtendedLabel _registeredLabel;
        private readonly ExtendedLabel _cancelLabel;
        private readonly ExtendedLabel _xLabel;

        /// <summary>
        /// Cached at bind time and read by both PrepareChildren and OnGoodLayout. Between rebinds
        /// it is not refreshed from the view model.
        /// </summary>
        private bool _userRegistered;

        public TrainingAdditionalButton()
        {
            _goToRegisterButton = new GoToButton(EllipsisMode.None, LineBreakMode.NoWrap)
            {
                Text = "Trainings_Register".Localize(),
                Icon = SvgImageProvider.ShowMoreIconSource,
                InputTransparent = true
            };

            _registeredLabel = new ExtendedLabel
            {
                Text = "Trainings_Registered".Localize(),
                FontStyle = FontStyleProvider.FSStandard,
                InputTransparent = true
            };

            _cancelLabel = new ExtendedLabel
            {
                Text = "Trainings_Unregister".Localize(),
                FontStyle = FontStyleProvider.FSStandard,
                TextColor = Colors.GrayTextColor(),
                InputTransparent = true
            };

            _xLabel = new ExtendedLabel
            {
                Text = "X",
                FontStyle = FontStyleProvider.FSLarger,
                TextColor = Colors.GrayTextColor(),
                InputTransparent = true
            };

            // The lambda reads TapCommand when the tap happens, not at construction, so the
            // command can be assigned or replaced later. A null TapCommand turns the tap into a
            // no-op.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new DelegateCommand(() => TapCommand?.Execute(null))
            });
        }

        protected override bool IsDrawable => false;

        public DelegateCommand TapCommand { get; set; }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double x = 0, y = 0;
            // The registered row is built left to right with gaps of 16 and 8. Example: widths of
            // 80, 60 and 12 put "registered" at 0, "unregister" at 96 and X at 164, and the
            // returned width is 184.
            if (_userRegistered)
            {
                var xSize = _xLabel.MeasureText(width, height);
                var registeredSize = _registeredLabel.MeasureText(width, height);
                var cancelSize = _cancelLabel.MeasureText(width, height);

                // The two standard-font labels sit 3 units lower than the larger-font X label.
                _registeredLabel.Layout(GetBounds(x, y + 3, registeredSize.Width, registeredSize.Height));
                x += registeredSize.Width + 16;
                _cancelLabel.Layout(GetBounds(x, y + 3, cancelSize.Width, cancelSize.Height));
                x += cancelSize.Width + 8;
                _xLabel.Layout(GetBounds(x, y, xSize.Width, xSize.Height));
                x += _xLabel.Width + 8;
                // The height is the tallest of the three measured sizes and does not include the
                // 3-unit offset.
                y = Math.Max(registeredSize.Height, Math.Max(xSize.Height, cancelSize.Height));
            }
            else
            {
                // The button's width is limited to the available width, while its height is
                // unbounded so it can report its natural height.
                var registerButtonSize = _goToRegisterButton.Measure(width, double.PositiveInfinity).Request;
                _goToRegisterButton.Layout(GetBounds(x, y, registerButtonSize.Width, registerButtonSize.Height));
                y = registerButtonSize.Height;
                x = registerButtonSize.Width;
            }

            // Fractions are dropped, not rounded; for example 184.7 becomes 184.
            return new Size(Math.Truncate(x), Math.Truncate(y));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other context type, including null, returns here and leaves the flag and the
            // children as they were.
            if (!(BindingContext is TrainingViewItem viewModel)) return;
            _userRegistered = viewModel.IsUserRegistered;
            PrepareChildren();
        }

        private void PrepareChildren()
        {
            if (!_userRegistered)
            {
                AddChild(_goToRegisterButton);
                RemoveChild(_registeredLabel);
                RemoveChild(_cancelLabel);
                RemoveChild(_xLabel);
            }
            else
            {
                RemoveChild(_goToRegisterButton);
                AddChild(_registeredLabel);
                AddChild(_cancelLabel);
                AddChild(_xLabel);
            }
        }

        /// <summary>
        /// Removal is skipped when the view is not attached, so PrepareChildren can run in either
        /// state.
        /// </summary>
        private void RemoveChild(View view)
        {
            if (Children.Any(c => c == view))
            {
                Children.Remove(view);
            }
        }

        /// <summary>
        /// Adding happens only when the view is absent, so a repeated rebind never attaches the
        /// same view twice.
        /// </summary>
        private void AddChild(View view)
        {
            if (Children.All(c => c != view))
            {
                Children.Add(view);
            }
        }

    }
}
