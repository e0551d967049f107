/*
 * List cell whose view is a new SideListItem; each binding context change is passed on to that
 * item.
 */
using VelbeVik.Base.GenericCell;

namespace VelbeVik.Controls.StickyHeader
{
	public class SideListCell : ViewCellBase
	{
		public SideListCell()
		{
			viewButton = new SideListItem();
			View = viewButton;
		}

		protected override void OnBindingContextChanged()
		{
			viewButton.BindingContext = BindingContext;
		}
	}
}
