/*
 * Picks the cell layout for each row of an ad hoc event list from the row's HighlightItem type:
 * categories get the category cell and ordinary items get the list cell. Both templates are built
 * once in the constructor and shared by every row.
 */
using System;
using VelbeVik.SubViews.AdHocEvent.ViewModels;
using Xamarin.Forms;

namespace VelbeVik.Controls.AdHocEvent
{
    public class AdHocEventCellDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _highlightCategoryCell;
        private readonly DataTemplate _highlightListItemCell;

        public AdHocEventCellDataTemplateSelector()
        {
            _highlightCategoryCell = new DataTemplate(typeof(HighlightCategoryListCell));
            _highlightListItemCell = new DataTemplate(typeof(HighlightListCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var highlight = item as HighlightItem;
            // Rows whose data is not a HighlightItem get no template instead of raising an error.
            if(highlight == null)
            {
                return null;
            }

            switch(highlight.Type)
            {
                case HighlightItemType.Category:
                    return _highlightCategoryCell;
                case HighlightItemType.Item:
                    return _highlightListItemCell;
                // Any type other than Category or Item also gets no template.
                default:
                    return null;
            }

        }
    }
}
