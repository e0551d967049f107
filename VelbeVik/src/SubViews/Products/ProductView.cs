using VelbeVik.Utilities;

namespace VelbeVik.SubViews.Products
{
    /// <summary>
    /// Product screen: the product line view whose product context is the bound product itself.
    /// </summary>
    [ReusableView]
    public class ProductView : BaseProductLineView
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The base view shows product content only when the product context changes.
            if (BindingContext is ProductViewModel context)
            {
                context.ProductContext = context;
            }
        }
    }
}
