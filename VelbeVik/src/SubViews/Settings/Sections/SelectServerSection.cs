/*
 * Settings section with a picker for choosing the server source exposed by an
 * ICdnAndServerSelectorViewModel. On each compatible binding it refills the picker, selects the
 * current source (or the first entry) and attaches a handler that writes the choice back and calls
 * ChangeServerSource. Layout puts the picker under whatever the base section draws.
 */
using System;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Settings.Interfaces;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings.Sections
{
    public class SelectServerSection : BaseSettingsSection
    {
        private readonly Controls.Picker _picker;
        /// <summary>
        /// Kept so the handler bound to a previous context can be detached.
        /// </summary>
        private EventHandler _selectedIndexChanged;

        public SelectServerSection()
        {
            SectionTitle = "Settings_ServerSource_Title".Localize();
            _picker = new Controls.Picker
            {
                FlowDirection = IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
            };

            Children.Add(_picker);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // The height returned by the base layout becomes the picker's top.
            var endHeight = base.OnGoodLayout(width, height, shouldLayout, measureConstraint).Height;

            var pickerSize = _picker.Measure(width, double.PositiveInfinity).Request;
            _picker.Layout(GetBounds(0, endHeight, width, pickerSize.Height));
            endHeight += pickerSize.Height + Spacing;

            return new Size(width, endHeight);
        }

        protected override void OnBindingContextChanged()
        {
            var context = BindingContext as ICdnAndServerSelectorViewModel;
            if (context == null)
                return;

            // The handler of a previous context is removed and the entries are cleared, so each new
            // compatible binding context starts from its own list.
            if (_selectedIndexChanged != null)
                _picker.SelectedIndexChanged -= _selectedIndexChanged;
            _picker.Items.Clear();
            foreach (var entry in context.ServerSourcePickerSource)
                _picker.Items.Add(entry);

            // An empty or unknown source selects index 0, so with entries [a, b, c] "b" gives 1
            // and "x" gives -1, which becomes 0.
            var index = string.IsNullOrEmpty(context.ServerSource) ? 0 : context.ServerSourcePickerSource.IndexOf(context.ServerSource);
            _picker.SelectedIndex = index < 0 ? 0 : index;
            // The handler is attached only after the initial SelectedIndex has been set, so that
            // selection does not itself trigger a server change.
            _selectedIndexChanged = async (s, e) =>
            {
                context.ServerSource = context.ServerSourcePickerSource[_picker.SelectedIndex];

                await context.ChangeServerSource();
            };
            _picker.SelectedIndexChanged += _selectedIndexChanged;
        }
    }
}
