/*
 * Wraps a PriceListCellButton as the view of each price-list row.
 */
using VelbeVik.Base.GenericCell;

namespace VelbeVik.SubViews.PriceList
{
    public class PriceListCell : ViewCellBase
    {
        public PriceListCell()
        {
            viewButton = new PriceListCellButton();
            View = viewButton;
        }
    }
}
