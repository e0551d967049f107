/*
 * Queries and updates stored DocumentItem rows: lookups by content key, free-text searches,
 * listings by category and file format, favorite and flagged items, most-recent documents and
 * portfolio-based selections. Every read returns synchronously, as a sequence, a single item or a
 * count. The three writes, which change the update status or the favorite status, return a Task
 * and must be awaited before their effect is relied on.
 */
namespace VelbeVik.Services.Document
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
    using Base.Repository;

    /// <summary>
    /// Documents are identified by the pair dravevioDocumentId and dravevioDocumentPartId; most queries are
    /// also restricted by availabilityType.
    /// </summary>
    public interface IDocumentItemRepository : IRepository<DocumentItem>
    {
        /// <summary>
        /// Here the language is a plain string, while GetMostRecentDocuments takes a
        /// DocumentLanguage enum and GetAllRecursive takes a languageCode.
        /// </summary>
        IEnumerable<DocumentItem> GetSummary(string contentKey, DocumentAvailabilityType availabilityType, string language);
        /// <summary>
        /// Overload keyed by a content item key. The other GetAll overload takes only the
        /// availability type.
        /// </summary>
        IEnumerable<DocumentItem> GetAll(string contentItemKey, DocumentAvailabilityType availabilityType);

        /// <summary>
        /// The only single-item lookup, and one of the few queries without an availability filter.
        /// </summary>
        DocumentItem Get(string dravevioDocumentId, string dravevioDocumentPartId);

        /// <summary>
        /// FindDocumentsFullTextPinyin below takes exactly the same parameters.
        /// </summary>
        IEnumerable<DocumentItem> FindDocumentsFullText(string textToSearch, DocumentAvailabilityType availabilityType);
        
        IEnumerable<DocumentItem> FindDocumentsFullTextPinyin(string textToSearch, DocumentAvailabilityType availabilityType);
        
        /// <summary>
        /// Takes a batch of document ids without part ids, unlike the single-item
        /// SetIsUpdateStatusToFalse, which needs both ids.
        /// </summary>
        Task UpdateIsUpdatedStatus(IEnumerable<string> dravevioDocumentIds);

        Task SetIsUpdateStatusToFalse(string dravevioDocumentId, string dravevioDocumentPartId);

        /// <summary>
        /// Lookup under contentKey that, unlike the keyed GetAll, also takes a languageCode.
        /// </summary>
        IEnumerable<DocumentItem> GetAllRecursive(string contentKey, DocumentAvailabilityType availabilityType, string languageCode);
        /// <summary>
        /// Combines free-text search with a lookup under contentKey and takes no language.
        /// </summary>
        IEnumerable<DocumentItem> FindDocumentsFullTextAndAllRecursive(string textToSearch, string contentKey, DocumentAvailabilityType availabilityType);

        /// <summary>
        /// categoryKind is nullable and defaults to null, so callers can omit it.
        /// </summary>
        IEnumerable<DocumentItem> GetDocumentsFileFormats(DocumentAvailabilityType availabilityType, DocumentCategory? categoryKind = null);

        IEnumerable<DocumentItem> GetCategoryByFileFormats(string fileFormat, DocumentAvailabilityType availabilityType);

        /// <summary>
        /// Both GetDocuments and GetDocumentsForProduct take a nullable count that defaults to
        /// null. GetDocumentsForProduct also takes its category as a string rather than as a
        /// DocumentCategory.
        /// </summary>
        IEnumerable<DocumentItem> GetDocuments(string contentKey, DocumentAvailabilityType availabilityType, string language, int? count = null);

        IEnumerable<DocumentItem> GetDocumentsForProduct(string contentKey, string category, DocumentAvailabilityType availabilityType,
            string language, int? count = null);

        /// <summary>
        /// documentFileFormat defaults to null and documentCategory defaults to MoreRest, the
        /// enum's 0 value.
        /// </summary>
        IEnumerable<DocumentItem> GetAllByFormatAndCategory(DocumentAvailabilityType availabilityType, string documentFileFormat = null,
            DocumentCategory documentCategory = DocumentCategory.MoreRest);

        /// <summary>
        /// Takes documentId together with both DRAVEVIO ids to locate the row.
        /// </summary>
        Task UpdateFavoriteStatus(string documentId, string dravevioDocumentId, string dravevioDocumentPartId, bool isFavorite);

        IEnumerable<DocumentItem> GetAllFavoriteDocuments(DocumentAvailabilityType availabilityType);

        IEnumerable<DocumentItem> GetAllFlaggedDocuments(DocumentAvailabilityType availabilityType);

        /// <summary>
        /// Free-text search limited to the document given by both DRAVEVIO ids.
        /// </summary>
        IEnumerable<DocumentItem> FindDocumentsFullTextForDravevioDocumentId(string textToSearch, string dravevioDocumentId, string dravevioDocumentPartId, DocumentAvailabilityType availabilityType);

        /// <summary>
        /// Returns an int count rather than the sequence that GetAllFlaggedDocuments returns.
        /// </summary>
        int GetCountOfFlaggedDocuments(DocumentAvailabilityType availabilityType);

        IEnumerable<DocumentItem> GetAllForContentKey(string contentKey, DocumentAvailabilityType availabilityType, string languageCode);

        /// <summary>
        /// WAGGY! This method returns global search document through all their content keys!!! But after the clean call on timeline update this method works as expected.
        /// </summary>
        IEnumerable<DocumentItem> GetMostRecentDocuments(DocumentAvailabilityType availabilityType, DocumentLanguage language, string countryCode = null);

        /// <summary>
        /// Overload with no key or search text that takes only the availability filter.
        /// </summary>
        IEnumerable<DocumentItem> GetAll(DocumentAvailabilityType availabilityType);

        /// <summary>
        /// Selects by a PortfolioContainerType value. GetByPortfolioParentId below selects by a
        /// string id instead.
        /// </summary>
        IEnumerable<DocumentItem> GetByPortfolioName(DocumentAvailabilityType availabilityType, PortfolioContainerType portfolioName);

        /// <summary>
        /// Takes only the availability filter and no portfolio argument.
        /// </summary>
        IEnumerable<DocumentItem> GetFromPredefinedPortfolios(DocumentAvailabilityType availabilityType);
        IEnumerable<DocumentItem> GetByPortfolioParentId(DocumentAvailabilityType availabilityType, string id);
    }
}
