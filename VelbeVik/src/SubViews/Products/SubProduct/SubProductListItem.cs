/*
 * Data for one sub-product row: the id and description it shows, and the command it runs with the
 * id.
 */
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductListItem
    {
        public int Index { get; set; }

        public DelegateCommand OpenSubProductDetailsCommand { get; set; }

        public string SubProductId { get; set; }

        public string Description { get; set; }
    }
}
