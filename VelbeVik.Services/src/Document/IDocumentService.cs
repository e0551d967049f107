/*
 * Service-level access to documents: recursive listings, offline download and update of single
 * documents, bookkeeping of update status, summaries for content items, import of external files,
 * and filter lists of categories and formats. The offline operations are asynchronous and report
 * byte progress through IProgress<DownloadBytesProgress>. Several status methods accept
 * useBackupDb, which defaults to false.
 */
namespace VelbeVik.Services.Document
{
    using Download;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDocumentService
    {
        IEnumerable<DocumentItem> GetAllRecursive(string parentId, bool updateInProgress = false);
        
        Task<bool> StartUpdateDocumentOfflineAsync(string dravevioDocumentId, string dravevioDocumentPartId, IProgress<DownloadBytesProgress> progressReporter);

        /// <summary>
        /// Returns a DocumentDownloadResult instead of a bool, and cancellationToken defaults to no
        /// cancellation.
        /// </summary>
        Task<DocumentDownloadResult> StartDownloadDocumentOfflineAsync(DocumentItem documentItem, IProgress<DownloadBytesProgress> progressReporter, CancellationToken cancellationToken = default);

        bool IsDocumentDownloadedOffline(DocumentItem documentItem);

        DocumentItem GetContentItemCorrespondingDocument(string dravevioDocumentId, string dravevioDocumentPartId, bool afterLogout = false);

        Task UpdateIsUpdatedStatusAsync(bool useBackupDb = false);

        Task SetUpdateIsUpdatedStatusToFalseAsync(string dravevioDocumentId, string dravevioDocumentPartId, bool useBackupDb = false);

        Task<IReadOnlyList<DocumentItem>> GetUpdatesAsync();
        DocumentsSummary GetDocumentsSummaryForContent(ContentItem.ContentItem contentItem, string language);
        DocumentsSummary GetDocumentsSummaryForProductContent(ContentItem.ContentItem contentItem, string language);

        /// <summary>
        /// navigateToTask is optional and defaults to null.
        /// </summary>
        Task ImportExternalFile(string filePath, Func<Task> navigateToTask = null);

        IEnumerable<LocalDocumentBO> GetAllImportedFiles();

        /// <summary>
        /// Each entry pairs a string with a DocumentCategory.
        /// </summary>
        IEnumerable<Tuple<string, DocumentCategory>> GetCategoryFilterList();

        IEnumerable<Tuple<string, DocumentCategory>> GetCategoryByFileFormats(string fileFormat);

        IEnumerable<string> GetFormatFilterList(DocumentCategory? categoryKind = null);

        IEnumerable<DocumentItem> GetDocuments(string contentItemKey, string language);
        void DeleteAllInternalDocumentsFromDisk();
    }
}
