/*
 * Builds a cell whose view is a new CaseStudyCellButton, assigned both to viewButton and to View.
 */
using VelbeVik.Base.GenericCell;
namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    public class CaseStudyCell : ViewCellBase
    {
        public CaseStudyCell()
        {
            viewButton = new CaseStudyCellButton();
            View = viewButton;
        }
    }
}
