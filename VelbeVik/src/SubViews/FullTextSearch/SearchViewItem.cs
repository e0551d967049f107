/*
 * Wraps one full-text search result for a context-menu list row, adding its parent group, a
 * load-more flag and a search-more command.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Services.Search;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class SearchViewItem : ContextMenuViewItem<FullTextSearchResultItem>
    {
        public SearchViewItem(FullTextSearchResultItem item) : base(item)
        {
        }

        public SearchGroupViewItem ParentGroup { get; set; }

        public virtual bool ShowLoadMoreButton { get; set; }

        public DelegateCommand SearchMoreCommand { get; set; }
    }
}
