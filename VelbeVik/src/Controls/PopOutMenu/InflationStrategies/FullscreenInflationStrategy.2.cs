/*
 * Shows the popout menu over the whole parent area and ignores the hint point. Prepare makes it
 * invisible and input-transparent. Execute fades it to full opacity in 150 ms before it enables
 * input again, so taps during the fade pass through.
 */
using System.Threading.Tasks;
using VelbeVik.Controls.PopoutMenu.Views;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace VelbeVik.Controls.PopoutMenu.InflationStrategies
{
    public class FullscreenInflationStrategy : IPopoutInflationStrategy
    {
        public async Task Execute(PopoutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
        {
            await menu.FadeTo(1.0, 150, Easing.CubicInOut);
            menu.InputTransparent = false;
        }

        public Rectangle GetPopoutBounds(PopoutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
        {
            return parentViewRect;
        }

        public void Prepare(PopoutMenuBase popoutMenu)
        {
            popoutMenu.InputTransparent = true;
            popoutMenu.Opacity = 0.0;
        }
    }
}
