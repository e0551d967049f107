/*
 * Chooses list cell templates for search rows: SearchViewItem rows, including SearchMoreViewItem,
 * get the full-text cell and SearchGroupViewItem rows get the group header. Any other item gets no
 * template. Both templates are created once and reused for every row. SearchGroupViewItem carries
 * a group's engine, result count and id.
 */
using System;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Services.Search;
using Xamarin.Forms;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class SearchDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _searchViewCellHeader;
        private readonly DataTemplate _fullTextViewCell;

        public SearchDataTemplateSelector()
        {
            _searchViewCellHeader = new DataTemplate(typeof(FullTextSearchCellHeader));
            _fullTextViewCell = new DataTemplate(typeof(FullTextSearchCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is SearchViewItem)
            {
                return _fullTextViewCell;
            }
            if (item is SearchGroupViewItem)
            {
                return _searchViewCellHeader;
            }

            return null;
        }
    }

    public class SearchGroupViewItem: ContextMenuViewItem<FullTextSearchResultItem>
    {
        public SearchGroupViewItem(FullTextSearchResultItem item) : base(item) { }

        public ISearchEngine SearchEngine { get; set; }
        public virtual int? Count { get; set; }

        public bool CanSearchMore
        {
            get
            {
                // A null Count compares as false, so a group with an unknown or zero count cannot
                // search more, while a Count of 3 gives true.
                return Count > 0 ? true : false;
            }
        }

        public Guid Guid { get; set; }
    }
}
