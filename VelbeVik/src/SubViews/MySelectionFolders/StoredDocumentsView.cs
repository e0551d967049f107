/*
 * Variant of LocalDocumentsView whose list uses a recycling PositionListView with empty header and
 * footer, variable row heights, no separators, and DocumentStatusContextMenuCell rows for
 * LocalDocumentBO items.
 */
using VelbeVik.Base.DocumentStatusContextMenu;
using VelbeVik.Controls;
using VelbeVik.Controls.Headers;
using VelbeVik.Services.Document;
using Xamarin.Forms;

namespace VelbeVik.SubViews.MySelectionFolders
{
    public class StoredDocumentsView : LocalDocumentsView
    {
        protected override ListView BuildListView()
        {
            // RecycleElement reuses cells while scrolling, so each cell has to refresh from its
            // newly bound item.
            var listView = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                Header = new DummyHeader(),
                Footer = new DummyHeader()
            };
            listView.BackgroundColor = Colors.BackgroundColor();
            listView.HasUnevenRows = true;
            listView.VerticalOptions = LayoutOptions.FillAndExpand;
            listView.HorizontalOptions = LayoutOptions.FillAndExpand;
            listView.SeparatorColor = Color.Transparent;
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.ItemTemplate = new DataTemplate(() => new DocumentStatusContextMenuCell<LocalDocumentBO>());
            return listView;
        }
    }
}
