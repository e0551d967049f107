/*
 * Blank spacer tile whose layout reports the full offered width and HeightRequest as its height,
 * adding fixed vertical space between section views.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;

using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class EmptyViewElementItemView : EmptyTileButton
    {
        public int HeightRequest { get; set; }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            return new Size(width, HeightRequest);
        }
    }
}
