/*
 * Builds and lays out the price list screen: title, keyword search, product group and discount
 * code pickers, an optional Excel download button, a column header, the item list and a tax note.
 * User input is pushed into the bound PriceListViewModel, and the view listens to its
 * PropertyChanged to swap the list source and refresh the pickers. LayoutChildren places every
 * control by hand from top to bottom, giving the list the leftover height. On small screens the
 * filters collapse behind a toggle button.
 */
using System;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using Xamarin.Forms;

namespace VelbeVik.SubViews.PriceList
{
    public class PriceListView : SafeAreaViewBase<PriceListViewModel>
    {
        private SimpleAbsolute _mainLayout;
        private GoToButton _downloadExcelButton;

       
        private SearchEntry _keyWordEntry;
        private CollectionView _listView;
        protected CustomConnectPicker DiscountCodePicker;
        private ExtendedLabel _noteExtendedLabel;
        protected CustomConnectPicker ProductGroupPicker;
        private GoToButton _showFiltersButton;
        private ProductTitleBar _titleBar;

        private PriceListHeader _priceListHeader;

        /// <summary>
        /// Active view model.
        /// </summary>
        private PriceListViewModel _context;
        /// <summary>
        /// Indicate wheither collapsable section for sub productfilter is expanded.
        /// </summary>
        private bool _filtersVisible;

        /// <summary>
        /// Indicates if widht of the screen is small.
        /// </summary>
        private bool _wasSmallScreen;

        /// <summary>
        /// Creates each control once and adds it to the absolute layout; positions are set only in
        /// LayoutChildren. Data sources are attached later in OnBindingContextChanged.
        /// </summary>
        protected override void Prefill()
        {
            _mainLayout = new SimpleAbsolute { BackgroundColor = Colors.BackgroundColor() };

            _titleBar = new ProductTitleBar(true)
            {
                TopSpacing = () => 2 * AppConstants.StandardSpace,
                SubtitleFontStyle = FontStyleProvider.FSLarger,
                BottomSpacing = () => 0,
                Margin = () => AppConstants.ContentMargin,
                Title = "PriceList_Title".Localize()
            };
            _mainLayout.Children.Add(_titleBar);

            _showFiltersButton = new GoToButton()
            {
                WrapText = true,
                Text = _filtersVisible? "SubProductFilter_HideAdvanced".Localize() : "SubProductFilter_ShowAdvanced".Localize(),
                Command = new DelegateCommand(ToggleFiltersVisibility),
                Icon = SvgImageProvider.ExpandDownIconRed,
                IsRecycleElement = true
            };
            _mainLayout.Children.Add(_showFiltersButton);

            _downloadExcelButton = new GoToButton()
            {
                WrapText = true,
                Text = "DowloadPriceListExcel".Localize(),
                Command = new DelegateCommand(DownloadPriceListExcel),
                Icon = SvgImageProvider.DownloadIconSource,
                IsRecycleElement = true
            };
            _mainLayout.Children.Add(_downloadExcelButton);

            _keyWordEntry = new SearchEntry
            {
                 Placeholder = "SubProductFilter_KeyWord".Localize(),
                 BackgroundColor = Colors.ControlsBackgroundColor(),
                 IsIconVisible = true
            };
            _mainLayout.Children.Add(_keyWordEntry);

            _listView = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                ItemTemplate = new DataTemplate(typeof(PriceListCellButton)),

                ItemsLayout = 
                    new LinearItemsLayout(ItemsLayoutOrientation.Vertical),
                
                EmptyView = "PriceList_NoResultsLabel".Localize()
            };

            _priceListHeader = new PriceListHeader();
            _mainLayout.Children.Add(_listView); //add list before header for message above list
            _mainLayout.Children.Add(_priceListHeader);
            ProductGroupPicker = new CustomConnectPicker
            {
                FontStyle = FontStyleProvider.FSStandardSingleLine,
                HintText = "ProductGroup_Filter".Localize()
            };
            _mainLayout.Children.Add(ProductGroupPicker);

