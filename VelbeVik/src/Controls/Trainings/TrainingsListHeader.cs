/*
 * Stacks the given tiles vertically as a list header. Each child is measured against the full
 * available size and placed at the left edge at its requested size, and the next child starts
 * directly below it.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Trainings
{
    public class TrainingsListHeader : EmptyTileButton
    {
        private readonly EmptyTileButton[] _children;

        public TrainingsListHeader(EmptyTileButton[] children)
        {
            _children = children;
            foreach (var child in _children)
            {
                Children.Add(child);
            }
        }
        
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double y = 0;

            foreach (var child in _children)
            {
                var childSize = child.Measure(width, height).Request;
                child.Layout(GetBounds(0, y, childSize.Width, childSize.Height));
                y += childSize.Height;
            }
            
            // Returns the full width and the sum of the child heights, which is 0 when there are
            // no children.
            return new Size(width, y);
        }
    }
}
