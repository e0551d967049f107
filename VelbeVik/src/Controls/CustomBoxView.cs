/*
 * A BoxView whose measured height is capped at the settable LayoutHeight, with width passed
 * through unchanged.
 */
using VelbeVik.Base;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    public class CustomBoxView : BoxView, IDynamicMeasure
    {
        private double _layoutHeight;

        public double LayoutHeight
        {
            get => _layoutHeight;
            set
            {
                _layoutHeight = value;
                // Makes the parent layout measure again so the new cap takes effect.
                InvalidateMeasure();
            }
        }

        public Size GoodMeasure(double width, double height, MeasureConstraint measureConstraint = MeasureConstraint.None)
        {
            // Unbounded or taller requests get LayoutHeight; for example, 200 with LayoutHeight 50
            // gives 50, and an unset LayoutHeight of 0 gives 0.
            if (double.IsInfinity(height) || LayoutHeight < height)
            {
                height = LayoutHeight;
            }
            return new Size(width, height);
        }
    }
}
