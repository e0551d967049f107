using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.SubViews.Products
{
    /// <summary>
    /// Dynamic top of a service offering; the root sticky-header view bound to a <see cref="ServiceOfferingContentViewModel"/>.
    /// </summary>
    public class ServiceOfferingContentView : StickyHeaderRootView
    {
    }
}
