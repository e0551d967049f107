/*
 * Row cell for a partner list whose view is a PartnerCellButton; the cell passes its binding
 * context to that button only when it is a PartnerViewItem.
 */
using VelbeVik.Base.GenericCell;

namespace VelbeVik.SubViews.Products.Partners
{
    public class PartnerCell : ViewCellBase
    {
        #region Ctor - Dispose - Init

        public PartnerCell()
        {
            viewButton = new PartnerCellButton();
            View = viewButton;
        }

        #endregion

        #region Life Cycle

        protected override void OnBindingContextChanged()
        {
            if (!(BindingContext is PartnerViewItem partnerItem))
            {
                return;
            }

            viewButton.BindingContext = partnerItem;
        }
        #endregion
    }
}
