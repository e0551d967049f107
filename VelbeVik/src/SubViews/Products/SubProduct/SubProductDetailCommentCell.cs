/*
 * A list cell that wraps a single SubProductDetailCommentButton, created once and used as both
 * viewButton and View. On each binding context change, a ProductComment context is handed on to
 * the button, whose own handler fills the labels and the stars.
 */
using VelbeVik.Base.GenericCell;
using VelbeVik.Services.ProductComments;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    /// <summary>
    ///     Cell to display a comment.
    /// </summary>
    public class SubProductDetailCommentCell : ViewCellBase
    {
        public SubProductDetailCommentCell()
        {
            CellButton      = new SubProductDetailCommentButton();
            viewButton      = CellButton;
            base.View       = CellButton;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            BindToContext();
        }

        private void BindToContext()
        {
            if (!(BindingContext is ProductComment item))
            {
                return;
            }

            var cell = CellButton;
            if (cell == null)
            {
                return;
            }
            // Setting the button's context runs its OnBindingContextChanged, which reads the
            // comment fields.
            cell.BindingContext = item;
        }

        protected readonly SubProductDetailCommentButton CellButton;
    }
}
