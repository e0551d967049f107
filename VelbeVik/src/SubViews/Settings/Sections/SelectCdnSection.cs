/*
 * Shows the CDN sources from an ICdnAndServerSelectorViewModel in a single picker and writes the
 * user's choice back to it. The first entry stands for the default and is stored as an empty
 * CdnSource; any other entry is stored as its text, and then ChangeCdnSource is awaited.
 */
using System;
using VelbeVik.Controls;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Settings.Interfaces;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using Picker = VelbeVik.Controls.Picker;

namespace VelbeVik.SubViews.Settings.Sections
{
    public class SelectCdnSection : BaseSettingsSection
    {
        private readonly Picker _picker;
        /// <summary>
        /// Keeps the lambda, which captures the bound view model, so it can be removed on the next
        /// binding-context change.
        /// </summary>
        private EventHandler _selectedIndexChangedHandler;

        public SelectCdnSection()
        {
            SectionTitle = "Settings_CdnSource_Title".Localize();

            _picker = new Picker()
            {
                FlowDirection = IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight
            };

            Children.Add(_picker);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var currentHeight = base.OnGoodLayout(width, height, shouldLayout, measureConstraint).Height;
            var pickerSize = _picker.Measure(width, double.PositiveInfinity).Request;

            _picker.Layout(GetBounds(0, currentHeight, width, pickerSize.Height));
            currentHeight += pickerSize.Height + Spacing;

            return new Size(width, currentHeight);
        }

        protected override void OnBindingContextChanged()
        {
            // Detaching happens before the type check, so a context that is not a selector view
            // model is left with no handler at all.
            if (_selectedIndexChangedHandler != null)
            {
                _picker.SelectedIndexChanged -= _selectedIndexChangedHandler;
                _selectedIndexChangedHandler = null;
            }

            if (!(BindingContext is ICdnAndServerSelectorViewModel context))
                return;

            // Items are rebuilt, and the handler below replaces the previous one, on every
            // binding-context change.
            _picker.Items.Clear();
            foreach (var si in context.CdnSourcePickerSource)
            {
                _picker.Items.Add(si);
            }

            // An empty or unknown source selects entry 0, e.g. a source found at position 2
            // selects 2, and one not in the list selects 0.
            var index = string.IsNullOrEmpty(context.CdnSource)
                ? 0
                : context.CdnSourcePickerSource.IndexOf(context.CdnSource);
            _picker.SelectedIndex = index < 0 ? 0 : index;

            // Attached only after SelectedIndex is set, so the initial selection does not trigger
            // ChangeCdnSource.
            _selectedIndexChangedHandler = async (s, e) =>
            {
                context.CdnSource = _picker.SelectedIndex == 0 ? string.Empty : context.CdnSourcePickerSource[_picker.SelectedIndex];

                await context.ChangeCdnSource();
            };
            _picker.SelectedIndexChanged += _selectedIndexChangedHandler;
        }
    }
}
