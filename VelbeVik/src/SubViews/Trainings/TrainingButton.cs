/*
 * Draws one fixed-height training row with a date line, a title below it, a right-aligned
 * register/unregister button and an activity indicator. The indicator is shown only while the
 * registration call is in flight. Binding follows the same pattern as the action section: detach
 * from the previous item, build the command, subscribe, fill the texts, then set the button label.
 * Both the initial label and later registration changes go through `OnIsUserRegisteredChanged`,
 * which also marks the row for layout.
 */
namespace VelbeVik.SubViews.Trainings
{
    using System;
    using VelbeVik.Controls.BasicControls;
    using VelbeVik.Controls.Dashboard;
    using VelbeVik.Controls.Other;
    using VelbeVik.Services.Language;
    using VelbeVik.Utilities;
    using VelbeVik.Services.Utilities;
    using DRAVEVIO.DRASALIN.Common.Helper;
    using Xamarin.Forms;

    public class TrainingButton : BaseStackButton
    {
        private const int IndicatorSize = 30;

        private readonly ActivityIndicator _activityIndicator;
        private readonly ExtendedLabel _dateLabel;
        private readonly TileButton2 _registerButton;
        /// <summary>
        /// Holds the item whose event we subscribed to, so a rebind can detach from it.
        /// </summary>
        private TrainingViewItem _subscribedContext;

        public TrainingButton()
        {
            _dateLabel = new ExtendedLabel { FontStyle = FontStyleProvider.FSTileSubtitle, LineBreakMode = LineBreakMode.TailTruncation };
            Children.Add(_dateLabel);

            _registerButton = new TileButton2() { Kind = TileButton2.TileButtonStyle.WireFrame };
            Children.Add(_registerButton);

            _activityIndicator = new ActivityIndicator { Color = Colors.Red, IsRunning = true, IsVisible = false };
            Children.Add(_activityIndicator);

            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            TitleLabel.Ellipsis = EllipsisMode.MultiLineEllipsis;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
        }

        private bool ActivityIndicatorActive
        {
            get => _activityIndicator.IsVisible;
            set
            {
                _activityIndicator.IsVisible = value;
                MakeDirty();
            }
        }

        protected override void OnBindingContextChanged()
        {
            if (_subscribedContext != null)
            {
                _subscribedContext.IsUserRegisteredChanged -= OnContextIsUserRegisteredChanged;
                _subscribedContext = null;
            }

            if (!(BindingContext is TrainingViewItem context))
            {
                return;
            }

            // The delegate captures this binding's context and ignores `CommandParameter`; the two
            // toggles hide, show and hide the indicator around the await.
            _registerButton.Command = new DelegateCommand(async () =>
            {
                ActivityIndicatorActive = !ActivityIndicatorActive;
                await context.TrainingButtonRegistrationAction();
                ActivityIndicatorActive = !ActivityIndicatorActive;
            });
            // The handler is removed again when the row is rebound to another training.
            context.IsUserRegisteredChanged += OnContextIsUserRegisteredChanged;
            _subscribedContext = context;

            DisplayTopBorder = context.DisplayTopBorder;
            TitleLabel.Text = context.Text;
            _dateLabel.Text = PrepareDateText(context.StartDate, context.EndDate);
            _registerButton.CommandParameter = context.Item;
            // Runs the same code path as the change event, so the initial label and later updates
            // cannot drift apart.
            OnIsUserRegisteredChanged(context.IsUserRegistered);
        }

        /// <summary>
        /// Adapts the event's (sender, value) signature to the single-argument method.
        /// </summary>
        private void OnContextIsUserRegisteredChanged(object sender, bool isRegistered)
        {
            OnIsUserRegisteredChanged(isRegistered);
        }

        private void OnIsUserRegisteredChanged(bool isUserRegistered)
        {
            _registerButton.Text = isUserRegistered
                ? "Trainings_Unregister".Localize()
                : "Trainings_Register".Localize();
            // `MakeDirty` rather than `Invalidate`, because a different label width changes the
            // space left for the texts.
            MakeDirty();
        }

        /// <summary>
        /// Text width is `curWidth` − 3·margin − indicator width − button width. With
        /// `StandardSpace` 8 (margin 24), width 375, a 110-wide button and no indicator, 375 − 72 −
        /// 110 = 193 remains for the date and title. The result height is always
        /// `TrainingCellHeight`, regardless of content.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            Utilities.Layout.MeasureConstraint measureConstraint)
        {
            double margin = AppConstants.StandardSpace * 3;
            // Once the row has been sized, its current `Width` is used instead of the offered
            // width.
            var curWidth = Width > 0 ? Width : width;
            var curHeight = margin;
            var indicatorWidth = _activityIndicator.IsVisible ? IndicatorSize : 0;

            var buttonSize = _registerButton?.GoodMeasure(curWidth - 3 * margin, AppConstants.TrainingCellHeight,
                Utilities.Layout.MeasureConstraint.WidthAndHeightUpTo);

            var dateTextSize = _dateLabel.MeasureText(curWidth - 3 * margin - indicatorWidth - (buttonSize?.Width ?? 0), AppConstants.TrainingCellHeight);
            var titleTextSize = TitleLabel.MeasureText(curWidth - 3 * margin - indicatorWidth - (buttonSize?.Width ?? 0), AppConstants.TrainingCellHeight);

            if (shouldLayout)
            {
                // The date sits at (margin, margin), and the title starts directly below it.
                _dateLabel.Layout(GetBounds(margin, curHeight, dateTextSize.Width, dateTextSize.Height));
            }
            curHeight += dateTextSize.Height;

            if (shouldLayout)
            {
                // Title height is what remains of the cell after 1.2 margins and the date line, so
                // `MultiLineEllipsis` cuts off overflow.
                TitleLabel.Layout(GetBounds(margin, curHeight, titleTextSize.Width, AppConstants.TrainingCellHeight - margin * 1.2 - dateTextSize.Height));
            }

            if (buttonSize.HasValue && shouldLayout)
            {
                // The button is right-aligned with a 2×`StandardSpace` gap and centred vertically
                // in the cell; it uses the offered `width`, not `curWidth`.
                _registerButton.Layout(GetBounds(width - buttonSize.Value.Width - AppConstants.StandardSpace * 2, (AppConstants.TrainingCellHeight - buttonSize.Value.Height) / 2, buttonSize.Value.Width, buttonSize.Value.Height));
            }

            // Unlike the other children, the indicator is placed even when `shouldLayout` is
            // false; it sits left of the button, centred vertically.
            _activityIndicator.Layout(_activityIndicator.IsVisible
                ? GetBounds(width - (buttonSize?.Width ?? 0) - 30 - AppConstants.StandardSpace * 3, (AppConstants.TrainingCellHeight - IndicatorSize) / 2, 30, 30)
                : GetBounds(0, 0, 0, 0));

            return new Size(width, AppConstants.TrainingCellHeight);
        }

        /// <summary>
        /// `DateTime.MinValue` means "no date". Both set gives "start - end", one set gives just
        /// that date, neither gives null.
        /// </summary>
        protected string PrepareDateText(DateTime startDate, DateTime endDate)
        {
            if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
            {
                return DateToString(startDate) + " - " + DateToString(endDate);
            }

            if (startDate != DateTime.MinValue)
            {
                return DateToString(startDate);
            }

            return endDate != DateTime.MinValue ? DateToString(endDate) : null;
        }

        /// <summary>
        /// Formats as two-digit day, two-digit month and four-digit year, separated by dots.
        /// </summary>
        private static string DateToString(DateTime date)
        {
            return date.SafeToString("dd.MM.yyyy");
        }
    }
}
