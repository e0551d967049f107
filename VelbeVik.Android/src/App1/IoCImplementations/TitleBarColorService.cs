/*
 * Sets the current activity's status bar to the app's default or return-to-sales colour and
 * records the chosen colour in CurrentColor. The colour is applied only when the current activity
 * is the app's MainActivity, though CurrentColor is updated either way.
 */
using Android.App;
using VelbeVik.Utilities;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using VelbeVik;
using VelbeVik.Android;

namespace App1.IoCImplementations
{
	public class TitleBarColorService : ITitleBarColorService
	{	
		private static Activity _context => CrossCurrentActivity.Current.Activity;
		public Color? CurrentColor { get; set; }

		public void SwitchToDefaultColor()
		{
			CurrentColor = AppConstants.ColorDravevioBlack;
			SetTitleBarColor(CurrentColor.Value);
		}

		public void SwitchToReturnToSalesModeColor()
		{
			CurrentColor = AppConstants.ColorDravevioRed;
			SetTitleBarColor(CurrentColor.Value);
		}

		private static void SetTitleBarColor(Color color)
		{
			(_context as MainActivity)?.Window.SetStatusBarColor(color.ToAndroid());
		}
	}
}
