/*
 * Places the popout menu as a rectangle centred on the hint point. The rectangle is half the
 * parent's width and height, or the parent size divided by 1.15 on small screens. Prepare hides
 * the menu and blocks input, and Execute fades it in over 150 ms before it accepts input.
 */
using VelbeVik.Controls.PopoutMenu.Views;
using System.Threading.Tasks;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace VelbeVik.Controls.PopoutMenu.InflationStrategies
{
    public class CenterAtPointInflationStrategy : IPopoutInflationStrategy
    {
        public async Task Execute(PopoutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
        {
            await menu.FadeTo(1.0, 150, Easing.CubicInOut);
            menu.InputTransparent = false;
        }

        public Rectangle GetPopoutBounds(PopoutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
        {
            // Example: a 400x800 parent with hint (200, 400) on a normal screen gives a 200x400
            // rectangle at (100, 200). The rectangle is not clipped to the parent.
            var ratio = AppConstants.IsSmallScreen ? 1.15 : 2;
            var size = new Size(parentViewRect.Width / ratio, parentViewRect.Height / ratio);

            return new Rectangle(
                new Point(hintPoint.X - size.Width / 2, hintPoint.Y - size.Height / 2),
                new Size(size.Width, size.Height));
        }

        public void Prepare(PopoutMenuBase popoutMenu)
        {
            popoutMenu.InputTransparent = true;
            popoutMenu.Opacity = 0.0;
        }
    }
}
