/*
 * Row cell that shows document status tags (internal, offline, updated) only for documents,
 * reading them from the bound portfolio item.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.DocumentStatusContextMenu;
using VelbeVik.Services.Portfolio;
using VelbeVik.Utilities.Icons;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioDocumentContextDraggableCell : DocumentStatusContextDraggableCell<PortfolioContentBO>
    {
        protected override void OnBindingContextChanged()
        {
            // Bindings of any other type are ignored, and the base handler is not called.
            if (!(BindingContext is ContextMenuViewItem<PortfolioContentBO> bindingContext))
            {
                return;
            }

            // Set before the base handler runs; if it is false, the status tags are hidden and the
            // item's flags are not copied.
            ShowStatuses = bindingContext.Item.IsDocument;
            base.OnBindingContextChanged();

            if (CellButton is DocumentStatusContextMenuCellButton button)
            {
                if (!ShowStatuses)
                {
                    button.HideDocumentStatusTags = true;
                    return;
                }

                button.HideDocumentStatusTags = false;
                button.IsInternal = bindingContext.Item.IsInternal;
                button.IsAvailableOffline = bindingContext.Item.IsOfflineAvailable;
                button.IsUpdated = bindingContext.Item.IsUpdated;
            }
        }
    }
}
