/*
 * Configures a frameless progress bar for the web view top bar, taking its main and unknown colors
 * from the palette and matching the top bar background.
 */
using VelbeVik.Controls.BasicControls;
using SkiaSharp.Views.Forms;

namespace VelbeVik.Controls.Buttons
{
    public class WebViewProgressBar : ConnectProgressBar
    {
        public WebViewProgressBar()
        {
            MainColor = Colors.ProgressBarMainColor().ToSKColor();
            UnknownColor = Colors.ProgressBarUnknownColor().ToSKColor();
            BackgroundColor = Colors.WebViewTopBarBackgroundColor();
            NoFrame = true;
        }
    }
}
