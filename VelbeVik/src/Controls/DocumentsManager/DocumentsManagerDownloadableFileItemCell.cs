/*
 * A list cell that wraps a DocumentsManagerDownloadableFileItemButton. On appearing and on every
 * binding-context change, it unwraps the context-menu item. If the item holds a downloadable file
 * item, it copies the text, subtext, icon and both download commands onto the button, then hands
 * the item to the button as its binding context, which starts the button's event subscription.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.SubViews.DocumentsManager;

namespace VelbeVik.Controls.DocumentsManager
{
    public class DocumentsManagerDownloadableFileItemCell : ContextMenuCell<ContextMenuViewItem<DocumentsManagerDownloadableFileItem>>
    {
        /// <summary>
        /// The button starts with no context, so it follows no download until BindToContext runs.
        /// </summary>
        public DocumentsManagerDownloadableFileItemCell() :
            base(new DocumentsManagerDownloadableFileItemButton
            {
                BindingContext = null
            })
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BindToContext();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            BindToContext();
        }

        private void BindToContext()
        {
            // If any of the three type checks fails, the button keeps its previous values.
            if (!(BindingContext is ContextMenuViewItem<IDocumentsManagerFileItem> contextMenuViewItem))
            {
                return;
            }

            if (!(CellButton is DocumentsManagerDownloadableFileItemButton downloadableFileButton))
            {
                return;
            }


            if (!(contextMenuViewItem.Item is DocumentsManagerDownloadableFileItem downloadableFileItem))
            {
                return;
            }

            downloadableFileButton.Text = downloadableFileItem.Text;
            downloadableFileButton.SubText = downloadableFileItem.SubText;
            downloadableFileButton.Icon = downloadableFileItem.Icon;
            downloadableFileButton.CancelDownloadCommand = downloadableFileItem.CancelDownloadCommand;
            downloadableFileButton.ResumeDownloadCommand = downloadableFileItem.ResumeDownloadCommand;
            // Assigned last, because the button's OnBindingContextChanged reads the item's status
            // and percent and subscribes to its events. The commands are set before that point.
            downloadableFileButton.BindingContext = downloadableFileItem;
        }
    }
}
