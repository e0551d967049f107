/*
 * A search row that also stores its position, which the show-more view compares with its paging
 * threshold.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Services.Search;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class SearchMoreViewItem : SearchViewItem
    {
        public SearchMoreViewItem(FullTextSearchResultItem item) : base(item) { }

        public int Index { get; set; }
    }
}
