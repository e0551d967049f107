/*
 * Stacks its visible children top to bottom at full width with a configurable gap between them. An
 * optional callback can style each row before it is measured. The method returns the stack's total
 * size.
 */
using System;
using VelbeVik.Base;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Base
{
    public class VerticalListLayout : TileButtonBase2
    {
        public Func<double> CellSpace { get; set; }
        public Action<int, int, int, View> Accent { get; set; }

        public VerticalListLayout()
        {
            CellSpace = () => 0;

            // Removes any children present after base construction, one at a time from the front,
            // so only rows added later are laid out.
            while (Children.Count > 0)
            {
                Children.RemoveAt(0);
            }
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double currentY = 0;
            int viewIndex = 0;
            var cellSpace = CellSpace();
            foreach (var view in Children)
            {
                if (view.IsVisible)
                {
                    var size = Size.Zero;

                    if (Accent != null)
                    {
                        // The index counts only visible views, so the parity alternates across the
                        // rows that are shown.
                        Accent(viewIndex % 2, 0, viewIndex, view);
                    }

                    if (view is IDynamicMeasure dynView)
                    {
                        size = dynView.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
                    } 
                    else if (size == Size.Zero)
                    {
                        size = view.Measure(width, double.PositiveInfinity).Request;
                    }
                    
                    view.Layout(GetBounds(0, currentY, width, size.Height));
                    currentY += size.Height;
                    currentY += cellSpace;
                    viewIndex++;
                }
            }

            // Drops the gap after the last row. Three visible rows 40 high with a gap of 5 give
            // 135 minus 5, which is 130. With no visible rows the height is the negative of the
            // gap.
            currentY -= cellSpace;
            return new Size(width, currentY);
        }
    }
}
