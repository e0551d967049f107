/*
 * Displays grouped tool tiles in a grid whose column count follows the view's width. Binding sets
 * the grid's items source to the view model's ToolGroups, and LayoutChildren places the grid
 * inside the safe area.
 */
using System.Collections.Generic;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.Tools;
using VelbeVik.Services.Language;
using Xamarin.Forms;


namespace VelbeVik.SubViews.Tools
{
    public class MyToolsView : SafeAreaViewBase<MyToolsViewModel>
    {
        private readonly CollectionView _collectionView;

        /// <summary>
        /// The smallest width in device units that a column may have, which sets how many columns
        /// fit.
        /// </summary>
        private const int MinimumColumnWidth = 300;

        /// <summary>
        /// Starts at 1 to match the initial one-column layout.
        /// </summary>
        private int _currentCollectionViewSpan = 1;

        public MyToolsView()
        {
            AutomationId = "ToolsView";

            _collectionView = new CollectionView()
            {
                IsGrouped = true,
                SelectionMode = SelectionMode.None,
                GroupHeaderTemplate = new DataTemplate(typeof(ToolGroupHeader)),
                ItemTemplate = new DataTemplate(typeof(ToolItemTemplate)),
                ItemsLayout = new GridItemsLayout(1, ItemsLayoutOrientation.Vertical)
            };

            Content = _collectionView;
        }

        public override IEnumerable<string> Path => new[] { "Dashboard_Tools_Title".Localize() };

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (_collectionView != null)
            {
                // Integer division sets the columns, so a width of 950 gives 3 columns. Widths
                // under 300 give 0, and the current layout is kept.
                int numberOfColumns = (int)(width / MinimumColumnWidth);
                // A new GridItemsLayout is only created when the column count actually changes, so
                // resizing within the same count does not rebuild the layout.
                if (numberOfColumns > 0 && _currentCollectionViewSpan != numberOfColumns)
                {
                    _currentCollectionViewSpan = numberOfColumns;
                    _collectionView.ItemsLayout = new GridItemsLayout(numberOfColumns, ItemsLayoutOrientation.Vertical);
                }
            }
        }

        protected override void OnBindingChanged(MyToolsViewModel context)
        {
            if (context != null)
            {
                // A null context leaves the previous items source in place.
                _collectionView.ItemsSource = context.ToolGroups;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The grid is offset by the left and top safe-area insets and shrunk by the horizontal
            // margins and by the top plus bottom insets.
            _collectionView.Layout(new Rectangle(SafeArea.Left, SafeArea.Top, width - SafeArea.HorizontalMargins, height - (SafeArea.Top + SafeArea.Bottom)));
        }
    }
}
