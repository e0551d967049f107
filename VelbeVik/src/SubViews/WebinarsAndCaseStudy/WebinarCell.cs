/*
 * Uses a WebinarCellButton both as the cell's button and as its displayed view.
 */
using VelbeVik.Base.GenericCell;

namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    public class WebinarCell : ViewCellBase
    {
        public WebinarCell()
        {
            viewButton = new WebinarCellButton();
            View = viewButton;
        }
    }
}
