/*
 * A base view whose top bar starts with a sort button. The button opens a tray that holds a
 * sort-order selector, and choosing an order closes the tray. Subclasses can add or insert further
 * top-bar items, and the list is exposed read-only. When the binding context is an
 * ISortableViewModel, the button's visibility follows CanSort and the selector binds to that view
 * model. Any other context leaves both as they were.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.TopBar.TopBarDynamicItem;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Portfolios
{
    public abstract class SortableView<TViewModel> : SafeAreaViewBase<TViewModel>, ITopBarItemsSource
        where TViewModel : ViewModelBase
    {
        protected readonly TrayTopBarItem SortTopBarItem;
        protected readonly PortfolioSortOrderSelector SortOrderSelector;
        private readonly List<TopBarItem> _topBarItems;

        protected SortableView()
        {
           
            SortOrderSelector = new PortfolioSortOrderSelector {IsVisible = true};
            var sortButton = new IconButton
                             {
                                 Icon = Utilities.Image.SvgImageProvider.SortIconSource,
                                 BackgroundColor = Xamarin.Forms.Color.Transparent,
                                 AutomationId = "TopBar_SortButton"
                             };
            SortTopBarItem = new TrayTopBarItem(sortButton, SortOrderSelector);
            // Any selection closes the tray, so one pick ends the interaction.
            SortOrderSelector.ItemSelected += (s, e) => SortTopBarItem.CloseTray();
            _topBarItems = new List<TopBarItem>
                           {
                               SortTopBarItem
                           };
        }

        /// <summary>
        /// AsReadOnly wraps the live list, so later additions appear through the returned sequence.
        /// </summary>
        public IEnumerable<TopBarItem> TopBarItems => _topBarItems.AsReadOnly();

        public void AddTopBarItem(TopBarItem item)
        {
            // Only this overload rejects duplicates; the range and insert overloads add whatever
            // they receive.
            if (item != null && !_topBarItems.Contains(item))
                _topBarItems.Add(item);
        }

        public void ClearTopBarItems()
        {
            // This removes the sort item as well.
            _topBarItems?.Clear();
        }

        public void AddTopBarItem(IEnumerable<TopBarItem> items)
        {
            if (items != null)
                _topBarItems.AddRange(items);
        }

        public void InsertTopBarItem(int position, TopBarItem item)
        {
            // Position follows List.Insert: it must be between 0 and Count, or
            // ArgumentOutOfRangeException is thrown.
            if (item != null)
                _topBarItems.Insert(position, item);
        }

        public void InsertTopBarItem(int position, IEnumerable<TopBarItem> items)
        {
            if (items != null)
                _topBarItems.InsertRange(position, items);
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A non-sortable context returns early, leaving the sort button's visibility and the
            // selector's context unchanged.
            if (!(BindingContext is ISortableViewModel viewModel)) return;
            SortTopBarItem.IsVisible = viewModel.CanSort;
            SortOrderSelector.BindingContext = viewModel;
        }
    }
}
