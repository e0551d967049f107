/*
 * Filter section of the lifecycle screen that copies a product search phrase, a grouping flag and
 * a status choice into a LifecycleManagementViewModel taken from the binding context. Every
 * handler first checks that the binding context is that view model and does nothing otherwise. The
 * status list, its initial selection and the text and picker handlers are all set up only when a
 * binding context arrives, so entry and picker edits made before then never reach a view model.
 * OnGoodLayout measures the five controls, places them in one stacked column on small screens or
 * in two columns otherwise, and returns the height it used.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using System.Linq;
using Xamarin.Forms;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;

namespace VelbeVik.SubViews.LifecycleManagement
{
    /// <summary>
    /// The product search entry, product groups checkbox and status picker that drive the lifecycle
    /// view model.
    /// </summary>
    public class LifecycleFilterSection : TileButtonBase2
    {
        private readonly ExtendedLabel _productFilterLabel;
        private readonly ExtendedLabel _statusFilterLabel;
        private readonly SearchEntry _searchEntry;
        private readonly CheckBox _productGroupsCheckbox;
        /// <summary>
        /// Written fully qualified because the Xamarin.Forms using also brings a Picker type into
        /// scope, and this field must be the app's own control.
        /// </summary>
        private readonly VelbeVik.Controls.Picker _statusPicker;

        public LifecycleFilterSection()
        {
            AutomationId = "LifecycleFilterSection";

            _productFilterLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSHeader,
                Text = "LifecycleManagement_Product".Localize(),

            };

            _statusFilterLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSHeader,
                Text = "LifecycleManagement_Status".Localize(),

            };

            _searchEntry = new SearchEntry { AutomationId = "ProductSearchEntry" };

            string text = "LifecycleManagement_ShowAllProductGroups".Localize();

            _productGroupsCheckbox = new CheckBox { AutomationId = "ProductGroupCheck", Text = text };
            _productGroupsCheckbox.SelectionChanged += OnCheckboxSelectedChanged;
            // The checkbox stays disabled until there is a search phrase, as EntryOnTextChanged
            // sets.
            _productGroupsCheckbox.IsEnabled = false;

            _statusPicker = new VelbeVik.Controls.Picker { AutomationId = "StatusPicker"};

            // Adding a control as a child does not decide its position; OnGoodLayout places each
            // one by its own rectangle.
            Children.Add(_productFilterLabel);
            Children.Add(_statusFilterLabel);
            Children.Add(_searchEntry);
            Children.Add(_productGroupsCheckbox);
            Children.Add(_statusPicker);
        }

        protected override bool IsDrawable => false;

        /// <summary>
        /// A change made before a view model is bound is dropped, and the checkbox state is not
        /// copied over when one arrives later.
        /// </summary>
        private void OnCheckboxSelectedChanged(object sender, bool selected)
        {
            if (!(BindingContext is LifecycleManagementViewModel viewModel))
                return;

            viewModel.GroupResults = selected;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is LifecycleManagementViewModel viewModel)) return;

            // Handlers are added on each binding context change and never removed, so a second
            // change attaches them twice.
            _searchEntry.TextChanged += EntryOnTextChanged;

            // The list is materialised so that IndexOf can find the view model's current status;
            // for statuses [A, B, C] with B selected the index is 1, and a status missing from the
            // list gives -1, the picker's no-selection value.
            var statusesList = viewModel.AvailableStatuses.ToList();

            _statusPicker.ItemsSource = statusesList;
            // Sets the selection before the handler below is attached, so the initial value is not
            // written back to the view model.
            _statusPicker.SelectedIndex = statusesList.IndexOf(viewModel.SelectedStatus);
            _statusPicker.SelectedIndexChanged += PickerOnSelectedIndexChanged;
        }

        private void PickerOnSelectedIndexChanged(object sender, System.EventArgs eventArgs)
        {
            if (!(BindingContext is LifecycleManagementViewModel viewModel)) return;
            // Reads Items by index; a SelectedIndex of -1 would throw here.
            viewModel.SelectedStatus = _statusPicker.Items[_statusPicker.SelectedIndex];
        }

        /// <summary>
        /// Runs for every keystroke once attached, so the search phrase in the view model follows
        /// the entry text as it is typed.
        /// </summary>
        private void EntryOnTextChanged(object sender, TextChangedEventArgs args)
        {
            if (!(BindingContext is LifecycleManagementViewModel viewModel)) return;

            // Whitespace counts as empty here: "  " disables the checkbox, yet the raw "  " is
            // still passed on as the search phrase below.
            var isNewValueEmpty = string.IsNullOrWhiteSpace(args.NewTextValue);

            // Grouping only makes sense for a search, so an empty or whitespace phrase disables
            // and clears the checkbox.
            _productGroupsCheckbox.IsEnabled = !isNewValueEmpty;
            if (isNewValueEmpty)
                _productGroupsCheckbox.Selected = false;

            viewModel.SearchPhrase = args.NewTextValue;
        }

        /// <summary>
        /// With shouldLayout false this only measures; the same rectangles are computed either way,
        /// so the measured height always matches the arranged one.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Running vertical offset that starts at zero and grows by each row's height plus
            // StandardSpace; it becomes the returned height.
            var titleMargin = 0.0;
            var isSmall = AppConstants.IsSmallScreen;
            // On small screens controls take the full width and stack; otherwise two columns split
            // the width around a content margin.
            var controlWidth = isSmall ? width : (width - AppConstants.ContentMargin) / 2.0;

            var productFilterLabelSize = _productFilterLabel.MeasureText(controlWidth, height);
            var statusFilterLabelSize = _statusFilterLabel.MeasureText(controlWidth, height);
            var searchEntrySize = _searchEntry.Measure(controlWidth, height).Request;
            var statusPickerSize = _statusPicker.Measure(controlWidth, height).Request;
            var checkBoxSize = _productGroupsCheckbox.Measure(controlWidth, height).Request;
            var checkBoxHeight = checkBoxSize.Height;

            Rectangle productFilterLabelRectangle;
            Rectangle productSearchRectangle;
            Rectangle checkboxRectangle;
            Rectangle statusFilterLabelRectangle;
            Rectangle statusPickerRectangle;
            if (isSmall)
            {
                // Labels keep their measured width, while the entry and picker below are stretched
                // to the full controlWidth.
                productFilterLabelRectangle = GetBounds(0, titleMargin, productFilterLabelSize.Width,
                    productFilterLabelSize.Height);
                // Example with StandardSpace 10 and heights label 20, entry 40, checkbox 30, label
                // 20, picker 40: the offsets run 30, 80, 120, 150 and the stack returns 200, which
                // includes the space after the last row.
                titleMargin += productFilterLabelRectangle.Height + AppConstants.StandardSpace;

                productSearchRectangle =
                    new Rectangle(0, titleMargin, controlWidth, searchEntrySize.Height);
                titleMargin += productSearchRectangle.Height + AppConstants.StandardSpace;

                // The centring offset is zero because checkBoxHeight equals the measured height.
                checkboxRectangle = GetBounds(0, titleMargin + (checkBoxHeight - checkBoxSize.Height) / 2.0,
                    checkBoxSize.Width,
                    checkBoxSize.Height);
                titleMargin += checkBoxHeight + AppConstants.StandardSpace;

                statusFilterLabelRectangle = GetBounds(0, titleMargin, statusFilterLabelSize.Width,
                    statusFilterLabelSize.Height);
                titleMargin += statusFilterLabelRectangle.Height + AppConstants.StandardSpace;

                statusPickerRectangle =
                    new Rectangle(0, titleMargin, controlWidth, statusPickerSize.Height);
                titleMargin += statusPickerRectangle.Height + AppConstants.StandardSpace;
            }
            else
            {
                // Entry and picker share the taller height so the two columns line up.
                var heightOfDropdowns = System.Math.Max(statusPickerSize.Height, searchEntrySize.Height);
                // Example with width 400 and ContentMargin 20: controlWidth is 190, so the product
                // column starts at 0 and the status column at 400 - 190 = 210, leaving the margin
                // as the gap between them.
                productFilterLabelRectangle = GetBounds(0, titleMargin, productFilterLabelSize.Width,
                    productFilterLabelSize.Height);
                statusFilterLabelRectangle = GetBounds(width - controlWidth, titleMargin,
                    statusFilterLabelSize.Width,
                    statusFilterLabelSize.Height);

                // The label row takes the height of the taller of the two labels, so both columns
                // start their controls at the same offset.
                titleMargin += System.Math.Max(productFilterLabelRectangle.Height,
                                   statusFilterLabelSize.Height) +
                               AppConstants.StandardSpace;

                productSearchRectangle =
                    new Rectangle(0, titleMargin, controlWidth, heightOfDropdowns);
                statusPickerRectangle = new Rectangle(width - controlWidth, titleMargin, controlWidth,
                    heightOfDropdowns);
                titleMargin += heightOfDropdowns + AppConstants.StandardSpace;


                // The checkbox sits alone under the product column, below the shared entry and
                // picker row; its rectangle is computed the same way as on small screens.
                checkboxRectangle = GetBounds(0,
                    titleMargin + (checkBoxHeight - checkBoxSize.Height) / 2.0,
                    checkBoxSize.Width,
                    checkBoxSize.Height);
                titleMargin += checkBoxHeight + AppConstants.StandardSpace;
            }
            // Children are moved only on a real layout pass; a measure pass leaves them where they
            // are.
            if (shouldLayout)
            {
                _productFilterLabel.Layout(productFilterLabelRectangle);
                _searchEntry.Layout(productSearchRectangle);
                _productGroupsCheckbox.Layout(checkboxRectangle);
                _statusFilterLabel.Layout(statusFilterLabelRectangle);
                _statusPicker.Layout(statusPickerRectangle);
            }

            // The accumulated vertical position is the section height.
            return new Size(width, titleMargin);
        }
    }
}
