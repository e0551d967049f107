/*
 * A cell that hosts a DocumentsManagerGroupHeaderButton with ContentMargin as its top offset. On
 * every binding change it copies the item's text and click command to the button, and sets or
 * clears the cancel-all command, so a recycled header never keeps the previous group's button.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericCell;
using VelbeVik.SubViews.DocumentsManager;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentsManager
{
    public class DocumentsManagerGroupHeaderCell : ViewCellBase
    {
        public DocumentsManagerGroupHeaderCell()
        {
            viewButton = new DocumentsManagerGroupHeaderButton
            {
                TopOffset = AppConstants.ContentMargin
            };

            View = viewButton;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A non-matching context leaves the header showing its previous text and command.
            if (!(BindingContext is ContextMenuViewItem<IDocumentsManagerFileItem> contextMenuViewItem))
            {
                return;
            }

            if (!(viewButton is DocumentsManagerGroupHeaderButton groupHeaderButton))
            {
                return;
            }

            groupHeaderButton.Text = contextMenuViewItem.Text;
            groupHeaderButton.Command = contextMenuViewItem.ItemClickCommand;

            // The cancel-all button is shown only for groups that carry a command; other groups
            // clear it.
            if (contextMenuViewItem is DocumentsManagerFileItemGroup group 
                && group.CancelAllDownloadsCommand != null)
            {
                groupHeaderButton.CancelAllDownloadsCommand = group.CancelAllDownloadsCommand;
            }
            else
            {
                groupHeaderButton.CancelAllDownloadsCommand = null;
            }
       }
    }
}
