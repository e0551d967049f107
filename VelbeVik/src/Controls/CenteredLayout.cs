/*
 * Stacks its children vertically, measuring each at a set percentage of the offered width. It
 * centres the stack vertically and each child horizontally unless those switches are off, in which
 * case it uses the fixed start offsets. It then sets its own height request to the stack's total
 * height.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using Xamarin.Forms;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;

namespace VelbeVik.Controls
{
    public class CenteredLayout : AbsoluteLayout
    {
        public bool HorizontalCenter { get; set; } = true;
        public bool VerticalCenter { get; set; } = true;
        public int PercentageOfAvailableWidth { get; set; } = 70;

        public double XStart { get; set; }
        public double YStart { get; set; }
        public double SpaceBetweenChildren { get; set; }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double computedHeight = 0;
            // Children are measured at this share of the width, so a width of 400 with the default
            // 70 gives them 280.
            var computedWidth = PercentageOfAvailableWidth * width / 100;
            var availableHeight = height - SpaceBetweenChildren;
            foreach (var layout in Children)
            {
                var measured = layout.Measure(computedWidth, availableHeight).Request;
                computedHeight += measured.Height + SpaceBetweenChildren;
            }

            // Example: height 500, spacing 10 and two children 100 high give availableHeight 490
            // and computedHeight 220, since each child adds its spacing, so the first child starts
            // at y 135.
            var yS = VerticalCenter ? (availableHeight - computedHeight) / 2 : YStart;
            foreach (var layout in Children)
            {
                var measured = layout.Measure(computedWidth, availableHeight).Request;
                var xS = HorizontalCenter ? (width - measured.Width) / 2 : XStart;
                layout.Layout(new Rectangle(xS, yS, measured.Width, measured.Height));
                yS += measured.Height + SpaceBetweenChildren;
            }

            HeightRequest = computedHeight;
        }
    }
}
