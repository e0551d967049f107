/*
 * Supplies the list cells and the template selector for a list of IMySelectionFilterItem view
 * items. The selector maps each item to a cell type: portfolio content becomes a content cell or a
 * header-styled folder cell depending on IsFolder, and a portfolio container becomes a cell whose
 * icon is indented by the container's depth. Each cell reads its ContextMenuViewItem binding
 * context in OnBindingContextChanged and ignores any other context.
 */
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.DocumentStatusContextMenu;
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.Portfolio;
using VelbeVik.Utilities;
using VelbeVik.Controls.AZView;
using VelbeVik.Base.GenericCell;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Portfolios
{
    /// <summary>
    /// Portfolio container cell
    /// </summary>
    public class MySelectionCell : ContextMenuCell<IMySelectionFilterItem>
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is ContextMenuViewItem<IMySelectionFilterItem> viewItem)) return;
            // Items that are not containers are treated as depth 1.
            var depth = (viewItem.Item as PortfolioContainer)?.Depth ?? 1;

            CellButton.IconEnabled = true;
            // Indent is half a button size per depth level; for example depth 3 with a button size
            // of 40 gives a left margin of 60.
            CellButton.IconLeftMargin = depth * AppConstants.ButtonSize / 2;
        }
    }

    /// <summary>
    /// Portfolio content cell
    /// </summary>
    public class MySelectionFilterCell : DocumentStatusContextMenuCell<IMySelectionFilterItem>
    {
        protected override void OnBindingContextChanged()
        {
            // Unlike the other cells, the base handler is skipped entirely when the context is not
            // a view item.
            if (!(BindingContext is ContextMenuViewItem<IMySelectionFilterItem> viewItem)) return;

            if (viewItem.Item is PortfolioContentBO content)
            {
                // Statuses are hidden for content that is not a document; for any other item type
                // HideStatuses keeps whatever value it already had.
                HideStatuses = !content.IsDocument;
            }

            // The base handler runs only after HideStatuses has been set for this item.
            base.OnBindingContextChanged();
        }
    }

    public class MySelectionFilterCellDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _contentCellTemplate;
        private readonly DataTemplate _folderCellTemplate;
        private readonly DataTemplate _portfolioContainerCellTemplate;

        public MySelectionFilterCellDataTemplateSelector()
        {
            _contentCellTemplate = new DataTemplate(typeof(MySelectionFilterCell));
            _folderCellTemplate = new DataTemplate(typeof(MySelectionFilterFolderCell));
            _portfolioContainerCellTemplate = new DataTemplate(typeof(MySelectionCell));
        }

        /// <summary>
        /// ModelType is checked first and the item is then cast; items matching neither model type
        /// get null.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ContextMenuViewItem<IMySelectionFilterItem> viewItem)
            {
                if (viewItem.Item.ModelType == typeof(PortfolioContentBO))
                {
                    if (viewItem.Item is PortfolioContentBO portfolio)
                    {
                        // Folders get the header-button cell, and all other portfolio content gets
                        // the status cell.
                        return !portfolio.IsFolder ? _contentCellTemplate : _folderCellTemplate;
                    }
                }

                if (viewItem.Item.ModelType == typeof(PortfolioContainer))
                {
                    return _portfolioContainerCellTemplate;
                }
            }

            return null;
        }
    }
    
    public class MySelectionFilterFolderCellButton : AZViewCellHeaderButton
    {
        public MySelectionFilterFolderCellButton()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
        }
    }


    public class MySelectionFilterFolderCell: ViewCellBase
    {
        public MySelectionFilterFolderCell()
        {
            var button = new MySelectionFilterFolderCellButton();
            viewButton = button;
            View = viewButton;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is ContextMenuViewItem<IMySelectionFilterItem> viewItem)) return;
            // Text and command are copied only when the base-held viewButton is the folder button
            // created in the constructor.
            if (!(viewButton is MySelectionFilterFolderCellButton button)) return;

            button.Text = viewItem.Text;
            button.Command = viewItem.ItemClickCommand;
        }
    }
}
