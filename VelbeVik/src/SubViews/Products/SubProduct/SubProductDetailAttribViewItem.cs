namespace VelbeVik.SubViews.Products.SubProduct
{
    /// <summary>
    /// Attribute type - key value pair
    /// </summary>
    public class SubProductDetailAttribViewItem
    {
        public string Description { get; set; }

        public string Value { get; set; }
    }
}
