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
        SubProduct,
        SubSubProduct,
        // Older names of the first level: no section selected.
        Root = First,
        FirstLvl = First
    }
}
