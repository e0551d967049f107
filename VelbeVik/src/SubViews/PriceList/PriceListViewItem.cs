/*
 * Pairs one price entry with the command that opens its product.
 */
using VelbeVik.Services.PriceList;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.PriceList
{
    public class PriceListViewItem
    {
        public PriceItem Item { get; set; }
        public DelegateCommand ShowCommand { get; set; }
    }
}
