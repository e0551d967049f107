using System.Collections.Generic;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.DocumentsManager
{
    /// <summary>
    /// Group row that holds its child rows. The check button is turned off for groups.
    /// </summary>
    public class DocumentsManagerFileItemGroup : ContextMenuViewItem<IDocumentsManagerFileItem>
    {
        public IList<ContextMenuViewItem<IDocumentsManagerFileItem>> Items { get; set; } = new List<ContextMenuViewItem<IDocumentsManagerFileItem>>();

        /// <summary>
        /// Gets or sets the cancel all downloads command.
        /// </summary>
        /// <value>The cancel all downloads command.</value>
        public DelegateCommand CancelAllDownloadsCommand { get; set; }

        public DocumentsManagerFileItemGroup(IDocumentsManagerFileItem item)
            : base(item)
        {
            this.IsCheckButtonEnabled = false;
        }
    }
}
