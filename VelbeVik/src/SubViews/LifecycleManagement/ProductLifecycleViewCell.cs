/*
 * Table cell that hosts a single ProductLifecycleButton as both its tabbed button and its view.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.TabbedList;

namespace VelbeVik.SubViews.LifecycleManagement
{
    public class ProductLifecycleViewCell : TabbedViewCell
    {
        public ProductLifecycleViewCell()
            :base()
        {
            this.viewButton = new ProductLifecycleButton();
            this.View = this.viewButton;
        }
    }
}
