using System.Collections.Generic;
using System.Linq;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Base
{
    /// <summary>
    /// Layout of the tiles that only stack their children: each visible child, one below the
    /// other at full width. The canvas of a drawable tile is laid out by the tile itself.
    /// </summary>
    public static class ChildrenStack
    {
        public static Size Layout(IEnumerable<View> children, double width, bool shouldLayout)
        {
            double currentY = 0;
            foreach (var view in children.Where(child => child.IsVisible && !(child is SKCanvasView)).ToList())
            {
                var size = view is VelbeVik.Base.IDynamicMeasure dynamicView
                    ? dynamicView.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width)
                    : view.Measure(width, double.PositiveInfinity).Request;

                if (shouldLayout)
                {
                    view.Layout(new Rectangle(0, currentY, width, size.Height));
                }

                currentY += size.Height;
            }

            return new Size(width, currentY);
        }
    }
}
