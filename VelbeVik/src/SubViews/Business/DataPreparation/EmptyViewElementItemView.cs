/*
 * Acts as an empty spacer row: it has no children and reports the offered width with a fixed
 * height.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using Autofac;
using CommonServiceLocator;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business.DataPreparation
{
    public class EmptyViewElementItemView : TileButtonBase2
    {
        public int HeightRequest { get; set; }

        public EmptyViewElementItemView()
        {
            Children.Clear();
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // The height comes from this class's own int HeightRequest, which defaults to 0.
            return new Size(width, HeightRequest);
        }
    }
}
