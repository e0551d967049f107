/*
 * Subclasses the Xamarin.Forms web view without adding any behaviour.
 */
namespace VelbeVik.Controls.BasicControls
{
	public class WebView : Xamarin.Forms.WebView
	{
		public WebView()
		{
		}
	}
}
