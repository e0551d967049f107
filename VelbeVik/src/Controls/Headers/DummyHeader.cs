/*
 * Placeholder header that takes no height and fills the width it is given.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Headers
{
    public class DummyHeader : EmptyTileButton
    {
        public DummyHeader()
        {
            HeightRequest = 0;
        }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // An unbounded width measures as 0, so no infinite size is returned.
            return new Size(double.IsPositiveInfinity(width) ? 0 : width, 0);
        }
    }
}
