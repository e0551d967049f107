/*
 * Describes a document manager entry: a read-only Kind and Context, plus settable ids, Category
 * and CanUpdate.
 */
using VelbeVik.Services.Document;

namespace VelbeVik.SubViews.DocumentsManager
{
    public interface IDocumentsManagerFileItem
    {
        DocumentsManagerFileItemGroupKind Kind { get; }
        string DravevioDocumentId { get; set; }
        string DravevioDocumentPartId { get; set; }
        /// <summary>
        /// Typed as object, so callers must cast it to use it.
        /// </summary>
        object Context { get; }
        bool CanUpdate { get; set; }
        DocumentCategory Category { get; set; }
    }
}
