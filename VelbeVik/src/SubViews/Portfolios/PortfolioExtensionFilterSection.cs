/*
 * A filter panel with a title, a reset button and two labelled pickers for document category and
 * format, which writes the chosen values into a MySelectionFilterViewModel binding context. Each
 * picker change re-queries the reset button's can-execute state. It then stores the selected index
 * and the matching list value in the view model, recomputes whether any filter is active, and
 * calls FilterFolders. SetFiltersSource supplies the picker items. OnBindingContextChanged
 * restores the stored indexes into the pickers, and reset removes both selections. Layout stacks
 * the parts vertically with 15-unit margins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using Xamarin.Forms;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioExtensionFilterSection : EmptyTileButton
    {
        private readonly ExtendedLabel _categoryLabel;
        private readonly ExtendedLabel _formatLabel;
        private readonly CustomConnectPicker _categoryPicker;
        private readonly CustomConnectPicker _formatPicker;
        /// <summary>
        /// Protected, so derived sections can reach the reset button.
        /// </summary>
        protected readonly ButtonWithTextUnderneath ClearFilterButton;
        private readonly ExtendedLabel _titleLabel;

        public PortfolioExtensionFilterSection()
        {
            BackgroundColor = Color.Transparent;
            _titleLabel = new ExtendedLabel
            {
                Text = "DocumentationSection_Filters".Localize(),
                FontStyle = FontStyleProvider.FSHeader,
                AutomationId = "Label_FilterSection_Extension"
            };
            Children.Add(_titleLabel);

            ClearFilterButton = new DocumentationButtonWithTextUnderneath
            {
                Text = "Reset".Localize(),
                Icon = SvgImageProvider.DocumentationSectionReset,
                Command = new DelegateCommand(ResetSelectionAction, () => _formatPicker?.SelectedIndex != -1 || _categoryPicker?.SelectedIndex != -1),
                AutomationId = "ResetButton"
            };
            Children.Add(ClearFilterButton);

            _categoryLabel = new ExtendedLabel
            {
                Text = "DocumentationSection_Document_Kind".Localize(),
                TextColor = Colors.BaseTextColor(),
                FontStyle = FontStyleProvider.FSListViewItemSubtitle,
                Ellipsis = EllipsisMode.SingleLineClip
            };
            Children.Add(_categoryLabel);
            _categoryPicker = new CustomConnectPicker
            {
                HintText = "DocumentationSection_Select_Document_Kind".Localize(),
                AutomationId = "Picker_Select_Document_Kind"
            };
            _categoryPicker.OnSelectedIndexChanged += CategoryPickerOnOnSelectedIndexChanged;
            Children.Add(_categoryPicker);

            _formatLabel = new ExtendedLabel
            {
                Text = "DocumentationSection_Document_Format".Localize(),
                TextColor = Colors.BaseTextColor(),
                FontStyle = FontStyleProvider.FSListViewItemSubtitle,
                Ellipsis = EllipsisMode.SingleLineClip
            };
            Children.Add(_formatLabel);
            _formatPicker = new CustomConnectPicker
            {
                HintText = "DocumentationSection_Select_Format".Localize(),
                AutomationId = "Picker_Select_Format"
            };
            _formatPicker.OnSelectedIndexChanged += FormatPickerOnOnSelectedIndexChanged;
            Children.Add(_formatPicker);
        }

        #region OnSelectedIndexChanged
        private void FormatPickerOnOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // The can-execute state is re-queried before the context check, so the reset button
            // updates even without a matching view model.
            ClearFilterButton.Command?.ChangeCanExecute();
            if (sender is SimplePicker simplePicker && BindingContext is MySelectionFilterViewModel viewModel)
            {
                viewModel.FormatFilterSelectedIndex = simplePicker.SelectedIndex;
                // Index -1 maps to an empty string. Any other index picks from FormatFilterList by
                // position, so that list must match the picker items in order.
                viewModel.FormatFilterSelectedFormat = viewModel.FormatFilterSelectedIndex != -1
                    ? viewModel.FormatFilterList.ElementAt(simplePicker.SelectedIndex)
                    : string.Empty;
                // A filter counts as active while either picker has a selection.
                viewModel.IsExtensionFilterActive = viewModel.FormatFilterSelectedIndex != -1 || viewModel.CategoryFilterSelectedIndex != -1;
                viewModel.FilterFolders();
            }
        }
        
        private void CategoryPickerOnOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            ClearFilterButton.Command?.ChangeCanExecute();
            if (sender is SimplePicker simplePicker && BindingContext is MySelectionFilterViewModel viewModel)
            {
                viewModel.CategoryFilterSelectedIndex = simplePicker.SelectedIndex;
                // Category entries are tuples whose Item2 is the DocumentCategory. No selection
                // falls back to DocumentCategory.Other.
                viewModel.CategoryFilterSelectedCategory = simplePicker.SelectedIndex != -1
                    ? viewModel.CategoryFilterList.ElementAt(simplePicker.SelectedIndex).Item2
                    : DocumentCategory.Other;
                viewModel.IsExtensionFilterActive = viewModel.FormatFilterSelectedIndex != -1 || viewModel.CategoryFilterSelectedIndex != -1;
                viewModel.FilterFolders();
            }
        }
        #endregion

        public void SetFiltersSource(IEnumerable<string> categories, IEnumerable<string> formats)
        {
            // ToList copies each sequence into a new list for the picker.
            _categoryPicker.ItemsSource = categories.ToList();
            _formatPicker.ItemsSource = formats.ToList();
            // Re-queries the reset state after the picker items change.
            ClearFilterButton?.Command.ChangeCanExecute();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            const int space = 15;
            var contentWidth = width - 2 * space;

            // The title is measured against the content width with unbounded height. The other
            // parts are measured against the full size offered.
            var titleSize = _titleLabel.Measure(contentWidth, double.PositiveInfinity).Request;
            var clearFilterSize = ClearFilterButton.Measure(width, height).Request;
            var pickerSize = _categoryPicker.Measure(width, height).Request;
            var categorySize = _categoryLabel.Measure(width, height).Request;
            var formatSize = _formatLabel.Measure(width, height).Request;

            double currentHeight = space;

            if (shouldLayout)
            {
                _titleLabel.Layout(GetBounds(space, currentHeight, titleSize.Width, titleSize.Height));
                // The reset button sits at the right edge, on the same top margin as the title.
                ClearFilterButton.Layout(GetBounds(width - space - clearFilterSize.Width, space, clearFilterSize.Width, clearFilterSize.Height));
            }

            // The title gets a margin above and below. For example, a title 24 high puts the next
            // row at 15 + 15 + 24 = 54.
            currentHeight = 2 * currentHeight + titleSize.Height;

            if (shouldLayout)
            {
                // Each label is raised 3 units, and the 3 is added back afterwards so the picker
                // sits just below the label. Continuing the example with a label 18 high, the
                // label starts at 51 and the category picker at 75.
                _categoryLabel.Layout(GetBounds(space, currentHeight - 3, categorySize.Width, categorySize.Height));
            }

            currentHeight += categorySize.Height + 3;

            if (shouldLayout)
            {
                // Both pickers use the category picker's measured height.
                _categoryPicker.Layout(GetBounds(space, currentHeight, contentWidth, pickerSize.Height));
            }

            currentHeight += space + pickerSize.Height;

            if (shouldLayout)
            {
                _formatLabel.Layout(GetBounds(space, currentHeight - 3, formatSize.Width, formatSize.Height));
            }

            currentHeight += formatSize.Height + 3;

            if (shouldLayout)
            {
                _formatPicker.Layout(GetBounds(space, currentHeight, contentWidth, pickerSize.Height));
            }

            // Heights keep accumulating even when shouldLayout is false, so a measuring pass
            // reports the same size as a layout pass.
            currentHeight += space + pickerSize.Height;

            return new Size(width, currentHeight);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is MySelectionFilterViewModel viewModel)
            {
                // Restores the view model's stored indexes so a rebound section shows the earlier
                // selections.
                _categoryPicker.SelectedIndex = viewModel.CategoryFilterSelectedIndex;
                _formatPicker.SelectedIndex = viewModel.FormatFilterSelectedIndex;
            }
        }

        /// <summary>
        /// After both selections are cleared and can-execute is re-queried, the reset button
        /// becomes disabled.
        /// </summary>
        private void ResetSelectionAction()
        {
            _formatPicker?.RemoveSelection();
            _categoryPicker?.RemoveSelection();
        }
    }
}
