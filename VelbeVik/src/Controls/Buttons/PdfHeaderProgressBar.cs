/*
 * Progress bar variant with fixed background and main colours and no frame, all set in the
 * constructor.
 */
using VelbeVik.Controls.BasicControls;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class PdfHeaderProgressBar : ConnectProgressBar
  {
    public PdfHeaderProgressBar()
    {
      BackgroundColor = Colors.GrayEclipse;

      MainColor = Colors.BlueGreen1.ToSKColor();

      NoFrame = true;
    }
  }
}
