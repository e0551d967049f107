/*
 * List cell that hosts one SubProductListCellButton; when its binding context is a
 * SubProductListItem, it copies the item's description, id and open command onto that button.
 */
using VelbeVik.Base.GenericCell;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductListCell : ViewCellBase
    {
        #region Ctor - Dispose - Init

        public SubProductListCell()
        {
            var button = new SubProductListCellButton();

            viewButton = button;

            View = button;
        }
        #endregion

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is SubProductListItem subProductListItem))
            {
                return;
            }

            if (!(viewButton is TileButton2 itemButton))
            {
                return;
            }

            // The button's Text gets the description, and a tap runs OpenSubProductDetailsCommand
            // with SubProductId as parameter.
            itemButton.Text = subProductListItem.Description;
            itemButton.CommandParameter = subProductListItem.SubProductId;
            itemButton.Command = subProductListItem.OpenSubProductDetailsCommand;
        }
    }
}
