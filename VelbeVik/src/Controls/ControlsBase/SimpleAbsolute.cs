/*
 * An absolute layout that leaves children exactly where they were placed. Its GoodMeasure ignores
 * its arguments and reports the current Width and Height.
 */
using VelbeVik.Base;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.ControlsBase
{
    public class SimpleAbsolute : VelbeVik.SubViews.Base.AbsoluteLayout, IDynamicMeasure
    {
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // skip base to skip all forced children resizing
        }

        public Size GoodMeasure(double width, double height, MeasureConstraint measureConstraint = MeasureConstraint.Width)
        {
            return new Size(Width, Height);
        }
    }
}