            DiscountCodePicker = new CustomConnectPicker
            {
                FontStyle = FontStyleProvider.FSStandardSingleLine,
                HintText = "ProductDiscount_Filter".Localize()
            };
            _mainLayout.Children.Add(DiscountCodePicker);

            _noteExtendedLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "PriceList_Note_AboutTax".Localize(),
                HorizontalTextAlignment = TextAlignment.Center
            };
            _mainLayout.Children.Add(_noteExtendedLabel);

            // Picker changes are forwarded to the view model's selected-index properties, which
            // refilter the list.
            ProductGroupPicker.OnSelectedIndexChanged += GroupPickerOnSelectedIndexChanged;
            DiscountCodePicker.OnSelectedIndexChanged += DiscountPickerOnSelectedIndexChanged;

            Content = _mainLayout;
        }

        /// <summary>
        /// Runs when a view model is bound: wires the list, pickers and download button visibility
        /// to it and subscribes to its changes. A context that is not a PriceListViewModel stops
        /// here with _context null, which the event handlers check.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _context = BindingContext as PriceListViewModel;
            if (_context == null)
            {
                return;
            }

            _listView.ItemsSource = _context.PriceListItems;

            // Excel download is offered only when the view model reports a logged-in user.
            _downloadExcelButton.IsVisible = _context.IsInternalUserLogged;

            ProductGroupPicker.ItemsSource = _context.GroupPickerItems;
            DiscountCodePicker.ItemsSource = _context.CodePickerItems;

            _context.PropertyChanged += OnPropertyChanged;

            // Removing before adding keeps a single handler if the binding context changes more
            // than once.
            _keyWordEntry.TextChanged -= KeyWordEntryOnTextChanged;
            _keyWordEntry.TextChanged += KeyWordEntryOnTextChanged;
        }

        /// <summary>
        /// Flips _filtersVisible and shows or hides the keyword entry and both pickers together,
        /// updating the button icon and text to match; the forced layout reruns LayoutChildren so
        /// the space is redistributed to the list.
        /// </summary>
        private void ToggleFiltersVisibility()
        {
            _filtersVisible = !_filtersVisible;
            _keyWordEntry.IsVisible = _filtersVisible;
            ProductGroupPicker.IsVisible = _filtersVisible;
            DiscountCodePicker.IsVisible = _filtersVisible;
            _showFiltersButton.Icon = _filtersVisible? SvgImageProvider.ExpandUpIconRed: SvgImageProvider.ExpandDownIconRed;
            _showFiltersButton.Text = _filtersVisible? "SubProductFilter_HideAdvanced".Localize() : "SubProductFilter_ShowAdvanced".Localize();
            this.InvalidateLayout();
            this.ForceLayout();
        }

        private void DownloadPriceListExcel()
        {
            // Does nothing before a view model is bound.
            _context?.DownloadExcelCommand.Execute(null);
        }

       
        /// <summary>
        /// Copies the picker's index to the view model; the setter ignores an unchanged value and
        /// otherwise calls FilterList.
        /// </summary>
        protected void GroupPickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            SimplePicker picker = sender as SimplePicker;
            if (picker == null || _context == null)
            {
                return;
            }

            _context.GroupPickerSelectedIndex = picker.SelectedIndex;
        }

        /// <summary>
        /// Same as the group handler, for the discount code picker.
        /// </summary>
        protected void DiscountPickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            SimplePicker picker = sender as SimplePicker;
            if (picker == null || _context == null)
            {
                return;
            }

            _context.CodePickerSelectedIndex = picker.SelectedIndex;
        }

        /// <summary>
        /// Reacts only to transitions of AppConstants.IsSmallScreen, tracked in _wasSmallScreen;
        /// before Prefill has created the controls it just records the current value. Entering
        /// small mode shows the toggle button and flips the filters. Example: wide screen with
        /// filters shown, then small: the toggle turns _filtersVisible from true to false, so the
        /// filters collapse behind the button.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (_keyWordEntry != null)
            {
                if (!_wasSmallScreen && AppConstants.IsSmallScreen)
                {
                    _wasSmallScreen = true;
                    _showFiltersButton.IsVisible = true;
                    ToggleFiltersVisibility();
                }
                else if (_wasSmallScreen && !AppConstants.IsSmallScreen)
                {
                    _wasSmallScreen = false;
                    // Reset first so the following toggle always ends with the filters shown on a
                    // wide screen.
                    _filtersVisible = false;
                    _showFiltersButton.IsVisible = false;
                    ToggleFiltersVisibility();
                }
            }
            else
            {
                _wasSmallScreen = AppConstants.IsSmallScreen;
            }

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// currentHeight is the running y offset as each row is placed. On wide screens content is
        /// inset by the safe area; on small screens it uses the full width.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _mainLayout.Layout(new Rectangle(0, 0, width, height));

            double currentHeight = 0;
            double currentX = AppConstants.IsSmallScreen ? 0 : SafeArea.Left;
            width -= AppConstants.IsSmallScreen ? 0 : SafeArea.HorizontalMargins;

            //title
            var titleSize = _titleBar.Measure(width, double.PositiveInfinity).Request;
            _titleBar.Layout(GetBounds(currentX, 0, titleSize.Width, titleSize.Height));
            currentHeight += titleSize.Height;
           
            //note label
            var noteLabelSize = _noteExtendedLabel.MeasureText(width, double.PositiveInfinity);
            var keyWordEntrySize = _keyWordEntry.Measure(width, height).Request;

            // Half the inner width. On wide screens the keyword entry takes this half and the two
            // pickers share the other half; on small screens the pickers split the inner width
            // less one StandardSpace gap. Example with width 400, ContentMargin 16, StandardSpace
            // 8: narrow width 184, wide picker width (400-32-184)/2 = 92, small picker width
            // (400-32-8)/2 = 180.
            var widthSubwidgetNarrow = (width - (2 * AppConstants.ContentMargin)) / 2; // width of key word entry
            keyWordEntrySize.Width = AppConstants.IsSmallScreen
                ? (width - (2 * AppConstants.ContentMargin) - AppConstants.StandardSpace) / 2
                : (width - (2 * AppConstants.ContentMargin) - widthSubwidgetNarrow) / 2;

            if (AppConstants.IsSmallScreen)
            {
                // Collapsed filters take no vertical space, so the toggle row sits directly under
                // the title.
                if (_filtersVisible)
                {
                    // The keyword entry gets a full row; the pickers share the next row, group at
                    // the left margin and discount code flush with the right margin.
                    _keyWordEntry.Layout(GetBounds(currentX + AppConstants.ContentMargin, currentHeight,
                        width - 2 * AppConstants.ContentMargin, keyWordEntrySize.Height));

                    currentHeight += keyWordEntrySize.Height + AppConstants.StandardSpace;
                    ProductGroupPicker.Layout(GetBounds(currentX + AppConstants.ContentMargin, currentHeight,
                        keyWordEntrySize.Width,
                        keyWordEntrySize.Height));
                    DiscountCodePicker.Layout(GetBounds(
                        currentX + width - AppConstants.ContentMargin - keyWordEntrySize.Width, currentHeight,
                        keyWordEntrySize.Width,
                        keyWordEntrySize.Height));
                    currentHeight += keyWordEntrySize.Height + AppConstants.ContentMargin;
                }

                //filters show button
                var buttonsSize = _showFiltersButton.Measure(widthSubwidgetNarrow, double.PositiveInfinity).Request;

                //dowload excel widget
                var downloadExcelSize = _downloadExcelButton.Measure(widthSubwidgetNarrow, double.PositiveInfinity).Request;
                
                _showFiltersButton.Layout(GetBounds(currentX + AppConstants.ContentMargin, currentHeight, buttonsSize.Width,
                    buttonsSize.Height));
                // A hidden download button gets zero bounds; the toggle button stays at the left
                // margin.
                _downloadExcelButton.Layout(_downloadExcelButton.IsVisible ?
                    GetBounds(currentX + width - AppConstants.ContentMargin - downloadExcelSize.Width,
                        currentHeight, downloadExcelSize.Width,
                        downloadExcelSize.Height)
                        : GetBounds(0,0,0,0));
                currentHeight += buttonsSize.Height + AppConstants.ContentMargin;
            }
            else
            {
                // The toggle button is not used on wide screens, so it gets zero bounds.
                _showFiltersButton.Layout(GetBounds(0, 0, 0, 0));
                // All three filters share one row: in the width-400 example they start at x 16,
                // 200 and 292, so the discount picker ends at 384, the right margin.
                _keyWordEntry.Layout(GetBounds(currentX + AppConstants.ContentMargin, currentHeight,
                    widthSubwidgetNarrow, keyWordEntrySize.Height));
                ProductGroupPicker.Layout(GetBounds(
                    currentX + AppConstants.ContentMargin + widthSubwidgetNarrow, currentHeight,
                    keyWordEntrySize.Width,
                    keyWordEntrySize.Height));
                DiscountCodePicker.Layout(GetBounds(
                    currentX + AppConstants.ContentMargin + widthSubwidgetNarrow + keyWordEntrySize.Width, currentHeight,
                    keyWordEntrySize.Width,
                    keyWordEntrySize.Height));
                currentHeight += keyWordEntrySize.Height + AppConstants.StandardSpace;
                // When shown, the download button sits on its own row aligned to the right margin.
                if (_downloadExcelButton.IsVisible)
                {
                    //dowload excel widget
                    var downloadExcelSize = _downloadExcelButton.Measure(width, double.PositiveInfinity).Request;
                    _downloadExcelButton.Layout(GetBounds(
                        currentX + width - AppConstants.ContentMargin - downloadExcelSize.Width,
                        currentHeight, downloadExcelSize.Width,
                        downloadExcelSize.Height));
                    currentHeight += _downloadExcelButton.Height + AppConstants.ContentMargin;
                }
                else
                {
                    _downloadExcelButton.Layout(GetBounds(0, 0, 0, 0));
                }
            }
            // The list gets whatever height remains after the rows above and the note label at the
            // bottom; the header height is subtracted next.
            var currentListHeight = height - currentHeight - noteLabelSize.Height;

            //listview header
            var priceListHeaderSize = _priceListHeader.Measure(width, height).Request;
            _priceListHeader.Layout(GetBounds(currentX + AppConstants.ContentMargin, currentHeight,
                width - 2 * AppConstants.ContentMargin, priceListHeaderSize.Height));
            currentHeight += priceListHeaderSize.Height;
            currentListHeight -= priceListHeaderSize.Height;

            // listview
            _listView.Layout(GetBounds(currentX + AppConstants.ContentMargin, currentHeight,
                width - (2 * AppConstants.ContentMargin), currentListHeight));
            // Uses the height just assigned, so the note label lands directly under the list.
            currentHeight += _listView.Height;

            //note label
            _noteExtendedLabel.Layout(GetBounds(currentX, currentHeight, noteLabelSize.Width, noteLabelSize.Height));
        }

        /// <summary>
        /// Each text change copies the entry text into KeyWord and runs SearchCommand, so filtering
        /// happens as the user types.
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

        /// <summary>
        /// PriceListItems replaces the list's source. The SearchCommand name is raised by
        /// FilterList as a cue that picker lists may have been rebuilt; only pickers with no
        /// selection (index -1) are refreshed, matching the view model, and a picker is disabled
        /// when its list is null or empty.
        /// </summary>
        private void OnPropertyChanged(object context, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "PriceListItems")
            {
                _listView.ItemsSource = _context.PriceListItems;
            }
            else if (args.PropertyName == "SearchCommand")
            {
                if (_context.GroupPickerSelectedIndex == -1)
                {
                    ProductGroupPicker.ItemsSource = _context.GroupPickerItems;
                    ProductGroupPicker.IsEnabled = _context.GroupPickerItems != null && _context.GroupPickerItems.Any();
                }
                if (_context.CodePickerSelectedIndex == -1)
                {
                    DiscountCodePicker.ItemsSource = _context.CodePickerItems;
                    DiscountCodePicker.IsEnabled = _context.CodePickerItems != null && _context.CodePickerItems.Any();
                }
                this.InvalidateLayout();
                this.ForceLayout();
            }
        }
    }
}
