/*
 * Shows a reset button and, below it, a scrolling stack of CategoryListItem rows built from
 * category contexts, and lays both out itself. SetCategoriesSource rebuilds the rows and asks for
 * a new layout. OnGoodLayout measures the reset button first and gives the list the height left
 * under it.
 */
using System.Collections.Generic;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentationSection
{
    /// <summary>
    /// Category side of the documentation filters: a reset button above a scrollable tree with one
    /// CategoryListItem per root category.
    /// </summary>
    public class CategoryFilterSection : EmptyTileButton
    {
        private readonly DocumentationButtonWithTextUnderneath _resetButton;
        private readonly StackLayout _itemsLayout;
        private readonly ScrollView _scrollView;

        public CategoryFilterSection()
        {
            _resetButton = new DocumentationButtonWithTextUnderneath
            {
                Text = "Reset".Localize(),
                Icon = SvgImageProvider.DocumentationSectionReset,
                AutomationId = "Button_Reset_Category"
            };
            Children.Add(_resetButton);

            _itemsLayout = new StackLayout { Spacing = 0 };
            _scrollView = new PositionScrollView { Content = _itemsLayout };
            Children.Add(_scrollView);
        }

        /// <summary>
        /// Used by rows whose context brings no search command of its own.
        /// </summary>
        public DelegateCommand SearchCommand { get; set; }

        /// <summary>
        /// The command is held by the reset button itself; this property only forwards to it.
        /// </summary>
        public DelegateCommand ResetFilterCommand
        {
            get => _resetButton.Command;
            set => _resetButton.Command = value;
        }

        public void SetCategoriesSource(IEnumerable<CategoryListItemContext> categories)
        {
            _itemsLayout.Children.Clear();
            foreach (var category in categories)
            {
                var item = new CategoryListItem { BindingContext = category };
                // A row that already has a search command keeps it. A row without one takes this
                // section's command as it is now, so setting SearchCommand after this call does
                // not reach rows already built.
                item.SearchCommand ??= SearchCommand;
                _itemsLayout.Children.Add(item);
            }

            // The rows have changed, so the section is marked for a new measure and layout.
            MakeDirty();
            InvalidateLayout();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var resetSize = _resetButton.Measure(width, double.PositiveInfinity).Request;
            // The list starts one standard space below the button, which itself sits one space
            // down. With a 40-high button and a space of 8, top is 56.
            var top = resetSize.Height + 2 * AppConstants.StandardSpace;
            // Unbounded height (measuring inside a pop-out) takes the whole list.
            var listHeight = double.IsPositiveInfinity(height)
                ? _itemsLayout.Measure(width, double.PositiveInfinity).Request.Height
                : height - top;

            if (shouldLayout)
            {
                // The button keeps one standard space from the right edge and from the top.
                _resetButton.Layout(GetBounds(width - resetSize.Width - AppConstants.StandardSpace, AppConstants.StandardSpace, resetSize.Width, resetSize.Height));
                _scrollView.Layout(GetBounds(0, top, width, listHeight));
            }

            // With a bounded height this equals the given height: height 500 and top 56 give a 444
            // list and 500 in all.
            return new Size(width, top + listHeight);
        }
    }
}
