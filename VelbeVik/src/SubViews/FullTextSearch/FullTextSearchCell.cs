/*
 * Wraps a FullTextSearchCellButton in a context-menu cell. Whenever the cell appears or its
 * binding context changes, it copies three things from the bound SearchViewItem onto that button:
 * the load-more command, the item's parent group as that command's parameter, and the load-more
 * visibility flag.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Services.Search;
using Xamarin.Forms;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class FullTextSearchCell : ContextMenuCell<FullTextSearchResultItem>
    {
        public FullTextSearchCell() : base(new FullTextSearchCellButton {BindingContext = null})
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindToContext();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindToContext();
        }

        private void BindToContext()
        {
            // A context that is null or not a SearchViewItem leaves whatever values the button
            // already holds.
            if (!(BindingContext is SearchViewItem searchViewItem))
                return;

            if (!(CellButton is FullTextSearchCellButton searchCellButton))
                return;

            searchCellButton.SearchMoreCommand = searchViewItem.SearchMoreCommand;
            searchCellButton.SearchMoreCommandParameter = searchViewItem.ParentGroup;
            searchCellButton.ShowLoadMoreButton = searchViewItem.ShowLoadMoreButton;
        }
    }
}
