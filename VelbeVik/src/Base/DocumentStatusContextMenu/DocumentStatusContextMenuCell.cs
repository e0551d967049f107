/*
 * Non-draggable cell that, on every binding change, forwards the bound ContextMenuViewItem's
 * internal, offline and updated flags to its DocumentStatusContextMenuCellButton, unless
 * HideStatuses is set.
 */
namespace VelbeVik.Base.DocumentStatusContextMenu
{
    public class DocumentStatusContextMenuCell<TItem>
        : ContextMenu.ContextMenuCell<TItem>
        where TItem : class
    {
        public DocumentStatusContextMenuCell() : base(new DocumentStatusContextMenuCellButton {BindingContext = null})
        {
        }

        /// <summary>
        /// Lets a caller supply its own or a derived button. A null argument fails the type check
        /// below, so no flags are pushed.
        /// </summary>
        public DocumentStatusContextMenuCell(DocumentStatusContextMenuCellButton documentStatusContextMenuCellButton) : base(documentStatusContextMenuCellButton)
        {
        }

        public bool HideStatuses { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Hiding here only skips the update. It does not set HideDocumentStatusTags, so the
            // button keeps whatever flags and tags it already had.
            if (HideStatuses)
            {
                return;
            }

            if (!(BindingContext is ContextMenu.ContextMenuViewItem<TItem> viewItem))
            {
                return;
            }

            if (CellButton is DocumentStatusContextMenuCellButton documentStatusContextMenuCellButton)
            {
                documentStatusContextMenuCellButton.IsInternal = viewItem.IsInternal;
                documentStatusContextMenuCellButton.IsAvailableOffline = viewItem.IsAvailableOffline;
                documentStatusContextMenuCellButton.IsUpdated = viewItem.IsUpdated;
            }
        }
    }
}
