namespace VelbeVik.SubViews.StickyHeader
{
    /// <summary>
    /// Depth of navigation inside the sticky header, with product and sub product as own levels.
    /// </summary>
    public enum NavigationLevel
    {
        First,
        Second,
        Third,
        Fourth,
        Product,
        SubProduct
    }
}
