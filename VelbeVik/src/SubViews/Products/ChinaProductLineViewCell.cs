/*
 * Wraps a ProductElementViewCellButton whose OnBeforeCommand stores the tapped NavigationElement
 * in the parent PositionListView's ScrollPositionItem, so the list can scroll back to it later;
 * outside such a list, nothing is stored.
 */
using VelbeVik.Base.GenericCell;
using VelbeVik.Controls;
using VelbeVik.Controls.Cells;
using VelbeVik.Services.Navigation;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{

    public class ChinaProductLineViewCell : ViewCellBase
    {

        public ChinaProductLineViewCell()
        {
            viewButton = new ProductElementViewCellButton { OnBeforeCommand = SetScrollElement };
            View = viewButton;
        }

        private void SetScrollElement(NavigationElement navElem)
        {
            if (Parent is PositionListView listView)
            {
                listView.ScrollPositionItem = navElem;
            }
        }
    }
}
