/*
 * A frame view holding a single clipped RelativeLayout, exposed as ContainerStack. On every layout
 * pass it sizes that layout to fill the whole frame and reports the full size it was given.
 */
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Pages
{
    public class ModalPageFrame : BaseMainView
    {
        public RelativeLayout ContainerStack { get; }

        public ModalPageFrame()
        {
            RelativeLayout containerStack = new RelativeLayout
            {
                IsClippedToBounds = true,
                BackgroundColor = Colors.BackgroundColor()
            };

            ContainerStack = containerStack;
            this.Children.Add(ContainerStack);
        }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // The base layout runs first, but its returned size is not used.
            base.OnGoodLayout(width, height, shouldLayout, measureConstraint);

            ContainerStack.Layout(GetBounds(0, 0, width, height));

            return new Size(width, height);
        }
    }
}
