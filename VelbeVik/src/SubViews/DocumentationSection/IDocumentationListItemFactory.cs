/*
 * Builds a DocumentationListItem from a DocumentItem and two DelegateCommand instances that the
 * caller supplies.
 */
using VelbeVik.Services.Document;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.DocumentationSection
{
    public interface IDocumentationListItemFactory
    {
        DocumentationListItem CreateContext(DocumentItem documentItem, DelegateCommand unselectAllContextMenuItemsCommand, DelegateCommand deselectFlaggedDocumentsExecuteChanged);
    }
}
