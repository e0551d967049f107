/*
 * Progress bar in dashboard colours that treats any progress of 1.0 or more as completion. On
 * completion it switches to the indeterminate display in UnknownCompletedColor and shows zero
 * progress. The earlier unknown colour comes back once a value below 1.0 is set.
 */
using VelbeVik.Controls.BasicControls;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class DashboardProgressBar : ConnectProgressBar
  {
    /// <summary>
    /// UnknownColor as it was before completion. It is null whenever the completed colour is not in
    /// use.
    /// </summary>
    private SKColor? _originalUnknownColor;

    public SKColor UnknownCompletedColor { get; set; }

    public DashboardProgressBar()
    {
      BackgroundColor = Colors.GrayLight;

      MainColor = Colors.DarkRed.ToSKColor();
      UnknownColor = Colors.ControlsGrayColor().ToSKColor();
      UnknownCompletedColor = Colors.DarkRed.ToSKColor();

      NoFrame = true;
    }

    public override double Progress
    {
      get => base.Progress;
      set
      {
        if (value >= 1.0)
        {
          _originalUnknownColor = UnknownColor;
          UnknownColor = UnknownCompletedColor;
          IsUnknown = true;

          // Completion is shown through IsUnknown and the swapped colour, not through the progress
          // value, which is stored as 0.
          base.Progress = 0;
          return;
        }

        if (_originalUnknownColor != null)
        {
          UnknownColor = _originalUnknownColor.Value;
          _originalUnknownColor = null;
        }

        base.Progress = value;
      }
    }
  }
}
