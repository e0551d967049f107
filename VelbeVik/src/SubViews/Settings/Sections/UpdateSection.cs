/*
 * Shows a settings section listing the app version, content version, content last-updated time,
 * last update and last update size as pairs of label and value, read from an
 * IUpdateSectionViewModel. The labels are built once in the constructor. The value labels are
 * filled when the binding context is set and refilled whenever the view model raises
 * UpdateStateChanged. OnGoodLayout measures every label and places the pairs either in two columns
 * or stacked in one column below the section title. Tapping the section title runs
 * OpenDebugCommand.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings.Sections
{
    /// <summary>
    /// Each piece of information takes two labels: a fixed localized caption (the Desc label) and a
    /// value (the Text label) that is filled from the view model.
    /// </summary>
    public class UpdateSection : BaseSettingsSection
    {
        /// <summary>
        /// Captions and values are kept as fields so binding, the update handler and layout can
        /// reach each label directly rather than through Children.
        /// </summary>
        private ExtendedLabel _appVersionDescLabel;
        private ExtendedLabel _appVersionTextLabel;
        private ExtendedLabel _contentVersionDescLabel;
        private ExtendedLabel _contentVersionTextLabel;
        private ExtendedLabel _contentLastUpdatedDescLabel;
        private ExtendedLabel _contentLastUpdatedTextLabel;
        private ExtendedLabel _lastUpdateDescLabel;
        private ExtendedLabel _lastUpdateTextLabel;
        private ExtendedLabel _lastUpdateSizeDescLabel;
        private ExtendedLabel _lastUpdateSizeTextLabel;

        /// <summary>
        /// Set to all-zero in Init, so every margin term used in layout adds nothing to the widths,
        /// offsets and row gaps it appears in.
        /// </summary>
        private Thickness _labelMargin;

        public UpdateSection()
        {
            Init();
        }

        /// <summary>
        /// Creates the ten labels in caption/value order and adds them to Children. Layout places
        /// each label by its own field, so the order here only sets the order of the child list.
        /// </summary>
        private void Init()
        {
            SectionTitle = "Settings_LastUpdate_Title".Localize();
            _labelMargin = new Thickness(0, 0, 0, 0);
            _appVersionDescLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Settings_AppVersion_Text".Localize()
            };
            Children.Add(_appVersionDescLabel);
            // Value labels start empty and stay empty until a matching binding context arrives.
            _appVersionTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_appVersionTextLabel);
            _contentVersionDescLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Settings_ContentVersion_Text".Localize()
            };
            Children.Add(_contentVersionDescLabel);
            _contentVersionTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_contentVersionTextLabel);
            _contentLastUpdatedDescLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Settings_ContentLastUpdated_Text".Localize()
            };
            Children.Add(_contentLastUpdatedDescLabel);
            _contentLastUpdatedTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_contentLastUpdatedTextLabel);
            _lastUpdateDescLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Settings_LastUpdate_Text".Localize()
            };
            Children.Add(_lastUpdateDescLabel);
            _lastUpdateTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_lastUpdateTextLabel);
            _lastUpdateSizeDescLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Settings_LastUpdateSize_Text".Localize()
            };
            Children.Add(_lastUpdateSizeDescLabel);
            _lastUpdateSizeTextLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_lastUpdateSizeTextLabel);
        }

        /// <summary>
        /// Read once when the binding context changes. The tap recognizer keeps the command object
        /// it was given then, so this must be set before BindingContext is assigned, and later
        /// reassignment does not reach an existing recognizer.
        /// </summary>
        public DelegateCommand OpenDebugCommand { get; set; }

        /// <summary>
        /// Copies the view model's texts into the value labels, wires the title tap to
        /// OpenDebugCommand and subscribes to UpdateStateChanged so later changes are shown.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // A null context or one of another type returns here, leaving labels, gesture and
            // subscription untouched.
            if (!(BindingContext is IUpdateSectionViewModel context))
            {
                return;
            }
            _appVersionTextLabel.Text = context.AppVersion;
            _contentVersionTextLabel.Text = context.ContentVersionText;
            _contentLastUpdatedTextLabel.Text = context.ContentLastUpdatedText;
            _lastUpdateTextLabel.Text = context.LastUpdateText;
            // The size arrives as text. Only a string that parses as a long is formatted with
            // SizeUtils.ConvertSize. For any other string, the size label keeps whatever it showed
            // before.
            if (long.TryParse(context.LastUpdateSizeText, out var updateSize))
            {
                _lastUpdateSizeTextLabel.Text = SizeUtils.ConvertSize(updateSize);
            }
            // This runs on every binding-context change that yields an IUpdateSectionViewModel,
            // adding a recognizer on each such change.
            GetSectionTitleControl.GestureRecognizers.Add(new TapGestureRecognizer { Command = OpenDebugCommand });
            context.UpdateStateChanged += Context_UpdateStateChanged;
        }

        /// <summary>
        /// Reads BindingContext at the moment the event fires rather than using sender, so it shows
        /// the view model currently bound. The app version is not refreshed here, only the four
        /// update-related values.
        /// </summary>
        public void Context_UpdateStateChanged(object sender, EventArgs e)
        {
            var context = BindingContext as IUpdateSectionViewModel;
            if (context == null)
            {
                return;
            }
            // Label changes are posted to the main thread so the handler can be raised from any
            // thread. The context captured above is the one read when the event fired.
            Device.BeginInvokeOnMainThread(() =>
            {
                _contentVersionTextLabel.Text = context.ContentVersionText;
                _contentLastUpdatedTextLabel.Text = context.ContentLastUpdatedText;
                _lastUpdateTextLabel.Text = context.LastUpdateText;
                // Same rule as on binding: a size that fails to parse leaves the previous size
                // text in place.
                if (long.TryParse(context.LastUpdateSizeText, out var updateSize))
                {
                    _lastUpdateSizeTextLabel.Text = SizeUtils.ConvertSize(updateSize);
                }
            });
        }

        /// <summary>
        /// Places all ten labels below what the base section lays out and returns the total size.
        /// The width passed in is used as is, and the height parameter does not limit how tall the
        /// section grows.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The base call's height is where the first row starts, so the rows sit beneath the
            // title and anything else the base places.
            double curHeight = base.OnGoodLayout(width, height, shouldLayout, measureConstraint).Height;
            // Each label is measured at the available width and unlimited height, so long text
            // wraps and its measured height includes every wrapped line.
            var appVersionDescMeasure = _appVersionDescLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            var appVersionTextMeasure = _appVersionTextLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            var contentVersionDescMeasure = _contentVersionDescLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            var contentVersionTextMeasure = _contentVersionTextLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            var contentLastUpdatedDescMeasure = _contentLastUpdatedDescLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            var contentLastUpdatedTextMeasure = _contentLastUpdatedTextLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            var lastUpdateDescMeasure = _lastUpdateDescLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            var lastUpdateTextMeasure = _lastUpdateTextLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            var lastUpdateSizeDescMeasure = _lastUpdateSizeDescLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            var lastUpdateSizeTextMeasure = _lastUpdateSizeTextLabel.MeasureText(width - _labelMargin.HorizontalThickness, double.PositiveInfinity);
            // The widest caption and widest value among the app version, content version, content
            // last-updated and last-update rows decide the layout mode.
            double maxDescMeasure = new double[] { appVersionDescMeasure.Width, contentVersionDescMeasure.Width, contentLastUpdatedDescMeasure.Width, lastUpdateDescMeasure.Width }.Max() + _labelMargin.HorizontalThickness;
            double maxTextMeasure = new double[] { appVersionTextMeasure.Width, contentVersionTextMeasure.Width, contentLastUpdatedTextMeasure.Width, lastUpdateTextMeasure.Width }.Max() + _labelMargin.HorizontalThickness;
            double x = _labelMargin.Left;
            // Two columns are used only when both the widest caption and the widest value fit in
            // half the width. With a width of 400, both must be under 200. Otherwise every label
            // gets its own full-width row.
            if (maxDescMeasure < width / 2 && maxTextMeasure < width / 2)
            {
                // The value column starts at the widest caption plus three StandardSpace units,
                // but never closer to the left than a fifth of the width. With width 400 and a
                // caption width of 50, the value column starts at 80 whenever 50 + 3×StandardSpace
                // is below 80.
                double spacing = Math.Max(maxDescMeasure + AppConstants.StandardSpace * 3, width / 5);
                _appVersionDescLabel.Layout(GetBounds(x, curHeight, width / 2, appVersionDescMeasure.Height));
                // Values get half the width from their start, which is enough because the check
                // above ensured each measured value is narrower than that.
                _appVersionTextLabel.Layout(GetBounds(x + spacing, curHeight, width / 2 - _labelMargin.Right, appVersionTextMeasure.Height));
                // A row is as tall as the taller of its two labels, so a wrapped caption or value
                // pushes the next row down.
                curHeight += Math.Max(appVersionDescMeasure.Height, appVersionTextMeasure.Height) + _labelMargin.Bottom;
                _contentVersionDescLabel.Layout(GetBounds(x, curHeight, width / 2, contentVersionDescMeasure.Height));
                _contentVersionTextLabel.Layout(GetBounds(x + spacing, curHeight, width / 2 - _labelMargin.Right, contentVersionTextMeasure.Height));
                curHeight += Math.Max(contentVersionDescMeasure.Height, contentVersionTextMeasure.Height) + _labelMargin.Bottom;
                _contentLastUpdatedDescLabel.Layout(GetBounds(x, curHeight, width / 2, contentLastUpdatedDescMeasure.Height));
                _contentLastUpdatedTextLabel.Layout(GetBounds(x + spacing, curHeight, width / 2 - _labelMargin.Right, contentLastUpdatedTextMeasure.Height));
                curHeight += Math.Max(contentLastUpdatedDescMeasure.Height, contentLastUpdatedTextMeasure.Height) + _labelMargin.Bottom;
                _lastUpdateDescLabel.Layout(GetBounds(x, curHeight, width / 2, lastUpdateDescMeasure.Height));
                _lastUpdateTextLabel.Layout(GetBounds(x + spacing, curHeight, width / 2 - _labelMargin.Right, lastUpdateTextMeasure.Height));
                // After the last-update row, the size row follows with no margin added.
                curHeight += Math.Max(lastUpdateDescMeasure.Height, lastUpdateTextMeasure.Height);
                _lastUpdateSizeDescLabel.Layout(GetBounds(x, curHeight, width / 2, lastUpdateSizeDescMeasure.Height));
                _lastUpdateSizeTextLabel.Layout(GetBounds(x + spacing, curHeight, width / 2 - _labelMargin.Right, lastUpdateSizeTextMeasure.Height));
                curHeight += Math.Max(lastUpdateSizeDescMeasure.Height, lastUpdateSizeTextMeasure.Height);
            }
            else
            {
                // Stacked mode gives each label its own full-width line, caption above value,
                // adding the bottom margin between lines.
                _appVersionDescLabel.Layout(GetBounds(x, curHeight, width, appVersionDescMeasure.Height));
                curHeight += appVersionDescMeasure.Height + _labelMargin.Bottom;
                _appVersionTextLabel.Layout(GetBounds(x, curHeight, width, appVersionTextMeasure.Height));
                curHeight += appVersionTextMeasure.Height + _labelMargin.Bottom;
                _contentVersionDescLabel.Layout(GetBounds(x, curHeight, width, contentVersionDescMeasure.Height));
                curHeight += contentVersionDescMeasure.Height + _labelMargin.Bottom;
                _contentVersionTextLabel.Layout(GetBounds(x, curHeight, width, contentVersionTextMeasure.Height));
                curHeight += contentVersionTextMeasure.Height + _labelMargin.Bottom;
                _contentLastUpdatedDescLabel.Layout(GetBounds(x, curHeight, width, contentLastUpdatedDescMeasure.Height));
                curHeight += contentLastUpdatedDescMeasure.Height + _labelMargin.Bottom;
                _contentLastUpdatedTextLabel.Layout(GetBounds(x, curHeight, width, contentLastUpdatedTextMeasure.Height));
                curHeight += contentLastUpdatedTextMeasure.Height + _labelMargin.Bottom;
                _lastUpdateDescLabel.Layout(GetBounds(x, curHeight, width, lastUpdateDescMeasure.Height));
                curHeight += lastUpdateDescMeasure.Height + _labelMargin.Bottom;
                _lastUpdateTextLabel.Layout(GetBounds(x, curHeight, width, lastUpdateTextMeasure.Height));
                curHeight += lastUpdateTextMeasure.Height;
                _lastUpdateSizeDescLabel.Layout(GetBounds(x, curHeight, width, lastUpdateSizeDescMeasure.Height));
                curHeight += lastUpdateSizeDescMeasure.Height + _labelMargin.Bottom;
                _lastUpdateSizeTextLabel.Layout(GetBounds(x, curHeight, width, lastUpdateSizeTextMeasure.Height));
                curHeight += lastUpdateSizeTextMeasure.Height;
            }
            // The section's Spacing is added once below the last row.
            curHeight += Spacing;
            // The height is truncated toward zero, so a computed 153.7 is reported as 153.
            return new Size(width, Math.Truncate(curHeight));
        }
    }
}
