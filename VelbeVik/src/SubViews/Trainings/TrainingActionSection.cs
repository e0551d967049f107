/*
 * Shows a wireframe register/unregister button for a `TrainingViewItem`, with a red activity
 * indicator to its left while the registration call runs. Each binding change first unsubscribes
 * from the previously bound item. It then sets the button label from the new item's registration
 * state and subscribes to that item's change event. It also builds a command that shows the
 * indicator, awaits `TrainingButtonRegistrationAction` and hides it again. `Cleanup` detaches the
 * handler from whatever item is bound at the time it is called.
 */
namespace VelbeVik.SubViews.Trainings
{
    using VelbeVik.Controls.BasicControls;
    using VelbeVik.Controls.ControlsBase;
    using VelbeVik.Controls.Dashboard;
    using VelbeVik.Services.Language;
    using VelbeVik.Utilities;
    using VelbeVik.Services.Utilities;
    using Xamarin.Forms;

    public class TrainingActionSection : TileButtonBase2
    {
        /// <summary>
        /// Always right-aligned by `OnGoodLayout`; its label switches between the register and
        /// unregister texts.
        /// </summary>
        private readonly TileButton2 _actionButton;
        private readonly ActivityIndicator _activityIndicator;

        private const int IndicatorSize = 30;

        /// <summary>
        /// Remembers which item holds our handler, so the next binding change can detach it even
        /// though `BindingContext` already points at the new value.
        /// </summary>
        private TrainingViewItem _subscribedContext;

        /// <summary>
        /// Visibility doubles as the running flag; the setter calls `MakeDirty` so layout runs
        /// again and the indicator gets real bounds instead of the zero rectangle used while
        /// hidden.
        /// </summary>
        private bool ActivityIndicatorActive
        {
            get => _activityIndicator.IsVisible;
            set
            {
                _activityIndicator.IsVisible = value;
                MakeDirty();
            }
        }

        protected override bool IsDrawable => false;

        public TrainingActionSection()
        {
            _actionButton = new TileButton2 { Kind = TileButton2.TileButtonStyle.WireFrame };
            _activityIndicator = new ActivityIndicator { Color = Colors.Red, IsRunning = true, IsVisible = false };

            Children.Add(_actionButton);
            Children.Add(_activityIndicator);
        }

        protected override void OnBindingContextChanged()
        {
            if (_subscribedContext != null)
            {
                _subscribedContext.IsUserRegisteredChanged -= OnIsUserRegisteredChanged;
                _subscribedContext = null;
            }
            // A null or foreign context returns here after the unsubscribe, so the button keeps
            // its previous text, command and parameter.
            if (!(BindingContext is TrainingViewItem context))
            {
                return;
            }
            // The label is set from the context on every binding. Later updates come
            // through the registration-changed event.
            _actionButton.Text = context.IsUserRegistered
                ? "Trainings_Unregister".Localize()
                : "Trainings_Register".Localize();
            Invalidate();

            // The subscription to the previous context is removed above, so only the current
            // context stays subscribed. Cleanup removes it.
            context.IsUserRegisteredChanged += OnIsUserRegisteredChanged;
            _subscribedContext = context;
            // The delegate ignores the command parameter and works on the captured context;
            // toggling rather than assigning means hidden before, visible during the await, hidden
            // after.
            _actionButton.Command = new DelegateCommand(async () =>
            {
                ActivityIndicatorActive = !ActivityIndicatorActive;
                await context.TrainingButtonRegistrationAction();
                ActivityIndicatorActive = !ActivityIndicatorActive;
            });
            _actionButton.CommandParameter = context.Item;
        }

        private void OnIsUserRegisteredChanged(object sender, bool isUserRegistered)
        {
            _actionButton.Text = isUserRegistered
                ? "Trainings_Unregister".Localize()
                : "Trainings_Register".Localize();
            Invalidate();
        }

        /// <summary>
        /// `shouldLayout` is ignored, so children are placed on every measure pass. With width 400,
        /// a 120×40 button and a `ContentMargin` of 16, the button's left edge is at 264 and the
        /// indicator's at 218.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            var areaVerticalMargin = AppConstants.StandardSpace;
            var actionButtonSize = _actionButton.GoodMeasure(width, double.PositiveInfinity,
                Utilities.Layout.MeasureConstraint.WidthAndHeightUpTo);

            _actionButton.Layout(GetBounds(width - actionButtonSize.Width - AppConstants.ContentMargin,
                areaVerticalMargin, actionButtonSize.Width, actionButtonSize.Height));
            _activityIndicator.Layout(_activityIndicator.IsVisible
                ? GetBounds(width - actionButtonSize.Width - IndicatorSize - AppConstants.ContentMargin * 2,
                    _actionButton.Bounds.Center.Y - IndicatorSize / 2, IndicatorSize, IndicatorSize)
                : GetBounds(0, 0, 0, 0));
            // Height is the button height plus the top gap (`StandardSpace`) and a bottom
            // `ContentMargin`.
            return new Size(width, actionButtonSize.Height + areaVerticalMargin + AppConstants.ContentMargin);
        }

        /// <summary>
        /// Callers use this before dropping the view so the item no longer references it through
        /// its event.
        /// </summary>
        public void Cleanup()
        {
            if (BindingContext is TrainingViewItem context)
            {
                context.IsUserRegisteredChanged -= OnIsUserRegisteredChanged;
            }
        }
    }
}
