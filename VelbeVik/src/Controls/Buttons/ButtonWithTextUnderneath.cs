/*
 * Draws an icon centred above a title label and, when clicked while its command can execute,
 * briefly shrinks the control to 0.9 and scales it back. Layout measures the title first and
 * stores the content width in a field. DrawIcon later reads that field to centre the icon, so a
 * layout pass has to run before drawing.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class ButtonWithTextUnderneath : TileButton2
  {
    /// <summary>
    /// Content width without margins: the larger of the rounded-up title width and the icon width.
    /// For example, a title 73.2 wide and an icon 48 wide give 74.
    /// </summary>
    private double _controlWidth;

    private async void OnClicked(object sender, EventArgs eventArgs)
    {
      // With a command that cannot run, the click does nothing, not even the animation.
      if (!Command.CanExecute(null))
      {
        return;
      }

      // Simple wiggle effect.
      try
      {
        // Each scale step is skipped while the title label reports a running "ScaleTo" animation.
        // Any exception thrown while awaiting the animations is swallowed.
        if (!TitleLabel.AnimationIsRunning("ScaleTo"))
        {
          await this.ScaleTo(0.9, 60, Easing.CubicInOut);
        }

        if (!TitleLabel.AnimationIsRunning("ScaleTo"))
        {
          await this.ScaleTo(1, 60, Easing.CubicInOut);
        }
      }
      catch (Exception)
      {
        // Control got deleted, ignore
      }
    }

    protected override void OnHoverChanged(bool isHover)
    {
      base.OnHoverChanged(isHover);

      BackgroundColor = isHover ? HoverColor : Color.Transparent;
    }

    protected override void DrawIcon(SKCanvas canvas)
    {
      // A control with no size yet draws nothing.
      if (Width <= 0.0 || Height <= 0.0)
      {
        return;
      }

      // Centres the icon within the content width, offset by the left margin and placed at the top
      // margin.
      Icon?.DrawIcon(canvas, true, new SKPoint((float)(Margin.Left + (_controlWidth - Icon.ImageSize.Width) / 2.0), (float)Margin.Top));
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
      var titleWidth = TitleLabel.MeasureText(width - Margin.HorizontalThickness, double.PositiveInfinity);
      _controlWidth = Math.Max(Math.Ceiling(titleWidth.Width), Icon?.ImageSize.Width ?? 0f);

      if (shouldLayout)
      {
        // Centres the title horizontally within the content width and places it StandardSpace
        // below the icon, or directly under the top margin when there is no icon.
        TitleLabel.Layout(GetBounds(Margin.Left + (_controlWidth - titleWidth.Width) / 2.0, Margin.Top + (Icon?.ImageSize.Height ?? 0f) + AppConstants.StandardSpace, titleWidth.Width, titleWidth.Height));
      }

      var height2 = titleWidth.Height + AppConstants.StandardSpace + (Icon?.ImageSize.Height ?? 0f);
      return new Size(_controlWidth + Margin.HorizontalThickness, height2 + Margin.VerticalThickness);
    }
  }
}
