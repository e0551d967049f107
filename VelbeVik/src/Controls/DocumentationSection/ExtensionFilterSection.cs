/*
 * Builds a filter panel for a documentation list. It holds a title with Reset and Remove buttons,
 * flagged and favorite checkboxes, and pickers for document kind, format, an optional
 * internal/external choice and an optional language. The view model arrives through
 * BindingContext, and OnBindingContextChanged copies its stored selections and visibility flags
 * into the controls and subscribes to its list-changed and uncheck events. User changes flow the
 * other way: each picker handler writes the new index into the view model and runs its
 * ExecuteSearch command, and each checkbox runs the matching filter command. SetFiltersSource
 * fills the pickers, and OnGoodLayout stacks everything vertically and returns the total height it
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.Utilities;
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;

namespace VelbeVik.Controls.DocumentationSection
{
    /// <summary>
    /// Filter Section
    /// </summary>
    public class ExtensionFilterSection : ControlsBase.EmptyTileButton
    {
        private readonly ExtendedLabel _categoryLabel;
        private readonly ExtendedLabel _formatLabel;
        private readonly ExtendedLabel _languageLabel;
        private readonly ExtendedLabel _internalPickerLabel;

        private readonly CustomConnectPicker _languagePicker;
        private readonly CustomConnectPicker _internalPicker;
        private readonly CheckBox _favoriteCheckBox, _flagCheckBox;
        private readonly ExtendedLabel _favoriteLabel, _flagLabel;
        private readonly DocumentationButtonWithTextUnderneath _resetSelectionButton, _deselectFlagButton;
        private readonly ExtendedLabel _titleLabel;
        private readonly CustomConnectPicker _categoryPicker;
        private readonly CustomConnectPicker _formatPicker;

        /// <summary>
        /// The bound view model. It stays null until BindingContext is a
        /// BaseDocumentationSectionViewModel, so the picker and checkbox handlers check it before
        /// writing to it.
        /// </summary>
        private BaseDocumentationSectionViewModel _context;

        /// <summary>
        /// Both flags are copied from the view model only in OnBindingContextChanged. OnGoodLayout
        /// reads them to decide whether the language and internal blocks take space.
        /// </summary>
        private bool _isLanguageFilterVisible;
        private bool _isInternalUserLoggedIn;

        /// <summary>
        /// Language index taken from the view model at binding time. Reset restores this index
        /// instead of clearing the language picker, and the Reset command compares against it
        /// rather than against -1.
        /// </summary>
        private int _defaultLanguageIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionFilterSection"/> class.
        /// </summary>
        public ExtensionFilterSection()
        {
            BackgroundColor = Color.Transparent;

            // TITLE
            _titleLabel = new ExtendedLabel
            {
                Text = "DocumentationSection_Filters".Localize(),
                FontStyle = FontStyleProvider.FSHeader,
                AutomationId = "Label_FilterSection_Extension"
            };
            Children.Add(_titleLabel);

            // Reset Button
            _resetSelectionButton = new DocumentationButtonWithTextUnderneath
            {
                Text = "Reset".Localize(),
                Icon = SvgImageProvider.DocumentationSectionReset,
                Command = new DelegateCommand(ResetSelectionAction, 
                    () => _formatPicker?.SelectedIndex != -1 || _categoryPicker?.SelectedIndex != -1 || _languagePicker?.SelectedIndex != _defaultLanguageIndex ||
                          _internalPicker?.SelectedIndex != -1 || _favoriteCheckBox.Selected || _flagCheckBox.Selected),
                AutomationId = "Button_Reset_Extension"
            };
            // The Reset command is enabled while anything differs from its cleared state: a kind,
            // format or internal index other than -1, a language index other than
            // _defaultLanguageIndex, or either checkbox checked. Its state is only re-evaluated
            // when ChangeCanExecute is called, which is why every change handler below calls it
            // first.
            Children.Add(_resetSelectionButton);

            // Remove starts without a command; OnBindingContextChanged assigns the view model's
            // DeselectFlagsCommand.
            _deselectFlagButton = new DocumentationButtonWithTextUnderneath()
            {
                Text = "Remove".Localize(),
                Icon = SvgImageProvider.DocumentationSectionRemove,
                AutomationId = "Button_Remove_Extension"
            };
            Children.Add(_deselectFlagButton);

            _favoriteCheckBox = new CheckBox
            {
                IsEnabled = true,
                BackgroundColor = Colors.ControlsBackgroundColor(),
                AutomationId = "CheckBox_SelectFavorites"
            };
            _favoriteCheckBox.SelectionChanged += FavoriteCheckBoxOnSelectionChanged;
            Children.Add(_favoriteCheckBox);

            _favoriteLabel = new ExtendedLabel
            {
                Text = "DocumentationSection_SelectFavorites".Localize(),
                FontStyle = FontStyleProvider.FSListViewItemSubtitle,
                AutomationId = "Label_SelectFavorites"
            };
            Children.Add(_favoriteLabel);

            _flagCheckBox = new CheckBox
            {
                IsEnabled = true,
                BackgroundColor = Colors.ControlsBackgroundColor(),
                AutomationId = "CheckBox_Favorites_Extension"
            };
            _flagCheckBox.SelectionChanged += FlagCheckBoxOnSelectionChanged;

            Children.Add(_flagCheckBox);

            _flagLabel = new ExtendedLabel
            {
                Text = "DocumentationSection_SelectFlagged".Localize(),
                FontStyle = FontStyleProvider.FSListViewItemSubtitle,
                AutomationId = "Label_SelectFlagged"
            };
            Children.Add(_flagLabel);

            // CATEGORY
            _categoryLabel = new ExtendedLabel
            {
                Text = "DocumentationSection_Document_Kind".Localize(),
                FontStyle = FontStyleProvider.FSListViewItemSubtitle,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.SingleLineClip,
            };
            Children.Add(_categoryLabel);

            _categoryPicker = new CustomConnectPicker
            {
                HintText = "DocumentationSection_Select_Document_Kind".Localize(),
                AutomationId = "Picker_Select_Document_Kind"
            };
            Children.Add(_categoryPicker);

            // FORMAT
            _formatLabel = new ExtendedLabel
            {
                Text = "DocumentationSection_Document_Format".Localize(),
                FontStyle = FontStyleProvider.FSListViewItemSubtitle,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.SingleLineClip,
            };
            Children.Add(_formatLabel);

            _formatPicker = new CustomConnectPicker
            {
                HintText = "DocumentationSection_Select_Format".Localize(),
                AutomationId = "Picker_Select_Format"
            };
            Children.Add(_formatPicker);

            // LANGUAGE
            _languageLabel = new ExtendedLabel
            {
                Text = "FullTextSearch_Language".Localize(),
                FontStyle = FontStyleProvider.FSListViewItemSubtitle,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.SingleLineClip,
            };
            Children.Add(_languageLabel);

            _languagePicker = new CustomConnectPicker
            {
                HintText = "FullTextSearch_Select_Language".Localize(),
                DisableRemoveSelectionButton = true,
                AutomationId = "Picker_Select_Language"
            };
            // The language and internal handlers are attached here, once, while the kind and
            // format handlers are attached in OnBindingContextChanged.
            _languagePicker.OnSelectedIndexChanged += LanguagePickerOnOnSelectedIndexChanged;
            Children.Add(_languagePicker);

            // INTERNAL
            _internalPickerLabel = new ExtendedLabel
            {
                Text = "DocumentationSection_Select_Internal".Localize(),
                FontStyle = FontStyleProvider.FSListViewItemSubtitle,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.SingleLineClip
            };
            Children.Add(_internalPickerLabel);

            _internalPicker = new CustomConnectPicker
            {
                HintText = "DocumentationSection_Select_Internal".Localize(),
                AutomationId = "Picker_Select_Internal"
            };
            _internalPicker.OnSelectedIndexChanged += InternalPickerOnOnSelectedIndexChanged;
            Children.Add(_internalPicker);
        }

        /// <summary>
        /// Refreshes Reset's enabled state, then runs the favorite filter command with a null
        /// argument. The view model is therefore told that the box changed but not what its new
        /// value is.
        /// </summary>
        private void FavoriteCheckBoxOnSelectionChanged(object sender, bool e)
        {
            _resetSelectionButton.Command?.ChangeCanExecute();
            _context?.FavoriteFilterCommand?.Execute(null);
        }

        /// <summary>
        /// Same steps as the favorite box, for the flagged filter command.
        /// </summary>
        private void FlagCheckBoxOnSelectionChanged(object sender, bool e)
        {
            _resetSelectionButton.Command?.ChangeCanExecute();
            _context?.FlagFilterCommand?.Execute(null);
        }

        /// <summary>
        /// Only the controls are reset here; the view model's indices and the search are not
        /// touched directly and follow through whatever change events these assignments raise.
        /// Language goes back to _defaultLanguageIndex rather than being cleared to -1.
        /// </summary>
        private void ResetSelectionAction()
        {
            _languagePicker.SelectedIndex = _defaultLanguageIndex;
            _formatPicker?.RemoveSelection();
            _categoryPicker?.RemoveSelection();
            _internalPicker?.RemoveSelection();
            _favoriteCheckBox.Selected = false;
            _flagCheckBox.Selected = false;
        }

        /// <summary>
        /// Pattern shared by the picker handlers: refresh Reset's enabled state, store the picker's
        /// index in the view model, then rerun the search. The search runs only when ExecuteSearch
        /// is a DelegateCommand.
        /// </summary>
        private void FormatPickerOnOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            _resetSelectionButton.Command?.ChangeCanExecute();
            if (sender is SimplePicker picker && _context != null)
            {
                _context.ExtensionFilterSelectedIndex = picker.SelectedIndex;
                (_context.ExecuteSearch as DelegateCommand)?.Execute(null);
            }
        }

        private void CategoryPickerOnOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            _resetSelectionButton.Command?.ChangeCanExecute();
            if (sender is SimplePicker picker && _context != null)
            {
                _context.CategoryFilterSelectedIndex = picker.SelectedIndex;
                (_context.ExecuteSearch as DelegateCommand)?.Execute(null);
            }
        }

        /// <summary>
        /// Unlike the other picker handlers, this one skips storing the index and searching when
        /// the view model already holds that index. The handler is attached from construction, so
        /// restoring the stored index in OnBindingContextChanged or SetFiltersSource starts no
        /// search even if it raises the event.
        /// </summary>
        private void LanguagePickerOnOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            _resetSelectionButton.Command?.ChangeCanExecute();
            if (sender is SimplePicker picker && _context != null && _context.LanguageFilterSelectedIndex != picker.SelectedIndex)
            {
                _context.LanguageFilterSelectedIndex = picker.SelectedIndex;
                (_context.ExecuteSearch as DelegateCommand)?.Execute(null);
            }
        }

        /// <summary>
        /// Index 0 is the internal entry and 1 the external one, matching the fixed list built in
        /// SetFiltersSource; -1 is the cleared state.
        /// </summary>
        private void InternalPickerOnOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            _resetSelectionButton.Command?.ChangeCanExecute();
            if (sender is SimplePicker picker && _context != null)
            {
                _context.InternalFilterSelectedIndex = picker.SelectedIndex;
                (_context.ExecuteSearch as DelegateCommand)?.Execute(null);
            }
        }

        /// <summary>
        /// Sets the available filters.
        /// </summary>
        /// <param name="categories">The categories.</param>
        /// <param name="formats">The formats.</param>
        /// <param name="availableLanguages"></param>
        public void SetFiltersSource(IEnumerable<string> categories,
                                     IEnumerable<string> formats,
                                     IEnumerable<string> availableLanguages)
        {
           
            // Each source is copied into a new list, so later changes to the passed sequences do
            // not reach the pickers.
            _categoryPicker.ItemsSource = categories.ToList();
            _formatPicker.ItemsSource = formats.ToList();
            _languagePicker.ItemsSource = availableLanguages.ToList();
            // The internal picker always gets two fixed, localized entries, independent of the
            // arguments.
            _internalPicker.ItemsSource = new List<string> { "Document_Internal".Localize(), "Document_External".Localize() };

            // After its items are replaced, the language selection is restored from the view
            // model. With no view model bound, the selection becomes -1.
            _languagePicker.SelectedIndex = _context?.LanguageFilterSelectedIndex ?? -1;

            // Reset's enabled state is refreshed because the selections may have just changed.
            _resetSelectionButton?.Command.ChangeCanExecute();
        }

        /// <inheritdoc />
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // A 15-unit margin applies on each side. For a width of 300, contentWidth is 270.
            int padding = 15;
            double contentWidth = width - 2 * padding;

            // Every child is measured whether or not shouldLayout is set, so the measure pass and
            // the layout pass reach the same y and return the same height.
            var titleLabelSize = _titleLabel.Measure(contentWidth, double.PositiveInfinity).Request;
            var resetSelectionButtonSize = _resetSelectionButton.Measure(width, double.PositiveInfinity).Request;
            var deselectSelectionButtonSize = _deselectFlagButton.Measure(contentWidth, double.PositiveInfinity).Request;

            int titleMargin = padding;

            if (shouldLayout)
            {
                _titleLabel.Layout(GetBounds(padding, titleMargin, titleLabelSize.Width,
                    titleLabelSize.Height));
                // Reset sits at the right margin, and Remove sits to its left with a 15-unit gap.
                // For example, a width of 300 with both buttons 50 wide puts Reset at x 235 and
                // Remove at x 170.
                _resetSelectionButton.Layout(GetBounds(width - padding - resetSelectionButtonSize.Width, padding,
                    resetSelectionButtonSize.Width, resetSelectionButtonSize.Height));
                _deselectFlagButton.Layout(GetBounds(width - padding - resetSelectionButtonSize.Width - padding - deselectSelectionButtonSize.Width, padding,
                    deselectSelectionButtonSize.Width, deselectSelectionButtonSize.Height));
            }

            // Rows start below the title, with 15 units above it and 30 below it. A title 20 high
            // gives y = 65.
            double y = 3 * titleMargin + titleLabelSize.Height;

            var checkBoxesSize = _flagCheckBox.GoodMeasure(width, Double.PositiveInfinity, MeasureConstraint.Width);
            var flagLabelSize = _flagLabel.Measure(width - 2 * padding - checkBoxesSize.Width, double.PositiveInfinity).Request;
            // Both checkbox rows use one row height: the taller of the checkbox and title heights,
            // each plus 2 * StandardSpace. labelCorrection then centres the label in that row; for
            // example, a row of 40 and a label of 18 give 11.
            double lineH = Math.Max(2 * AppConstants.StandardSpace + checkBoxesSize.Height, 2 * AppConstants.StandardSpace + titleLabelSize.Height);
            double labelCorrection = (lineH - flagLabelSize.Height) / 2;

            if (shouldLayout)
            {
                _flagLabel.Layout(GetBounds(padding, y + labelCorrection,
                    flagLabelSize.Width, flagLabelSize.Height));
                // The checkbox is right-aligned at the margin and centred vertically in the row.
                _flagCheckBox.Layout(GetBounds(width - padding - checkBoxesSize.Width,
                    y + (lineH - checkBoxesSize.Height)/2,
                    checkBoxesSize.Width, checkBoxesSize.Height));
            }

            y += lineH;
            
            if (shouldLayout)
            {
                // In compact mode the favorite label and checkbox are drawn 2 * StandardSpace
                // lower. y still advances by the same lineH in both modes.
                if (AppConstants.IsCompact)
                {
                    var favoriteLabelSize = _favoriteLabel.Measure(width - 2 * padding - checkBoxesSize.Width, double.PositiveInfinity).Request;

                    _favoriteLabel.Layout(GetBounds(padding, y + labelCorrection + 2 * AppConstants.StandardSpace,
                    favoriteLabelSize.Width, favoriteLabelSize.Height));
                    _favoriteCheckBox.Layout(GetBounds(width - padding - checkBoxesSize.Width,
                        y + (lineH - checkBoxesSize.Height) / 2 + 2 * AppConstants.StandardSpace,
                        checkBoxesSize.Width, checkBoxesSize.Height));    
                }
                else
                {
                    var favoriteLabelSize = _favoriteLabel.Measure(width - 2 * padding - checkBoxesSize.Width, double.PositiveInfinity).Request;

                    _favoriteLabel.Layout(GetBounds(padding, y + labelCorrection,
                        favoriteLabelSize.Width, favoriteLabelSize.Height));
                    _favoriteCheckBox.Layout(GetBounds(width - padding - checkBoxesSize.Width,
                        y + (lineH - checkBoxesSize.Height) / 2,
                        checkBoxesSize.Width, checkBoxesSize.Height));
                }
            }

            // The gap before the pickers is 6 * StandardSpace on Android in compact mode and 2 *
            // StandardSpace otherwise.
            y += lineH + ((Device.RuntimePlatform == "Android" && AppConstants.IsCompact) ? 6 : 2) * AppConstants.StandardSpace;

            // Every picker is given the category picker's measured height, so all picker rows
            // share one height.
            var pickerSize = _categoryPicker.Measure(contentWidth, double.PositiveInfinity).Request;
            var categoryLabelSize = _categoryLabel.Measure(contentWidth, double.PositiveInfinity).Request;
            var formatLabelSize = _formatLabel.Measure(contentWidth, double.PositiveInfinity).Request;
            var languageLabelSize = _languageLabel.Measure(contentWidth, double.PositiveInfinity).Request;
            var internalLabelSize = _internalPickerLabel.Measure(contentWidth, double.PositiveInfinity).Request;

            if (shouldLayout)
            {
                // Each label is drawn 3 units above y, and y then moves past its height plus 3,
                // which leaves a 6-unit gap before the picker. For example, a label 16 high at y
                // 100 spans 97 to 113, and the picker starts at 119.
                _categoryLabel.Layout(GetBounds(padding, y - 3, categoryLabelSize.Width,
                    categoryLabelSize.Height));
            }

            y += categoryLabelSize.Height + 3;
            if (shouldLayout)
            {
                _categoryPicker.Layout(GetBounds(padding, y,
                    contentWidth, pickerSize.Height));
            }

            // Between picker blocks, y advances by the picker height plus 15.
            y += padding + pickerSize.Height;
            if (shouldLayout)
            {
                _formatLabel.Layout(GetBounds(padding, y - 3, formatLabelSize.Width,
                    formatLabelSize.Height));
            }

            y += formatLabelSize.Height + 3;
            if (shouldLayout)
            {
                _formatPicker.Layout(GetBounds(padding, y,
                    contentWidth, pickerSize.Height));
            }

            // The internal block takes space only for an internal user; when the flag is false,
            // its label and picker are not laid out here.
            if (_isInternalUserLoggedIn)
            {
                y += padding + pickerSize.Height;
                if (shouldLayout)
                {
                    _internalPickerLabel.Layout(GetBounds(padding, y - 3, internalLabelSize.Width,
                        internalLabelSize.Height));
                }

                y += formatLabelSize.Height + 3;
                if (shouldLayout)
                {
                    _internalPicker.Layout(GetBounds(padding, y,
                        contentWidth, pickerSize.Height));
                }
            }

            // This step is added after the format or internal picker, so the height includes 15
            // units below that block.
            y += padding + pickerSize.Height;

            // The language block is included only when the view model marked it visible at binding
            // time.
            if (_isLanguageFilterVisible)
            {
                if (shouldLayout)
                {
                    _languageLabel.Layout(GetBounds(padding, y - 3, languageLabelSize.Width,
                        languageLabelSize.Height));
                }

                y += languageLabelSize.Height + 3;
                if (shouldLayout)
                {
                    _languagePicker.Layout(GetBounds(padding, y,
                        contentWidth, pickerSize.Height));
                }

                y += padding + pickerSize.Height;
            }

            // Width is returned unchanged, and the height is the y reached after the last included
            // block.
            return new Size(width, y);
        }

        /// <inheritdoc />
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other BindingContext leaves _context null, and then the controls keep their
            // current selections and subscriptions.
            _context = BindingContext as BaseDocumentationSectionViewModel;
            if (_context != null)
            {
                // Removing each handler before adding it keeps a single subscription when the same
                // view model is bound again. The kind handler is attached before its index is
                // restored, so the restore can pass through it, store the same index back and run
                // a search.
                _categoryPicker.OnSelectedIndexChanged -= CategoryPickerOnOnSelectedIndexChanged;
                _categoryPicker.OnSelectedIndexChanged += CategoryPickerOnOnSelectedIndexChanged;
                _categoryPicker.SelectedIndex = _context.CategoryFilterSelectedIndex;

                // The format index is restored before its handler is attached, so this assignment
                // does not pass through FormatPickerOnOnSelectedIndexChanged.
                _formatPicker.SelectedIndex = _context.ExtensionFilterSelectedIndex;
                _formatPicker.OnSelectedIndexChanged -= FormatPickerOnOnSelectedIndexChanged;
                _formatPicker.OnSelectedIndexChanged += FormatPickerOnOnSelectedIndexChanged;
                _isLanguageFilterVisible = _context.LanguageFilterVisibility;
                _languagePicker.SelectedIndex = _context.LanguageFilterSelectedIndex;
                // The bound language index also becomes the default that Reset returns to and that
                // the Reset command compares against.
                _defaultLanguageIndex = _context.LanguageFilterSelectedIndex;

                // Lets the view model clear the flagged checkbox from its side.
                _context.UncheckFlaggedButton -= ContextOnUncheckFlaggedButton;
                _context.UncheckFlaggedButton += ContextOnUncheckFlaggedButton;
                _deselectFlagButton.Command = _context.DeselectFlagsCommand;

                // Removing before adding keeps these two handlers attached once as well.
                _context.ExtensionFilterListChanged -= ContextOnExtensionFilterListChanged;
                _context.ExtensionFilterListChanged += ContextOnExtensionFilterListChanged;
                _context.CategoryFilterListChanged -= ContextOnCategoryFilterListChanged;
                _context.CategoryFilterListChanged += ContextOnCategoryFilterListChanged;
                
                _isInternalUserLoggedIn = _context.IsInternalUserLoggedIn;
            }
        }

        /// <summary>
        /// The update is posted to the main thread, so the formats sequence is enumerated only when
        /// that action runs, not when the event is raised.
        /// </summary>
        private void ContextOnExtensionFilterListChanged(object o, IEnumerable<string> formats)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The handler is detached during the swap so that replacing the items and
                // restoring the stored index neither writes back into the view model nor starts a
                // search.
                _formatPicker.OnSelectedIndexChanged -= FormatPickerOnOnSelectedIndexChanged;
                var newFormats = formats.ToList();
                _formatPicker.ItemsSource = newFormats;
                _formatPicker.SelectedIndex = _context.ExtensionFilterSelectedIndex;
                // An empty format list disables the picker, and a non-empty list enables it again.
                _formatPicker.IsEnabled = newFormats.Any();
                _formatPicker.OnSelectedIndexChanged += FormatPickerOnOnSelectedIndexChanged;
            });
        }

        /// <summary>
        /// Same steps as the format list update, applied to the kind picker and the view model's
        /// CategoryFilterSelectedIndex.
        /// </summary>
        private void ContextOnCategoryFilterListChanged(object o, IEnumerable<string> category)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _categoryPicker.OnSelectedIndexChanged -= CategoryPickerOnOnSelectedIndexChanged;
                var newCategories = category.ToList();
                _categoryPicker.ItemsSource = newCategories;
                _categoryPicker.SelectedIndex = _context.CategoryFilterSelectedIndex;
                _categoryPicker.IsEnabled = newCategories.Any();
                _categoryPicker.OnSelectedIndexChanged += CategoryPickerOnOnSelectedIndexChanged;
            });
        }

        /// <summary>
        /// Only unchecks the box. If that raises the checkbox's SelectionChanged,
        /// FlagCheckBoxOnSelectionChanged then refreshes Reset and runs the flag filter command.
        /// </summary>
        private void ContextOnUncheckFlaggedButton(object o, EventArgs eventArgs)
        {
            _flagCheckBox.Selected = false;
        }
    }
}
