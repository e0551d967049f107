/*
 * Group header cell for the PDF list that wraps a PdfListViewCellHeaderButton and copies the
 * group's Name into its text whenever the binding context is an IItemsGroup.
 */
using Xamarin.Forms;
using VelbeVik.Base.GenericCell;
using VelbeVik.ViewModels.Interfaces;

namespace VelbeVik.Controls.PdfEditor
{
	public class PdfListViewCellHeader : ViewCellBase
	{
		public PdfListViewCellHeader()
		{
			viewButton = new PdfListViewCellHeaderButton();

			View = viewButton;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (BindingContext is IItemsGroup item)
			{
				viewButton.Text = item.Name;
			}
		}
	}
}
