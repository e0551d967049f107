/*
 * A list cell that shows one filter attribute as a checkable button, labelled with the attribute
 * description and its subproduct count. The constructor builds the button once and hands it to the
 * base as both viewButton and View. Each rebinding copies text, checked and selected state, and
 * the select command onto that same button. The Checked and UnChecked handlers write the state
 * back only when the context is a SubProductFilterAttribValueViewItem.
 */
using VelbeVik.Base.GenericCell;
using VelbeVik.Controls.Cells;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductAttribCell : ViewCellBase
    {
        public SubProductAttribCell()
        {
            var button = new CheckableCellButton
            {
                HorizontalTextAlignment = TextAlignment.Start,
                WrapText                = true,
                FontStyle               = Utilities.FontStyleProvider.FSStandardSingleLine,
            };

            // OnBindingContextChanged reads the button back through viewButton; without this
            // assignment binding returns early and the button stays blank.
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
            }
        }

        void ButtonOnChecked(object s, System.EventArgs e)
        {
            if (this.BindingContext is SubProductFilterAttribValueViewItem item)
            {
                item.IsChecked = true;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(this.BindingContext is SubProductFilterAttribViewItem item))
            {
                return;
            }

            if (!(viewButton is CheckableCellButton button))
            {
                return;
            }

            // For example, description "Color" with a count of 12 gives the text "Color (12)".
            button.Text              = string.Format("{0} ({1})", item.Attribute.Description, item.Attribute.SubProductItemsCount);
            button.IsChecked         = item.IsChecked;
            button.IsSelected        = item.IsSelected;
            // The attribute object, not its text, is the parameter handed to SelectAttribCommand.
            button.CommandParameter  = item.Attribute;
            button.Command           = item.SelectAttribCommand;
        }
    }
}
