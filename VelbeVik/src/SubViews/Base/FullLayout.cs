/*
 * Stacks every child but the last at full width, then gives the last child all the remaining
 * height. EmptyTileButton children are sized through GoodMeasure, and others use their
 * HeightRequest or their measured height. HeightRequest is set to the height above the last child,
 * and OnMeasure reports it together with the width constraint.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Base
{
    public class FullLayout : AbsoluteLayout
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(widthConstraint, HeightRequest), new Size(widthConstraint, HeightRequest));
        }

        /// <summary>
        /// Needs at least one child, since the last child is always laid out. For example, with
        /// height 600 and stacked children totalling 150, the last child gets Y 150 and height 450.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double posY = 0;
            for (int i = 0; i < Children.Count-1; i++)
            {
                View child = Children[i];
                EmptyTileButton dynamicChild = child as EmptyTileButton;
                if (dynamicChild != null)
                {
                    //child.HeightRequest is usually -1, pass through as nothing else to work with.
                    var newSize = dynamicChild.GoodMeasure(width, child.HeightRequest > 0 ? child.HeightRequest : double.PositiveInfinity, MeasureConstraint.Width);
                    child.Layout(new Rectangle(0, posY, width, newSize.Height));
                    posY += newSize.Height;
                }
                else
                {
                    // A HeightRequest of -1 falls back to the child's measured height.
                    double childHeight = child.HeightRequest >= 0 ? child.HeightRequest : child.Measure(width, double.PositiveInfinity).Request.Height;
                    child.Layout(new Rectangle(0, posY, width, childHeight));
                    posY += childHeight;
                }
            }
            Children[Children.Count - 1].Layout(new Rectangle(0, posY, width, height-posY));
            HeightRequest = posY;
        }
    }
}
