/*
 * Draggable context-menu cell that, on every binding change to a ContextMenuViewItem, either hides
 * its button's status tags or copies the item's internal, offline and updated flags onto the
 * button, depending on ShowStatuses.
 */
namespace VelbeVik.Base.DocumentStatusContextMenu
{
    public class DocumentStatusContextDraggableCell<TItem>
        : ContextMenu.ContextMenuDraggableCell<TItem>
        where TItem : class
    {
        public DocumentStatusContextDraggableCell() : base(new DocumentStatusContextMenuCellButton {BindingContext = null})
        {
        }

        /// <summary>
        /// Defaults to false, so tags stay hidden unless a caller opts in. It is only read when the
        /// binding context changes, so changing it takes effect at the next rebind.
        /// </summary>
        public bool ShowStatuses { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Contexts that are not view items of TItem, including null, leave the button
            // untouched.
            if (!(BindingContext is ContextMenu.ContextMenuViewItem<TItem> viewItem))
            {
                return;
            }

            if (CellButton is DocumentStatusContextMenuCellButton documentStatusContextMenuCellButton)
            {
                // Both branches set HideDocumentStatusTags, so a rebound cell never carries over
                // the previous item's hidden state.
                if (!ShowStatuses)
                {
                    documentStatusContextMenuCellButton.HideDocumentStatusTags = true;
                }
                else
                {
                    documentStatusContextMenuCellButton.HideDocumentStatusTags = false;
                    documentStatusContextMenuCellButton.IsInternal = viewItem.IsInternal;
                    documentStatusContextMenuCellButton.IsAvailableOffline = viewItem.IsAvailableOffline;
                    documentStatusContextMenuCellButton.IsUpdated = viewItem.IsUpdated;
                }
            }
        }
    }
}
