namespace VelbeVik.Services.ContentItem
{
    using System.Collections.Generic;

    /// <summary>
    /// Service-level content access. Unlike the repository, it takes no showInternals argument, so
    /// the service decides that itself.
    /// </summary>
    public interface IContentItemService
    {
        IEnumerable<string> GetIAServicesContentKeys();
        IEnumerable<ContentItem> GetProducts();

        /// <summary>
        ///     Returns the products content ordered by pinyin. If a content does not have one, the product name itself will be used.  
        /// </summary>
        IEnumerable<ContentItem> GetProductsPinyin();
        /// <summary>
        /// pinyinOrder selects pinyin sorting for the children of parentKey.
        /// </summary>
        IEnumerable<ContentItem> GetNonDocumentChildItems(string parentKey, bool pinyinOrder);
    }
}
