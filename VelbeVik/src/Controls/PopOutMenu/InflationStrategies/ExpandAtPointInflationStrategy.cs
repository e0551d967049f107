/*
 * Pop-out strategy that anchors the menu at the hint point and opens it toward the side with more
 * room on each axis. Prepare hides it and blocks input, and Execute fades it in over 150 ms before
 * enabling input.
 */
using System;
using System.Threading.Tasks;

using VelbeVik.Services.Utilities.Messaging;

using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.InflationStrategies
{
	public class ExpandAtPointInflationStrategy : IPopOutInflationStrategy
	{
		public async Task Execute(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
		{
			await menu.FadeTo(1.0, 150, Easing.CubicInOut);
			menu.InputTransparent = false;
		}

		public Rectangle GetPopOutBounds(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
		{
			var availableWidth = parentViewRect.Width - hintPoint.X;
			var availableHeight = parentViewRect.Height - hintPoint.Y;

			var expandLeft = false;
			var expandUp = false;

			// On each axis, if more room lies before the point than after it, that room is used
			// and the menu flips. With a parent 800 wide and hint X 600, the room is 200 after and
			// 600 before, so the menu is measured against 600 and its left edge moves to 600 minus
			// its width.
			if (hintPoint.X > availableWidth)
			{
				availableWidth = hintPoint.X;
				expandLeft = true;
			}

			if (hintPoint.Y > availableHeight)
			{
				availableHeight = hintPoint.Y;
				expandUp = true;
			}

			// The menu's requested size, measured within the chosen room, decides both the shift
			// and the final size.
			var menuSize = menu.Measure(availableWidth, availableHeight).Request;

			if (expandLeft)
			{
				hintPoint.X -= menuSize.Width;
			}

			if (expandUp)
			{
				hintPoint.Y -= menuSize.Height;
			}

			return new Rectangle(hintPoint, new Size(menuSize.Width, menuSize.Height));
		}

		public void Prepare(IPopOutMenuBase popOutMenu)
		{
			popOutMenu.InputTransparent = true;
			popOutMenu.Opacity = 0.0;
		}
	}
}
