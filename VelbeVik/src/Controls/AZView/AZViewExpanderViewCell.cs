/*
 * A list cell that shows a new AZViewExpander, which is also stored in viewButton.
 */
using VelbeVik.Base.GenericCell;
namespace VelbeVik.Controls.AZView
{
    public class AZViewExpanderViewCell : ViewCellBase
    {
        public AZViewExpanderViewCell()
        {
            viewButton = new AZViewExpander();
            View = viewButton;
        }
    }
}
