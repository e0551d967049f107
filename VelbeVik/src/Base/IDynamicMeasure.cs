/*
 * Measures a control within the given bounds, constraining width unless another MeasureConstraint
 * is passed.
 */
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Base
{
    public interface IDynamicMeasure
    {
        Size GoodMeasure(double width, double height, MeasureConstraint measureConstraint = MeasureConstraint.Width);
    }
}
