/*
 * Table cell that hosts a LifecycleGroupHeaderButton, kept in the base cell's viewButton field and
 * set as the cell's View.
 */
using VelbeVik.Base.GenericCell;
using VelbeVik.Base.GenericView;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.LifecycleManagement
{
    public class LifecycleGroupHeaderViewCell : ViewCellBase
    {
        public LifecycleGroupHeaderViewCell()
        {
            viewButton = new LifecycleGroupHeaderButton();
            View = viewButton;
        }
    }
}
