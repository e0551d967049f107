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

        protected override EmptyTileButton CreateContent() {
            var content = new CustomStackLayout();

            _pickerTitleLabel = new ExtendedLabel {
                FontSize2 = FontStyleProvider.FSListViewItemSubtitle,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.SingleLineClip
            };
            content.Children.Add(_pickerTitleLabel);

            _picker = new CustomConnectPicker();
            content.Children.Add(_picker);

            return content;
        }

        protected override bool FitContent => true;
        
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            if (BindingContext is PickerFilterContext context) {
                // Title and HintText are stored as keys and localized here, not in the context.
                _pickerTitleLabel.Text = context.Title.Localize();
                _picker.HintText = context.HintText.Localize();
                _picker.AutomationId = context.AutomationId;
                _picker.ItemsSource = context.Source;
                // A new handler is added on each binding change and none is removed, so a rebound
                // panel fires every earlier context's search as well.
                _picker.OnSelectedIndexChanged += (sender, args) => {
                    context.ExecuteSearch?.Execute(new ExecuteSearchArgs(context.Type, _picker.SelectedIndex));
                };
                // The index is set after the handler is attached, so applying the initial
                // selection may itself trigger a search.
                _picker.SelectedIndex = context.SelectedIndex;
            }
        }
    }
}
