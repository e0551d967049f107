/*
 * A list cell that shows one attribute value as a checkable button. Binding copies the value text
 * and the checked flag onto the button. When the user toggles it, the handlers first set the
 * item's IsChecked and then run CheckValueCommand or UnCheckValueCommand with the value string, so
 * the command already sees the updated flag.
 */
using VelbeVik.Base.GenericCell;
using VelbeVik.Controls.Cells;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductAttribValueCell : ViewCellBase
    {
        public SubProductAttribValueCell()
        {
            var button = new CheckableCellButton
            {
                HorizontalTextAlignment = TextAlignment.Start,
                WrapText                = true,
                FontStyle               = Utilities.FontStyleProvider.FSStandard,
            };

            // Kept in viewButton so OnBindingContextChanged can reach the button after each
            // rebinding.
            viewButton = button;

            button.Checked   += ButtonOnChecked;
            button.UnChecked += ButtonOnUnChecked;

            base.View = button;
        }

        void ButtonOnUnChecked(object s, System.EventArgs e)
        {
            if (this.BindingContext is SubProductFilterAttribValueViewItem item)
            {
                item.IsChecked = false;
                // The flag is set before the command runs, so code reached from the command reads
                // the new state.
                item.UnCheckValueCommand.Execute(item.Value);
            }
        }

        void ButtonOnChecked(object s, System.EventArgs e)
        {
            if (this.BindingContext is SubProductFilterAttribValueViewItem item)
            {
                item.IsChecked = true;
                item.CheckValueCommand.Execute(item.Value);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Other context types leave the button with its previous text and state.
            if (!(this.BindingContext is SubProductFilterAttribValueViewItem item))
            {
                return;
            }

            if (!(viewButton is CheckableCellButton button))
            {
                return;
            }

            button.Text      = item.Value;
            button.IsChecked = item.IsChecked;
        }
    }
}
