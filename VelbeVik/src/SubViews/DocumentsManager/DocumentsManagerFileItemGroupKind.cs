/*
 * Five group kinds for document manager entries. CreatedByUserDocuments is 0 and therefore the
 * default value.
 */
namespace VelbeVik.SubViews.DocumentsManager
{
    public enum DocumentsManagerFileItemGroupKind
    {
        CreatedByUserDocuments,
        ImportedDocuments,
        PresentationDocuments,
        BeingDownloadedDocuments,
        GroupDocumentsCell
    }
}
