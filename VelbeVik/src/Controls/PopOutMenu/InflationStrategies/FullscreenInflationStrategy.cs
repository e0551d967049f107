/*
 * Pop-out strategy that fills the parent view less the menu's own Margin, fading in over 250 ms
 * after Prepare has hidden the menu and blocked input.
 */
using System;
using System.Threading.Tasks;

using VelbeVik.Services.Utilities.Messaging;

using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.InflationStrategies
{
	public class FullscreenInflationStrategy : IPopOutInflationStrategy
	{
		public async Task Execute(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint)
		{
			await menu.FadeTo(1.0, 250, Easing.CubicInOut);
			menu.InputTransparent = false;
		}

		/// <summary>
		/// A 400 x 300 parent with a margin of 10 all round gives bounds (10, 10, 380, 280).
		/// </summary>
		public Rectangle GetPopOutBounds(IPopOutMenuBase menu, Rectangle parentViewRect, Point hintPoint) =>
			new Rectangle(menu.Margin.Left, menu.Margin.Top, parentViewRect.Width - menu.Margin.HorizontalThickness, parentViewRect.Height - menu.Margin.VerticalThickness);

		public void Prepare(IPopOutMenuBase popOutMenu)
		{
			popOutMenu.InputTransparent = true;
			popOutMenu.Opacity = 0.0;
		}
	}
}
