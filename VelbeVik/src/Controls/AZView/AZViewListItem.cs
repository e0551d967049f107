/*
 * Data for one A–Z row: the heading letter and the items shown beneath it.
 */
using System.Collections.Generic;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Services.ContentItem;

namespace VelbeVik.Controls.AZView
{
    public class AZViewListItem
    {
        public List<ContextMenuViewItem<ContentItem>> Children { get; set; }
        public string FirstLetter { get; set; }
    }
}
