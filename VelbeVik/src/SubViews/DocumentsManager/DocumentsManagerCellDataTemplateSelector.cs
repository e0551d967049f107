/*
 * Chooses the list cell template for each documents manager row from the Kind of the wrapped file
 * item. The three templates are built once in the constructor and reused for every row. Group rows
 * get a header cell, rows for documents being downloaded get a downloadable cell, and every other
 * kind gets a context-menu status cell.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.DocumentStatusContextMenu;
using VelbeVik.Controls.DocumentsManager;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentsManager
{
    public class DocumentsManagerCellDataTemplateSelector : DataTemplateSelector
    {
        private readonly Xamarin.Forms.DataTemplate _downloadableDocumentManagerFileItemCell;
        private readonly Xamarin.Forms.DataTemplate _documentsManagerFileItemCell;
        private readonly Xamarin.Forms.DataTemplate _documentsManagerFileGroupCell;

        public DocumentsManagerCellDataTemplateSelector()
        {
            _downloadableDocumentManagerFileItemCell = new DataTemplate(typeof(DocumentsManagerDownloadableFileItemCell));
            _documentsManagerFileItemCell = new DataTemplate(() => new DocumentStatusContextMenuCell<IDocumentsManagerFileItem>());
            _documentsManagerFileGroupCell = new DataTemplate(typeof(DocumentsManagerGroupHeaderCell));

        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ContextMenuViewItem<IDocumentsManagerFileItem> cmi)
            {
                switch (cmi.Item.Kind)
                {
                    case DocumentsManagerFileItemGroupKind.GroupDocumentsCell:
                        return _documentsManagerFileGroupCell;
                    
                    case DocumentsManagerFileItemGroupKind.BeingDownloadedDocuments:
                        return _downloadableDocumentManagerFileItemCell;
                    default:
                        return _documentsManagerFileItemCell;
                }
            }
            // Anything other than a context-menu item wrapping a file item gets no template.
            return null;
        }
    }
}
