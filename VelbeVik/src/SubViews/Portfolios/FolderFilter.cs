/*
 * Builds a two-tab filter panel: a categories tab showing a hierarchy filter, and a filters tab
 * showing an extension/format filter inside a scroll view, with a centered show-selected button at
 * the bottom and a rotated shadow strip along the left side. Pressing a tab calls
 * ButtonSelectSectionAction, which records the active tab, recolors both tab buttons, refreshes
 * their can-execute state and invalidates layout. LayoutChildren then uses that shared flag to
 * show exactly one of the two sections in the space between the tabs and the bottom button.
 */
using System.Collections.Generic;
using VelbeVik.Base.HierarchyFilter;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Portfolios
{
    public class FolderFilter : SimpleAbsolute
    {
        private readonly TileButton2 _categoriesButton;
        private readonly TileButton2 _filtersButton;
        private readonly ShadowFrame _shadowFrame;
        private readonly ScrollView _extensionScrollView;

        private readonly TileButton2 _showSelectedButton;

        /// <summary>
        /// True while the categories tab is active; read by both tab commands' can-execute checks
        /// and by LayoutChildren to choose the visible section.
        /// </summary>
        private bool _categoriesSectionSelected;

        public FolderFilter()
        {
            BackgroundColor = Colors.BackgroundColor();

            _filtersButton = new TileButton2
            {
                Text = "DocumentationSection_Filters".Localize(),
                Kind = TileButton2.TileButtonStyle.SimpleHover,
                Command = new DelegateCommand(() =>
                {
                    ButtonSelectSectionAction(false);
                }, () =>
                {
                    // Filters tab is enabled only from the categories tab, and only if the
                    // hierarchy section reports a selected item; the null fallback to true matters
                    // because the constructor calls ButtonSelectSectionAction before
                    // HierarchyFilterSection is created.
                    return _categoriesSectionSelected &&
                                (HierarchyFilterSection?.IsAnyItemSelected ?? true);
                }),
                AutomationId = "Button_DocumentationSection_Filters"
            };

            Children.Add(_filtersButton);

            _categoriesButton = new TileButton2
            {
                Text = "DocumentationSection_Categories".Localize(),
                Kind = TileButton2.TileButtonStyle.SimpleHover,
                Command = new DelegateCommand(() =>
                {
                    ButtonSelectSectionAction(true);
                }, () =>
                {
                    // Categories tab is disabled while it is already the active tab.
                    return !_categoriesSectionSelected;
                }),
                AutomationId = "Button_DocumentationSection_Categories"
            };

            Children.Add(_categoriesButton);

            // Starts on the categories tab; this runs before the sections exist, so the filters
            // check above sees a null HierarchyFilterSection.
            ButtonSelectSectionAction(true);

            HierarchyFilterSection = new HierarchyFilterSection();
            Children.Add(HierarchyFilterSection);

            // Only the extension section is wrapped in a scroll view; the right padding of 10
            // keeps its content clear of the visible scroll bar.
            _extensionScrollView = new PositionScrollView
            {
                HideScrollBar = false,
                Padding = new Thickness(0, 0, 10, 0)
            };
            Children.Add(_extensionScrollView);

            ExtensionFilterSection = new PortfolioExtensionFilterSection();
            _extensionScrollView.Content = ExtensionFilterSection;

            _showSelectedButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                HorizontalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSStandard,
                Text = "DocumentationSection_Show_Selected".Localize(),
                AutomationId = "Button_DocumentationSection_Show_Selected"
            };

            Children.Add(_showSelectedButton);

            // Rotated -90 and mirrored about X so that a horizontal shadow strip becomes a
            // vertical one; its size and position are set in LayoutChildren.
            _shadowFrame = new ShadowFrame
            {
                Rotation = -90.0,
                RotationX = 180.0
            };

            Children.Add(_shadowFrame);
        }

        public HierarchyFilterSection HierarchyFilterSection { get; }
        public PortfolioExtensionFilterSection ExtensionFilterSection { get; }

        /// <summary>
        /// Write-only: the command is passed straight to the bottom button and is not kept here.
        /// </summary>
        public DelegateCommand ShowSelectedFiltersCommand
        {
            set => _showSelectedButton.Command = value;
        }

        public DelegateCommand ClearFilterCommand
        {
            set => HierarchyFilterSection.ClearFilterCommand = value;
        }

        public void SetHierarchyFilterItems(IEnumerable<IHierarchyViewItem> viewItems)
        {
            HierarchyFilterSection.SetSource(viewItems);
        }

        public void SetExtensionFilterItems(IEnumerable<string> categories, IEnumerable<string> formats)
        {
            ExtensionFilterSection.SetFiltersSource(categories, formats);
        }

        public void RemoveFilterItems()
        {
            HierarchyFilterSection.RemoveFilterButtons();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Forwards this view's binding context to the hierarchy section explicitly after the
            // base handler; the extension section gets no such assignment here.
            HierarchyFilterSection.BindingContext = BindingContext;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // All children are laid out within the width left after the left safe-area inset.
            width -= SafeArea.Left;

            // Tabs split the row evenly: categories on the left half, filters on the right, each
            // one button tall.
            _categoriesButton.Layout(new Rectangle(0, 0, 0.5 * width, AppConstants.ButtonSize));
            _filtersButton.Layout(new Rectangle(0.5 * width, 0, 0.5 * width, AppConstants.ButtonSize));

            // Measured with unbounded height so its natural size fixes both the bottom button's
            // position and the height left for the active section.
            var size = _showSelectedButton.Measure(width, double.PositiveInfinity).Request;

            if (_categoriesSectionSelected)
            {
                _extensionScrollView.IsVisible = false;
                HierarchyFilterSection.IsVisible = true;
                // The active section fills from below the tabs down to the bottom button, minus a
                // standard space above and below that button and the bottom safe area; for example
                // with height 600, button size 50, button height 40, space 10 and no inset, it
                // gets 600-50-40-20 = 490.
                HierarchyFilterSection.Layout(new Rectangle(0, AppConstants.ButtonSize, width, height -
                                                                                                AppConstants
                                                                                                    .ButtonSize -
                                                                                                size.Height - 2 *
                                                                                                AppConstants
                                                                                                    .StandardSpace -
                                                                                                SafeArea.Bottom));
            }
            else
            {
                // Same area as the hierarchy section; visibility is switched here on every layout
                // rather than when the tab changes.
                _extensionScrollView.IsVisible = true;
                HierarchyFilterSection.IsVisible = false;
                _extensionScrollView.Layout(new Rectangle(0, AppConstants.ButtonSize, width, height -
                                                                                            AppConstants
                                                                                                .ButtonSize -
                                                                                            size.Height - 2 *
                                                                                            AppConstants
                                                                                                .StandardSpace -
                                                                                            SafeArea.Bottom));
            }

            // Horizontally centered and placed one standard space above the bottom safe area.
            _showSelectedButton.Layout(new Rectangle((width - size.Width) / 2,
                                                    height - AppConstants.StandardSpace - size.Height - SafeArea.Bottom,
                                                    size.Width, size.Height));
            // The frame is as long as the view is tall, so after rotation about its center it
            // spans the full height; its center lands at x = -2.5, placing the strip on the left
            // edge.
            _shadowFrame.Layout(new Rectangle(-0.5 * height - 2.5, 0.5 * height - 3, height, AppConstants.ShadowSize));
        }

        /// <summary>
        /// Argument true selects the categories tab and false the filters tab.
        /// </summary>
        private void ButtonSelectSectionAction(bool categoriesButtonActionPerformed)
        {
            _categoriesSectionSelected = categoriesButtonActionPerformed;
            // The active tab's button gets the normal controls color and the other tab's button
            // gets the disabled color.
            _filtersButton.BackgroundColor = categoriesButtonActionPerformed
                                                ? Colors.DisabledControlColor()
                                                : Colors.ControlsBackgroundColor();
            _categoriesButton.BackgroundColor = categoriesButtonActionPerformed
                                                ? Colors.ControlsBackgroundColor()
                                                : Colors.DisabledControlColor();
            // Both commands are refreshed because each can-execute check reads the flag just
            // changed.
            _categoriesButton.Command.ChangeCanExecute();
            _filtersButton.Command.ChangeCanExecute();

            // Forces LayoutChildren to run again so the matching section is shown.
            InvalidateLayout();
        }
    }
}
