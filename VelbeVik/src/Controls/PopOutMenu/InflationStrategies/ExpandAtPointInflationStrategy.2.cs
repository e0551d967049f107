/*
 * Opens the popout menu with a corner at the hint point, growing right and down unless the space
 * on the opposite side is larger. The menu is measured against the chosen space. When it grows
 * left or up, it is shifted back by its measured size. It is hidden and input-blocked in Prepare,
 * then faded in by Execute.
 */
using System.Threading.Tasks;
using VelbeVik.Controls.PopoutMenu.Views;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace VelbeVik.Controls.PopoutMenu.InflationStrategies
{
    public class ExpandAtPointInflationStrategy : IPopoutInflationStrategy
    {
        public async Task Execute(PopoutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
        {
            await menu.FadeTo(1.0, 150, Easing.CubicInOut);
            menu.InputTransparent = false;
        }

        public Rectangle GetPopoutBounds(PopoutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
        {
            var width = parentViewRect.Width - hintPoint.X;
            var height = parentViewRect.Height - hintPoint.Y;
            var expandLeft = false;
            var expandUp = false;

            // Example: a parent 400 wide with hint X 300 leaves 100 to the right, so the menu may
            // use 300 and grows left. A measured width of 250 puts its left edge at 50.
            if (hintPoint.X > width)
            {
                width = hintPoint.X;
                expandLeft = true;
            }

            if (hintPoint.Y > height)
            {
                height = hintPoint.Y;
                expandUp = true;
            }

            // Measure requested size
            var size = menu.Measure(width, height).Request;

            // Limited by lack of space remaining
            if (expandLeft)
            {
                // hintPoint is a struct parameter, so this changes only the local copy used for
                // the result.
                hintPoint.X -= size.Width;
            }

            if (expandUp)
            {
                hintPoint.Y -= size.Height;
            }

            return new Rectangle(hintPoint, new Size(size.Width, size.Height));
        }

        public void Prepare(PopoutMenuBase popoutMenu)
        {
            popoutMenu.InputTransparent = true;
            popoutMenu.Opacity = 0.0;
        }
    }
}
