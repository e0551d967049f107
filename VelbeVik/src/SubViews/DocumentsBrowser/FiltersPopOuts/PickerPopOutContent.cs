/*
 * Shows a picker filter as a title label above a picker, sized to fit its content. Each binding
 * change stores the context and fills the label and picker from it. A picker selection change runs
 * that context's search with its filter type and the new index.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Controls.Other;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.Utilities;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentsBrowser.FiltersPopOuts {
    public class PickerPopOutContent : BaseDocumentsBrowserPopOutContent {

        private ExtendedLabel _pickerTitleLabel;
        private CustomConnectPicker _picker;
        private PickerFilterContext _context;

        protected override EmptyTileButton CreateContent() {
            var content = new CustomStackLayout();

            _pickerTitleLabel = new ExtendedLabel {
                FontStyle = FontStyleProvider.FSListViewItemSubtitle,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.SingleLineClip
            };
            content.Children.Add(_pickerTitleLabel);

            _picker = new CustomConnectPicker();
            // Attached once when the content is built. It reads _context when it fires and copies
            // it into a local, so the null check and the call use the same context.
            _picker.OnSelectedIndexChanged += (sender, args) => {
                var current = _context;
                current?.ExecuteSearch?.Execute(new ExecuteSearchArgs(current.Type, _picker.SelectedIndex));
            };
            content.Children.Add(_picker);

            return content;
        }

        protected override bool FitContent => true;
        
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // Stored before the type check, so a binding context of another type clears it and
            // picker changes then start no search.
            _context = BindingContext as PickerFilterContext;
            if (BindingContext is PickerFilterContext context) {
                _pickerTitleLabel.Text = context.Title.Localize();
                _picker.HintText = context.HintText.Localize();
                _picker.AutomationId = context.AutomationId;
                // Set before SelectedIndex so the index points into the new list.
                _picker.ItemsSource = context.Source;
                // A single handler, attached once, runs the search of the current context only.
                // The index is set after the current context is stored, so applying the initial
                // selection may itself trigger a search.
                _picker.SelectedIndex = context.SelectedIndex;
            }
        }
    }
}
