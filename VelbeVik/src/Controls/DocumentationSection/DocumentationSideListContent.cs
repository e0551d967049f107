/*
 * Contents of the side panel: two tab buttons that switch between the category filter section and
 * a scrollable extension filter section, a centred show-selected button at the bottom, and a
 * rotated shadow strip along the left edge. ButtonSelectSectionAction holds the selection state.
 * It recolours the tabs, updates which tab can execute and requests layout, and then
 * LayoutChildren shows one section and hides the other. The show-selected button's command is
 * supplied from outside through ShowSelectedFiltersCommand.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentationSection
{
    public class DocumentationSideListContent : SimpleAbsolute
    {
        private readonly TileButton2 _categoriesButton;
        private readonly TileButton2 _filtersButton;
        private readonly ShadowFrame _shadowFrame;
        private readonly TileButton2 _showSelectedButton;
        private readonly ScrollView _extensionScrollView;
        private bool _categoriesSectionSelected;

        public DocumentationSideListContent()
        {
            BackgroundColor = Colors.ControlsBackgroundColor();

            _filtersButton = new TileButton2
            {
                Text = "DocumentationSection_Filters".Localize(),
                Kind = TileButton2.TileButtonStyle.SimpleHover,
                Command = new DelegateCommand(() => ButtonSelectSectionAction(false), () => _categoriesSectionSelected),
                AutomationId = "Button_DocumentationSection_Filters"
            };

            Children.Add(_filtersButton);

            _categoriesButton = new TileButton2
            {
                Text = "DocumentationSection_Categories".Localize(),
                Kind = TileButton2.TileButtonStyle.SimpleHover,
                Command = new DelegateCommand(() => ButtonSelectSectionAction(true), () => !_categoriesSectionSelected),
                AutomationId = "Button_DocumentationSection_Categories"
            };

            // Both tab buttons have to exist before the default selection below, because that call
            // reads both of their commands.
            Children.Add(_categoriesButton);

            //Set Default state
            ButtonSelectSectionAction(true);

            CategoryFilterSection = new CategoryFilterSection();

            Children.Add(CategoryFilterSection);

            // Only the extension section is wrapped in a scroll view, with the scroll bar shown
            // and 10 units of right padding.
            _extensionScrollView = new PositionScrollView
            {
                HideScrollBar = false,
                Padding = new Thickness(0, 0, 10, 0)
            };

            Children.Add(_extensionScrollView);

            ExtensionFilterSection = new ExtensionFilterSection();

            _extensionScrollView.Content = ExtensionFilterSection;

            _showSelectedButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                HorizontalTextAlignment = TextAlignment.Center,
                FontStyle = Utilities.FontStyleProvider.FSStandard,
                Text = "DocumentationSection_Show_Selected".Localize(),
                AutomationId = "Button_DocumentationSection_Show_Selected",
            };

            Children.Add(_showSelectedButton);

            // Rotated by -90 degrees and mirrored about the X axis, so the horizontal shadow
            // becomes a vertical strip; LayoutChildren sets its placement.
            _shadowFrame = new ShadowFrame
            {
                Rotation = -90,
                RotationX = 180
            };

            Children.Add(_shadowFrame);
        }

        public CategoryFilterSection CategoryFilterSection { get; }

        public ExtensionFilterSection ExtensionFilterSection { get; }

        public DelegateCommand ShowSelectedFiltersCommand
        {
            set => _showSelectedButton.Command = value;
        }

        /// <summary>
        /// Called with true for the categories tab and false for the filters tab; the selected tab
        /// gets the normal background and the other tab gets the disabled color.
        /// </summary>
        private void ButtonSelectSectionAction(bool categoriesButtonActionPerformed)
        {
            _categoriesSectionSelected = categoriesButtonActionPerformed;

            _filtersButton.BackgroundColor = categoriesButtonActionPerformed ? Colors.DisabledControlColor() : Colors.ControlsBackgroundColor();
            _categoriesButton.BackgroundColor = categoriesButtonActionPerformed ? Colors.ControlsBackgroundColor() : Colors.DisabledControlColor();

            // Change can execute state for both buttons
            _categoriesButton.Command.ChangeCanExecute();
            _filtersButton.Command.ChangeCanExecute();

            // Requests layout so that LayoutChildren swaps the visible section.
            InvalidateLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // DocumentationSideList gives the panel the left safe-area inset as extra width, so
            // the children are laid out in the remaining width starting at x = 0.
            width -= SafeArea.Left;

            _categoriesButton.Layout(new Rectangle(0, 0, 0.5 * width, AppConstants.ButtonSize));
            _filtersButton.Layout(new Rectangle(0.5 * width, 0, 0.5 * width, AppConstants.ButtonSize));

            // Measured with unbounded height; its height decides how much space the section above
            // must leave at the bottom.
            var showButtonSize = _showSelectedButton.Measure(width, double.PositiveInfinity).Request;

            if (_categoriesSectionSelected)
            {
                _extensionScrollView.IsVisible = false;
                CategoryFilterSection.IsVisible = true;
                // Example: with height 600, button size 50, a show button 40 high, spacing 10 and
                // no bottom inset, the section gets 600 - 50 - 40 - 20 = 490.
                CategoryFilterSection.Layout(new Rectangle(0, AppConstants.ButtonSize, width, height - AppConstants.ButtonSize - showButtonSize.Height - AppConstants.StandardSpace * 2 - SafeArea.Bottom));
            }
            else
            {
                _extensionScrollView.IsVisible = true;
                CategoryFilterSection.IsVisible = false;
                _extensionScrollView.Layout(new Rectangle(0, AppConstants.ButtonSize, width, height - AppConstants.ButtonSize - showButtonSize.Height - AppConstants.StandardSpace * 2 - SafeArea.Bottom));
            }

            _showSelectedButton.Layout(new Rectangle((width - showButtonSize.Width) / 2,
                height - AppConstants.StandardSpace - showButtonSize.Height - SafeArea.Bottom,
                showButtonSize.Width,
                showButtonSize.Height));

            // A strip as long as the panel's height and as thick as the shadow, with its centre
            // 2.5 units left of the left edge. Rotating it about that centre turns it into a
            // vertical shadow running down the panel's left side.
            _shadowFrame.Layout(new Rectangle(-0.5 * height - 2.5, 0.5 * height - 3, height, AppConstants.ShadowSize));
        }
    }
}
