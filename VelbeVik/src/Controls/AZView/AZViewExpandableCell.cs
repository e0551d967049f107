/*
 * A list cell whose view is the given AZExpandableListItemButton, or a new one by default.
 */
using Xamarin.Forms;

namespace VelbeVik.Controls.AZView
{
    public class AZViewExpandableCell:ViewCell
    {
        public AZViewExpandableCell():this(new AZExpandableListItemButton())
        {
        }

        public AZViewExpandableCell(AZExpandableListItemButton cellButton)
        {
            View = cellButton;
        }
    }
}
