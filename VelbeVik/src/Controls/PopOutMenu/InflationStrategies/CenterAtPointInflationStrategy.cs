/*
 * Pop-out strategy that centres the menu in the parent view at half the parent's width and height,
 * or at the parent size divided by 1.15 on small screens. Prepare hides the menu and blocks input,
 * and Execute fades it in over 150 ms and then enables input.
 */
using System;
using System.Threading.Tasks;

using VelbeVik.Services.Utilities.Messaging;

using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.InflationStrategies
{
	public class CenterAtPointInflationStrategy : IPopOutInflationStrategy
	{
		public async Task Execute(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
		{
			await menu.FadeTo(1.0, 150, Easing.CubicInOut);
			menu.InputTransparent = false;
		}

		public Rectangle GetPopOutBounds(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
		{
			var divider = AppConstants.IsSmallScreen ? 1.15 : 2.0;
			var menuSize = new Size(parentViewRect.Width / divider, parentViewRect.Height / divider);
			// For an 800 x 600 parent, the menu is 400 x 300 at (200, 150).
			return new Rectangle(new Point(parentViewRect.Width / 2 - menuSize.Width / 2, parentViewRect.Height / 2 - menuSize.Height / 2), new Size(menuSize.Width, menuSize.Height));
		}

		public void Prepare(IPopOutMenuBase popOutMenu)
		{
			popOutMenu.InputTransparent = true;
			popOutMenu.Opacity = 0.0;
		}
	}
}
