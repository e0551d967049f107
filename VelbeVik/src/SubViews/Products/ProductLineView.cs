/*
 * A reusable product line view that adds a ProductLineHeader to the scroller stack before the base
 * class adds its content.
 */
using VelbeVik.Utilities;

namespace VelbeVik.SubViews.Products
{
    [ReusableView]
    public class ProductLineView : BaseProductLineView
    {
        private ProductLineHeader _header;

        protected override void AddContent()
        {
            _header = new ProductLineHeader();
            ScrollerStackBase.Children.Add(_header);

            base.AddContent();
        }
    }
}
