/*
 * Positions and reveals a popout menu in three steps. Prepare stores the menu and hides it with
 * input blocked. GetPopOutBounds measures that stored menu and places it near the hint point
 * within the parent rectangle. Execute fades it in over 150 ms and then accepts input again.
 * Prepare must run before GetPopOutBounds, which otherwise measures nothing.
 */
using System.Threading.Tasks;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopoutMenu.InflationStrategies
{
    /// <summary>
    /// This inflation strategy fades menu in at specified point.
    /// </summary>
        public class ExpandAtRightTopPointInflationStrategy : IPopOutInflationStrategy
        {
            private IPopOutMenuBase _menu;

            public async Task Execute(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
            {
                await menu.FadeTo(1, 150, Easing.CubicInOut);
                menu.InputTransparent = false;
            }

            public Rectangle GetPopOutBounds(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
            {
                // Falls back to Size.Zero when Prepare has not yet stored a menu.
                var measure = _menu?.Measure(parentViewRect.Width, parentViewRect.Height).Request ?? Size.Zero;

                var maxXParent = parentViewRect.X + parentViewRect.Width;
                var minXParent = parentViewRect.X;

                var maxX = hintPoint.X + measure.Width;
                var minX = hintPoint.X - measure.Width;
                // In left-to-right layout, a menu that overflows the parent's right edge is pulled
                // left to end there; e.g. parent 0–400, hint 350 and width 100 give left 300.
                if (maxX > maxXParent && !AppConstants.IsRightToLeft) minX = maxXParent - measure.Width;
                else if (minX < minXParent && !AppConstants.IsRightToLeft) minX = minXParent;
                else if (minX < minXParent && AppConstants.IsRightToLeft) minX = minXParent;

                var maxYParent = parentViewRect.Y + parentViewRect.Height;
                var minYParent = parentViewRect.Y;

                var maxY = hintPoint.Y + measure.Height;
                var minY = hintPoint.Y;
                // A menu that overflows the parent's bottom is moved up so its bottom meets the
                // parent's bottom.
                if (maxY > maxYParent) minY = maxYParent - measure.Height;
                else if (minY < minYParent) minY = minYParent + measure.Height;

                return new Rectangle(new Point(minX, minY), measure);
            }

            public void Prepare(IPopOutMenuBase popOutMenu)
            {
                _menu = popOutMenu;
                popOutMenu.InputTransparent = true;
                popOutMenu.Opacity = 0;
            }
        }


}
