/*
 * Builds the price-list screen from a title bar, keyword entry, two filter pickers, a filter
 * toggle, an Excel download button, the price list, a no-results message and a tax note. It binds
 * to a PriceListViewModel, writes picker indexes and the keyword into it, runs its SearchCommand
 * on each keyword change, and handles its PropertyChanged to refresh the list and picker items.
 * OnGoodLayout measures and, when shouldLayout is set, places the children in one pass, with a
 * compact arrangement on small screens. OnSizeAllocated reacts when the screen switches between
 * small and large.
 */
using System;
using System.ComponentModel;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.PriceList;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.PriceList
{
    public class PriceListContainer : TileButtonBase2
    {
        private readonly GoToButton _downloadExcelButton;
        private readonly SearchEntry _keyWordEntry;
        private readonly PositionListView _listView;
        private readonly ExtendedLabel _noResultsLabel;
        private readonly ExtendedLabel _noteExtendedLabel;
        private readonly GoToButton _showFiltersButton;
        private readonly ProductTitleBar _titleBar;
        protected CustomConnectPicker DiscountCodePicker;
        protected CustomConnectPicker ProductGroupPicker;
        /// <summary>
        /// The bound view model, kept so its PropertyChanged handler can be removed when the
        /// binding context changes.
        /// </summary>
        private PriceListViewModel _context;
        /// <summary>
        /// Whether the keyword entry and pickers are shown; it starts false, so the toggle first
        /// carries the show-advanced text and down icon.
        /// </summary>
        private bool _filtersVisible;
        /// <summary>
        /// Screen class seen at the previous size allocation, so OnSizeAllocated acts only when
        /// IsSmallScreen changes.
        /// </summary>
        private bool _wasSmallScreen;

        public PriceListContainer()
        {
            BackgroundColor = Colors.BackgroundColor();

            _titleBar = new ProductTitleBar(true)
            {
                TopSpacing = () => 2 * AppConstants.StandardSpace,
                SubtitleFontStyle = FontStyleProvider.FSLarger,
                BottomSpacing = () => 0,
                Margin = () => AppConstants.ContentMargin,
                Title = "PriceList_Title".Localize()
            };
            Children.Add(_titleBar);

            _showFiltersButton = new GoToButton
            {
                WrapText = true,
                Text = _filtersVisible
                    ? "SubProductFilter_HideAdvanced".Localize()
                    : "SubProductFilter_ShowAdvanced".Localize(),
                Command = new DelegateCommand(ToggleFiltersVisibility),
                Icon = SvgImageProvider.ExpandDownIconRed,
                IsRecycleElement = true
            };
            Children.Add(_showFiltersButton);

            _downloadExcelButton = new GoToButton
            {
                WrapText = true,
                Text = "DowloadPriceListExcel".Localize(),
                Command = new DelegateCommand(DownloadPriceListExcel),
                Icon = SvgImageProvider.DownloadIconSource,
                IsRecycleElement = true
            };
            Children.Add(_downloadExcelButton);


            _keyWordEntry = new SearchEntry
            {
                Placeholder = "SubProductFilter_KeyWord".Localize(),
                BackgroundColor = Colors.ControlsBackgroundColor(),
                IsIconVisible = true
            };
            Children.Add(_keyWordEntry);

            // Rows have uneven heights on every platform but UWP, each item is a PriceListCell,
            // and OnSizeAllocated removes or restores the header when the screen class changes.
            _listView = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                HasUnevenRows = Device.RuntimePlatform != Device.UWP,
                SelectionMode = ListViewSelectionMode.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemTemplate = new DataTemplate(typeof(PriceListCell)),
                Header = new PriceListHeader()
            };
            Children.Add(_listView);

            ProductGroupPicker =
                new CustomConnectPicker
                {
                    FontStyle = FontStyleProvider.FSStandardSingleLine,
                    HintText = "ProductGroup_Filter".Localize()
                };
            Children.Add(ProductGroupPicker);
            DiscountCodePicker =
                new CustomConnectPicker
                {
                    FontStyle = FontStyleProvider.FSStandardSingleLine,
                    HintText = "ProductDiscount_Filter".Localize()
                };
            Children.Add(DiscountCodePicker);

            _noteExtendedLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "PriceList_Note_AboutTax".Localize(),
                HorizontalTextAlignment = TextAlignment.Center
            };
            Children.Add(_noteExtendedLabel);

            _noResultsLabel = new ExtendedLabel
            {
                Text = "PriceList_NoResultsLabel".Localize(),
                FontStyle = FontStyleProvider.FSLarger,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };
            Children.Add(_noResultsLabel);

            // Picker changes reach the view model only while a PriceListViewModel is bound.
            ProductGroupPicker.OnSelectedIndexChanged += GroupPickerOnSelectedIndexChanged;
            DiscountCodePicker.OnSelectedIndexChanged += DiscountPickerOnSelectedIndexChanged;
        }

        protected override bool IsDrawable => false;

        /// <summary>
        /// Flips the filter flag, shows or hides the keyword entry and both pickers, swaps the
        /// toggle icon and text, then requests a new layout so OnGoodLayout adds or drops the
        /// filter rows on small screens.
        /// </summary>
        private void ToggleFiltersVisibility()
        {
            _filtersVisible = !_filtersVisible;
            _keyWordEntry.IsVisible = _filtersVisible;
            ProductGroupPicker.IsVisible = _filtersVisible;
            DiscountCodePicker.IsVisible = _filtersVisible;
            _showFiltersButton.Icon = _filtersVisible ? SvgImageProvider.ExpandUpIconRed : SvgImageProvider.ExpandDownIconRed;
            _showFiltersButton.Text = _filtersVisible ? "SubProductFilter_HideAdvanced".Localize() : "SubProductFilter_ShowAdvanced".Localize();
            this.InvalidateLayout();
            MakeDirty();
            ForceLayout();
        }

        /// <summary>
        /// Does nothing until a view model is bound; the download itself is left to its
        /// DownloadExcelCommand.
        /// </summary>
        private void DownloadPriceListExcel()
        {
            _context?.DownloadExcelCommand.Execute(null);
        }

        #region Picker

        /// <summary>
        /// Ignores senders that are not a SimplePicker and calls made before a view model is bound;
        /// otherwise copies the selected index into GroupPickerSelectedIndex.
        /// </summary>
        protected void GroupPickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (!(sender is SimplePicker groupPicker) || _context == null)
            {
                return;
            }

            _context.GroupPickerSelectedIndex = groupPicker.SelectedIndex;
        }

        /// <summary>
        /// Same guards as the group picker, copying the index into CodePickerSelectedIndex.
        /// </summary>
        protected void DiscountPickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (!(sender is SimplePicker discountPicker) || _context == null)
            {
                return;
            }

            _context.CodePickerSelectedIndex = discountPicker.SelectedIndex;
        }

        #endregion

        #region Layout

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Detach from the previous model first, so a replaced view model no longer updates
            // this control.
            if (_context != null)
            {
                _context.PropertyChanged -= OnPropertyChanged;
            }

            _context = BindingContext as PriceListViewModel;
            // A context of another type leaves the controls showing what the previous model
            // supplied, now without a subscription.
            if (_context == null)
            {
                return;
            }

            _listView.ItemsSource = _context.PriceListItems;
            // Exactly one of the list and the no-results label is visible, depending on whether
            // there is at least one item.
            _listView.IsVisible = _context.PriceListItems.Any();
            _noResultsLabel.IsVisible = !_context.PriceListItems.Any();
            // The Excel download is offered only when the model reports an internal user.
            _downloadExcelButton.IsVisible = _context.IsInternalUserLogged;
            ProductGroupPicker.ItemsSource = _context.GroupPickerItems;
            DiscountCodePicker.ItemsSource = _context.CodePickerItems;
            _context.PropertyChanged -= OnPropertyChanged;
            _context.PropertyChanged += OnPropertyChanged;
            // The entry outlives each binding, so removing the handler first keeps it attached
            // once rather than once per binding change.
            _keyWordEntry.TextChanged -= KeyWordEntryOnTextChanged;
            _keyWordEntry.TextChanged += KeyWordEntryOnTextChanged;
        }

        /// <summary>
        /// If the entry does not exist yet, only the screen class is recorded. Going from large to
        /// small shows the toggle, drops the list header and toggles the filters once, flipping
        /// whatever the flag holds; going back to large clears the flag before toggling, so the
        /// filters end up visible there while the toggle is hidden and a new header is set.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (_keyWordEntry == null)
            {
                _wasSmallScreen = AppConstants.IsSmallScreen;
            }
            else if (!_wasSmallScreen && AppConstants.IsSmallScreen)
            {
                _wasSmallScreen = true;
                _showFiltersButton.IsVisible = true;
                _listView.Header = null;
                ToggleFiltersVisibility();
            }
            else if (_wasSmallScreen && !AppConstants.IsSmallScreen)
            {
                _wasSmallScreen = false;
                _filtersVisible = false;
                _showFiltersButton.IsVisible = false;
                _listView.Header = new PriceListHeader();
                ToggleFiltersVisibility();
            }
        }


        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var yCoordinate = 0.0;
            // Content starts after the safe-area inset on the leading side, which is the right
            // inset in right-to-left layouts.
            var xCoordinate = AppConstants.IsRightToLeft ? SafeArea.Right : SafeArea.Left;
            var containerWidth = width - SafeArea.HorizontalMargins;

            var titleLabelSize = _titleBar.Measure(containerWidth, double.PositiveInfinity).Request;
            if (shouldLayout) _titleBar.Layout(GetBounds(xCoordinate, 0, titleLabelSize.Width, titleLabelSize.Height));

            yCoordinate += titleLabelSize.Height;

            var noteLabelSize = _noteExtendedLabel.MeasureText(containerWidth, double.PositiveInfinity);
            var inputSizeMax = _keyWordEntry.Measure(containerWidth, height).Request;
            var inputSizeValue = inputSizeMax;
            // Half the width inside the content margins: with width 400 and ContentMargin 16 it is
            // (400 - 32) / 2 = 184. It sizes both toggle-row buttons on small screens and the
            // keyword entry on large ones.
            var downloadExcelButtonWidth = (containerWidth - 2 * AppConstants.ContentMargin) / 2;

            var downloadExcelSpace = AppConstants.IsSmallScreen ? 0 : AppConstants.ContentMargin;

            // Picker width. Small screen with StandardSpace 8: (400 - 32 - 8) / 2 = 180, so the
            // pickers sit at 16 and 204 with an 8 gap. Large screen: (400 - 32 - 184) / 2 = 92, so
            // entry, group picker and discount picker fill 16 to 384 in one row.
            inputSizeValue.Width = AppConstants.IsSmallScreen
                ? (containerWidth - 2 * AppConstants.ContentMargin - AppConstants.StandardSpace) / 2
                : (containerWidth - 2 * AppConstants.ContentMargin - downloadExcelButtonWidth) / 2;

            if (AppConstants.IsSmallScreen)
            {
                // With filters shown, the keyword entry takes a full-width row and the two pickers
                // share the next row; with them hidden neither row takes height.
                if (_filtersVisible)
                {
                    if (shouldLayout)
                        _keyWordEntry.Layout(GetBounds(xCoordinate + AppConstants.ContentMargin, yCoordinate,
                            containerWidth - 2 * AppConstants.ContentMargin, inputSizeMax.Height));

                    yCoordinate += inputSizeMax.Height + AppConstants.StandardSpace;

                    if (shouldLayout)
                    {
                        ProductGroupPicker.Layout(GetBounds(xCoordinate + AppConstants.ContentMargin, yCoordinate,
                            inputSizeValue.Width,
                            inputSizeValue.Height));
                        DiscountCodePicker.Layout(GetBounds(xCoordinate + containerWidth - AppConstants.ContentMargin - inputSizeValue.Width, yCoordinate,
                            inputSizeValue.Width,
                            inputSizeValue.Height));
                    }
                    yCoordinate += inputSizeValue.Height + AppConstants.ContentMargin;
                }

                // The filter toggle and download button share one row at half width each; a hidden
                // download button gets an empty rectangle, and the row height comes from the
                // toggle alone.
                var showHideFilterSize = _showFiltersButton.Measure(downloadExcelButtonWidth, double.PositiveInfinity).Request;
                var downloadExcelSize = _downloadExcelButton.Measure(downloadExcelButtonWidth, double.PositiveInfinity).Request;

                if (shouldLayout)
                {
                    _showFiltersButton.Layout(GetBounds(xCoordinate + AppConstants.ContentMargin, yCoordinate,
                        showHideFilterSize.Width, showHideFilterSize.Height));
                    _downloadExcelButton.Layout(_downloadExcelButton.IsVisible
                        ? GetBounds(xCoordinate + containerWidth - AppConstants.ContentMargin - downloadExcelSize.Width,
                            yCoordinate,
                            downloadExcelSize.Width, downloadExcelSize.Height)
                        : GetBounds(0, 0, 0, 0));
                }

                yCoordinate += showHideFilterSize.Height + AppConstants.ContentMargin;
            }
            else
            {
                // On large screens the toggle is collapsed to an empty rectangle and the keyword
                // entry and pickers share one row at the entry's height, placed whether or not
                // they are visible.
                if (shouldLayout)
                {
                    _showFiltersButton.Layout(GetBounds(0, 0, 0, 0));
                    _keyWordEntry.Layout(GetBounds(xCoordinate + AppConstants.ContentMargin, yCoordinate,
                        downloadExcelButtonWidth,
                        inputSizeMax.Height));
                    ProductGroupPicker.Layout(GetBounds(xCoordinate + AppConstants.ContentMargin + downloadExcelButtonWidth, yCoordinate, inputSizeValue.Width,
                        inputSizeMax.Height));
                    DiscountCodePicker.Layout(GetBounds(xCoordinate + AppConstants.ContentMargin + downloadExcelButtonWidth + inputSizeValue.Width, yCoordinate, inputSizeValue.Width,
                        inputSizeMax.Height));
                }
                yCoordinate += inputSizeMax.Height + AppConstants.StandardSpace;

                // A visible download button gets its own right-aligned row measured at full width;
                // a hidden one gets an empty rectangle and adds no height.
                if (_downloadExcelButton.IsVisible)
                {
                    var downloadExcelButtonSize = _downloadExcelButton.Measure(containerWidth, double.PositiveInfinity).Request;
                    if (shouldLayout) _downloadExcelButton.Layout(GetBounds(xCoordinate + containerWidth - AppConstants.ContentMargin - downloadExcelButtonSize.Width,
                        yCoordinate,
                        downloadExcelButtonSize.Width, downloadExcelButtonSize.Height));
                    // This uses the size just measured, so the offset matches the current pass.
                    yCoordinate += downloadExcelButtonSize.Height + AppConstants.ContentMargin;
                }
                else if (shouldLayout)
                {
                    _downloadExcelButton.Layout(GetBounds(0, 0, 0, 0));
                }
            }

            // On large screens the list is inset by ContentMargin on both sides; on small screens
            // it spans the full container width.
            var contentSpaceLeftRight = AppConstants.IsSmallScreen ? 0 : 2 * AppConstants.ContentMargin;

            // The list takes whatever height remains after the rows above, the note and the top
            // and bottom safe-area insets.
            var listviewHeight = height - yCoordinate - noteLabelSize.Height -
                                 (SafeArea.Top + SafeArea.Bottom);
            if (shouldLayout)
                _listView.Layout(new Rectangle(xCoordinate + downloadExcelSpace, yCoordinate,
                    containerWidth - contentSpaceLeftRight, listviewHeight));

            // The no-results label is centred in the list area, ContentMargin below its top, where
            // it can stand in for the hidden list.
            var labelSizeRequest = _noResultsLabel.MeasureText(containerWidth, height);

            if (shouldLayout)
                _noResultsLabel.Layout(GetBounds(xCoordinate + (containerWidth - labelSizeRequest.Width) / 2,
                    yCoordinate + AppConstants.ContentMargin,
                    labelSizeRequest.Width, labelSizeRequest.Height));

            // The note goes below the list using the height just computed for it.
            yCoordinate += listviewHeight;
            if (shouldLayout)
                _noteExtendedLabel.Layout(GetBounds(xCoordinate, yCoordinate, noteLabelSize.Width,
                    noteLabelSize.Height));
            // The reported height equals the given height minus the note height and the top and
            // bottom insets, because the note's own height is not added after it is placed.
            return new Size(containerWidth + SafeArea.HorizontalMargins, yCoordinate);
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Reads the binding context directly, and every text change stores the keyword and runs
        /// SearchCommand at once.
        /// </summary>
        private void KeyWordEntryOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            if (!(BindingContext is PriceListViewModel context))
            {
                return;
            }

            context.KeyWord = _keyWordEntry.Text;
            context.SearchCommand.Execute(null);
        }

        private void OnPropertyChanged(object context, PropertyChangedEventArgs args)
        {
            // Property names other than these two are ignored.
            switch (args.PropertyName)
            {
                // Refreshes the list and the no-results label as OnBindingContextChanged does,
                // then relayouts; on iOS the list view also gets InvokeSizeChanged.
                case nameof(PriceListViewModel.PriceListItems):
                    _listView.ItemsSource = _context.PriceListItems;
                    _listView.IsVisible = _context.PriceListItems.Any();
                    _noResultsLabel.IsVisible = !_context.PriceListItems.Any();
                    this.InvalidateLayout();
                    MakeDirty();
                    ForceLayout();
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        _listView?.InvokeSizeChanged();
                    }
                
                    break;
                // A picker whose selected index is -1 gets the model's current items and is
                // enabled only when that list is non-null and non-empty; a picker with a selection
                // keeps its items and enabled state.
                case nameof(PriceListViewModel.SearchCommand):
                    if (_context.GroupPickerSelectedIndex == -1)
                    {
                        ProductGroupPicker.ItemsSource = _context.GroupPickerItems;
                        ProductGroupPicker.IsEnabled =
                            _context.GroupPickerItems != null && _context.GroupPickerItems.Any();
                    }

                    if (_context.CodePickerSelectedIndex == -1)
                    {                       
                        DiscountCodePicker.ItemsSource = _context.CodePickerItems;
                        DiscountCodePicker.IsEnabled =
                        _context.CodePickerItems != null &&
                                 _context.CodePickerItems.Any();
                    }
                    this.InvalidateLayout();
                    MakeDirty();
                    ForceLayout();
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        _listView?.InvokeSizeChanged();
                    }
                    break;
            }
        }

        #endregion
    }
}
