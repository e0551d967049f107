/*
 * A plain file item for the documents manager list. It holds a context object and a group kind
 * fixed at construction, plus a settable document id, part id, update flag and category.
 */
using VelbeVik.Services.Document;

namespace VelbeVik.SubViews.DocumentsManager
{
    /// <summary>
    /// The document manager file item.
    /// </summary>
    public class DocumentsManagerFileItem : IDocumentsManagerFileItem
    {
        public DocumentsManagerFileItem(object context, DocumentsManagerFileItemGroupKind kind)
        {
            Context = context;
            Kind = kind;
        }

        public DocumentsManagerFileItemGroupKind Kind { get; }

        public string DravevioDocumentId { get; set; }

        public string DravevioDocumentPartId { get; set; }

        public bool CanUpdate { get; set; }

        public DocumentCategory Category { get; set; }

        public object Context { get; }
    }
}
