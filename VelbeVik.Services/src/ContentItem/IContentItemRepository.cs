namespace VelbeVik.Services.ContentItem
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Base.Repository;

    /// <summary>
    /// Product queries take showInternals to decide whether internal content is included.
    /// </summary>
    public interface IContentItemRepository : IRepository<ContentItem>
    {
        IEnumerable<ContentItem> GetProducts(bool showInternals);
        IEnumerable<ContentItemInfo> GetAllNonDocuments();
        
        /// <summary>
        ///     Returns the products content ordered by pinyin. If a content does not have one, the product name itself will be used.  
        /// </summary>
        /// <param name="showInternals">Include internal content?</param>
        IEnumerable<ContentItem> GetProductsPinyin(bool showInternals);
        ContentItem GetParent(string childKey);
        /// <summary>
        /// With orderByTitlePinyIn set, results are sorted by pinyin title instead of the default
        /// order.
        /// </summary>
        IEnumerable<ContentItem> FindProductsFullText(string textToSearch, bool showInternals, bool orderByTitlePinyIn = false);
        /// <summary>
        /// Removes content items that are not documents; document items stay.
        /// </summary>
        Task ClearNonDocumentContents();
        /// <summary>
        /// Returns the keys of content linked to the given industry ids; an empty list means no
        /// industries are matched.
        /// </summary>
        IEnumerable<string> GetIndustriesContentKeys(List<int> industryIds);
        IEnumerable<string> GetIAServicesContentKeys();
        /// <summary>
        /// Same lookup as GetIndustriesContentKeys, but by relationship ids.
        /// </summary>
        IEnumerable<string> GetRelationshipContentKeys(List<int> relationshipIds);
    }
}
