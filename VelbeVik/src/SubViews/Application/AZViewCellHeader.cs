/*
 * A list header cell that creates its header button once and, whenever the binding context is an
 * IItemsGroup, sets the button's text to the group's name.
 */
using VelbeVik.Controls.AZView;
using VelbeVik.ViewModels.Interfaces;
using VelbeVik.Base.GenericCell;


namespace VelbeVik.SubViews.Application
{
    public class AZViewCellHeader : ViewCellBase
    {
        public AZViewCellHeader()
        {
            viewButton = new AZViewCellHeaderButton();
            View = viewButton;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var bindingContext = BindingContext as IItemsGroup;

            // Any other context keeps the text from the previous binding.
            if (bindingContext != null)
            {
                viewButton.Text = bindingContext.Name;
            }
        }
    }
}
