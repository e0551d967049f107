/*
 * A filterable listing screen with a title bar, a top image, a toggle button that shows or hides
 * up to four filter pickers, and a list view filling the remaining height. Picker selections are
 * written into the bound WebinarsAndCaseStudyBaseViewModel, and its stored indices are pushed into
 * the pickers when the context changes. Subclasses supply the list template, the item source and
 * the picker contents. Each layout pass rereads the screen metrics and centres the pickers, the
 * button and the list within a column at most MaxPickersWidth wide.
 */
using System;
using System.ComponentModel;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.WebinarsAndCaseStudy;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using ListViewCachingStrategy = Xamarin.Forms.ListViewCachingStrategy;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Controls.WebinarsAndCaseStudy
{
    public class Container : TileButtonBase2
    {
        protected ProductTitleBar Header;
        protected CustomConnectPicker FirstPicker, SecondPicker, ThirdPicker, FourthPicker;
        protected ListView ListView;
        public FocalImageButton TopImage;

        /// <summary>
        /// Height limit passed when measuring TopImage.
        /// </summary>
        private const int TopImageHeight = 246;

        /// <summary>
        /// Widest that the picker row, the filter button column and the list may be; any extra
        /// width is split into equal side indents.
        /// </summary>
        private const int MaxPickersWidth = 1280;

        /// <summary>
        /// Screen metrics are cached here and refreshed at the start of each layout pass. The
        /// header's TopSpacing and Margin delegates read these fields, so they follow the latest
        /// pass.
        /// </summary>
        private double _contentMargin = AppConstants.ContentMargin;
        private bool _isPortrait = AppConstants.IsPortrait;
        private bool _isSmallScreen = AppConstants.ScreenWidth < 800;

        private WebinarsAndCaseStudyBaseViewModel _context;
        /// <summary>
        /// Starts false, so the pickers begin hidden and the button offers to show them.
        /// </summary>
        private bool _filtersVisible;

        private GoToButton _showFiltersButton;
        private double _standardSpace = AppConstants.StandardSpace;

        public Container()
        {
            ClearAllViews();
            InitializeElements();
        }

        protected override bool IsDrawable => true;

        private void InitializeElements()
        {
            Header = new ProductTitleBar(true)
            {
                TopSpacing = () => 2 * _standardSpace,
                SubtitleFontStyle = FontStyleProvider.FSLarger,
                BottomSpacing = () => 0,
                Margin = () => _isSmallScreen ? _standardSpace : _contentMargin
            };

            TopImage = new FocalImageButton {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                ScalingMode = ScalingModeKind.Fit
            };

            FirstPicker = new CustomConnectPicker {
                IsVisible = _filtersVisible
            };
            SecondPicker = new CustomConnectPicker {
                IsVisible = _filtersVisible
            };
            ThirdPicker = new CustomConnectPicker {
                IsVisible = _filtersVisible
            };
            FourthPicker = new CustomConnectPicker {
                IsVisible = _filtersVisible
            };

            // Separators are turned off, rows may differ in height, and row selection is disabled.
            ListView = new PositionListView(ListViewCachingStrategy.RecycleElementAndDataTemplate) {SeparatorVisibility = SeparatorVisibility.None};
            ListView.SeparatorColor = Color.Transparent;
            ListView.HasUnevenRows = true;
            ListView.SelectionMode = ListViewSelectionMode.None;

            // The button's text and icon mirror _filtersVisible and are switched together in
            // ToggleFiltersVisibility.
            _showFiltersButton = new GoToButton {
                Text = _filtersVisible
                    ? "SubProductFilter_HideAdvanced".Localize()
                    : "SubProductFilter_ShowAdvanced".Localize(),
                Command = new DelegateCommand(ToggleFiltersVisibility),
                Icon = SvgImageProvider.ExpandDownIconRed,
                IsRecycleElement = true
            };

            Children.Add(Header);
            Children.Add(ListView);
            Children.Add(FirstPicker);
            Children.Add(SecondPicker);
            Children.Add(ThirdPicker);
            Children.Add(FourthPicker);
            Children.Add(TopImage);
            Children.Add(_showFiltersButton);

            FirstPicker.OnSelectedIndexChanged += FirstPickerOnSelectedIndexChanged;
            SecondPicker.OnSelectedIndexChanged += SecondPickerOnSelectedIndexChanged;
            ThirdPicker.OnSelectedIndexChanged += ThirdPickerOnSelectedIndexChanged;
            FourthPicker.OnSelectedIndexChanged += FourthPickerOnSelectedIndexChanged;
        }

        /// <summary>
        /// Flips filter visibility, swaps the button icon and text to match, and marks the control
        /// dirty. The fourth picker is shown only when filters are on and the context reports it as
        /// visible.
        /// </summary>
        private void ToggleFiltersVisibility()
        {
            _filtersVisible = !_filtersVisible;
            _showFiltersButton.Icon = _filtersVisible
                ? SvgImageProvider.ExpandUpIconRed
                : SvgImageProvider.ExpandDownIconRed;
            FirstPicker.IsVisible = _filtersVisible;
            SecondPicker.IsVisible = _filtersVisible;
            ThirdPicker.IsVisible = _filtersVisible;
            FourthPicker.IsVisible = _filtersVisible && _context.FourthPickerIsVisible;
            _showFiltersButton.Text = _filtersVisible
                ? "SubProductFilter_HideAdvanced".Localize()
                : "SubProductFilter_ShowAdvanced".Localize();
            MakeDirty();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context that is not the expected view model leaves the pickers and the image
            // untouched, but _context becomes null, so the picker handlers stop writing.
            _context = BindingContext as WebinarsAndCaseStudyBaseViewModel;
            if (_context == null)
                return;

            TopImage.ImagePath = _context.TopImagePath;

            // Stored selections are copied into the pickers so the filters reflect the view
            // model's state.
            FirstPicker.SelectedIndex = _context.FirstPickerSelectedIndex;
            SecondPicker.SelectedIndex = _context.SecondPickerSelectedIndex;
            ThirdPicker.SelectedIndex = _context.ThirdPickerSelectedIndex;
            FourthPicker.SelectedIndex = _context.FourthPickerSelectedIndex;
        }

        /// <summary>
        /// Each picker handler writes its picker's index back to the matching view-model property.
        /// A sender that is not a SimplePicker, or a missing context, is ignored.
        /// </summary>
        protected void FirstPickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            var picker = sender as SimplePicker;
            if (picker == null || _context == null)
                return;

            _context.FirstPickerSelectedIndex = picker.SelectedIndex;
        }

        protected void SecondPickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            var picker = sender as SimplePicker;
            if (picker == null || _context == null)
                return;

            _context.SecondPickerSelectedIndex = picker.SelectedIndex;
        }

        protected void ThirdPickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            var picker = sender as SimplePicker;
            if (picker == null || _context == null)
                return;

            _context.ThirdPickerSelectedIndex = picker.SelectedIndex;
        }

        protected void FourthPickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            var picker = sender as SimplePicker;
            if (picker == null || _context == null)
                return;

            _context.FourthPickerSelectedIndex = picker.SelectedIndex;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            _isSmallScreen = _isSmallScreen = AppConstants.ScreenWidth < 800;
            _contentMargin = AppConstants.ContentMargin;
            _standardSpace = AppConstants.StandardSpace;
            _isPortrait = AppConstants.IsPortrait;

            double currentTranslationY = 0;

            //Set header sizes
            double availableWidth = width - 2 * (_isSmallScreen ? _standardSpace : _contentMargin);
            // The horizontal inset is the standard space on narrow screens (under 800 wide) and
            // the content margin otherwise, taken off both sides.
            var headerSize = Header.Measure(availableWidth, double.PositiveInfinity).Request;
            // Centres the header within MaxPickersWidth: with 1480 available, the indent is (1480
            // - 1280) / 2 = 100.
            var adaptiveIndent = availableWidth > MaxPickersWidth ? (availableWidth - MaxPickersWidth)/2: 0;
            if (shouldLayout)
                Header.Layout(GetBounds(adaptiveIndent, 0, headerSize.Width, headerSize.Height));
            currentTranslationY += headerSize.Height;

            SizeRequest topImageSize = TopImage.Measure(availableWidth, TopImageHeight);
            double topImageIndent = _isSmallScreen ? _standardSpace : _contentMargin;
            
            if (shouldLayout)
                TopImage.Layout(GetBounds(topImageIndent, currentTranslationY, topImageSize.Request.Width, topImageSize.Request.Height));

            // A standard space separates the image from the filter area.
            currentTranslationY += topImageSize.Request.Height + _standardSpace;

            // Pickers take vertical space only when shown; when hidden, only the spacing and the
            // button follow the image.
            if (_filtersVisible)
            {
                Point translationPoint = new Point(_isSmallScreen ? _standardSpace : _contentMargin, currentTranslationY);
                double availableWidthWithoutScreensBcgks = availableWidth;
                // Past MaxPickersWidth the picker row is capped and centred on the full width
                // instead of starting at the inset.
                if (availableWidthWithoutScreensBcgks > MaxPickersWidth)
                {
                    availableWidthWithoutScreensBcgks = MaxPickersWidth;
                    translationPoint.X = (width - availableWidthWithoutScreensBcgks) / 2;
                }
                // On small or portrait screens each picker spans the full width in a column.
                // Otherwise four pickers and three gaps share one row, for example (1280 - 3 * 10)
                // / 4 = 312.5 with a standard space of 10.
                double pickerWidth = _isSmallScreen || _isPortrait
                    ? availableWidth
                    : (availableWidthWithoutScreensBcgks - 3 * _standardSpace) / 4;

                // Only FirstPicker is measured, and its size is used for every picker.
                var measuredPicker = FirstPicker.Measure(pickerWidth, double.PositiveInfinity).Request;

                translationPoint = LayoutSinglePicker(FirstPicker, measuredPicker, pickerWidth,
                    translationPoint, shouldLayout);
                translationPoint = LayoutSinglePicker(SecondPicker, measuredPicker, pickerWidth,
                    translationPoint, shouldLayout);
                translationPoint = LayoutSinglePicker(ThirdPicker, measuredPicker, pickerWidth,
                    translationPoint, shouldLayout);
                if (_context.FourthPickerIsVisible)
                {
                    translationPoint = LayoutSinglePicker(FourthPicker, measuredPicker, pickerWidth,
                        translationPoint, shouldLayout);
                }

                // In column mode translationPoint.Y is already past the last picker. In row mode
                // it is still the row top, so the picker height is added.
                currentTranslationY = translationPoint.Y + (_isSmallScreen || _isPortrait ? 0 : measuredPicker.Height);
            }

            currentTranslationY += _standardSpace;

            {
                Size showFiltersButtonSize = _showFiltersButton.Measure(availableWidth, double.PositiveInfinity).Request;
                double showFiltersButtonIndent = _isSmallScreen ? _standardSpace : _contentMargin;
                if (availableWidth > MaxPickersWidth)
                {
                    showFiltersButtonIndent += (availableWidth - MaxPickersWidth) / 2;
                }
                
                if (shouldLayout)
                    _showFiltersButton.Layout(GetBounds(showFiltersButtonIndent,
                        currentTranslationY, showFiltersButtonSize.Width, showFiltersButtonSize.Height));

                currentTranslationY += showFiltersButtonSize.Height + _standardSpace;
            }
            
            double listViewIndent = _isSmallScreen ? _standardSpace : _contentMargin;
            double listViewWidth = width - listViewIndent + SafeArea.Left;
            // Above MaxPickersWidth the list is capped and centred; this test uses the full width
            // rather than availableWidth.
            if (width > MaxPickersWidth)
            {
                listViewIndent = (width - MaxPickersWidth) / 2;
                listViewWidth = MaxPickersWidth;
            }

            currentTranslationY += _contentMargin;
            // The list takes all the height left below the filters and the button, while the
            // returned height stops at the list's top.
            if (shouldLayout)
                ListView.Layout(new Rectangle(listViewIndent, currentTranslationY, listViewWidth, height - currentTranslationY));

            return new Size(width, currentTranslationY);
        }

        /// <summary>
        /// Places one picker at translationPoint and returns the next position. In column mode it
        /// moves down by the picker's laid-out height plus two standard spaces; in row mode it
        /// moves right by pickerWidth plus one standard space.
        /// </summary>
        private Point LayoutSinglePicker(CustomConnectPicker picker, Size pickerSize, double pickerWidth, Point translationPoint, bool shouldLayout)
        {
            if (shouldLayout)
                picker.Layout(GetBounds(translationPoint.X, translationPoint.Y, pickerSize.Width, pickerSize.Height));

            if (_isSmallScreen || _isPortrait)
            {
                translationPoint.Y += picker.Height + (2 * _standardSpace);
            }
            else
            {
                translationPoint.X += pickerWidth + _standardSpace;
            }

            return translationPoint;
        }
    }
}
