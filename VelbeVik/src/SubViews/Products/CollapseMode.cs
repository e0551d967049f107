/*
 * Two display states for a description. DescriptionHidden is 0 and therefore the default.
 */
namespace VelbeVik.SubViews.Products
{
    public enum CollapseMode
    {
        DescriptionHidden,
        DescriptionVisible
    }
}
