/*
 * Lays out a title label at the top and an embedded contact info button below it, inside a
 * one-unit border. The border's top edge starts just under the title. OnGoodLayout computes that
 * top edge into a field, and Draw scales it to pixels, so drawing depends on an earlier layout.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class DashboardContactInfoButton : TileButton2
  {
    private readonly ContactInfoButton _infoButton;

    /// <summary>
    /// Distance from the top of the control to the border, in layout units: the title height plus
    /// StandardSpace.
    /// </summary>
    private double _borderTop;

    public DashboardContactInfoButton()
    {
      TitleLabel.FontStyle = FontStyleProvider.FSHeader;

      _infoButton = new ContactInfoButton();
      Children.Add(_infoButton);
    }

    public override void Draw(object sender, SKPaintSurfaceEventArgs e)
    {
      var canvasRect = new SKRect(0, EmptyTileButton.ScaleDimension(_borderTop), e.Info.Width, e.Info.Height);
      var contentRect = canvasRect.RectBorder(1);

      // The border colour fills the whole area below the title first, then the background colour
      // is painted over the inset content rectangle.
      e.Surface.Canvas.DrawRect(canvasRect, Colors.BorderColor().ToSKColor().ToPaint());
      e.Surface.Canvas.DrawRect(contentRect, Colors.BackgroundColor().ToSKColor().ToPaint());
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
      var size = TitleLabel.MeasureText(width, height);
      if (shouldLayout)
      {
        TitleLabel.Layout(GetBounds(new Point(0, 0), size));
      }

      // The info button is offered 2 less in each direction, leaving room for one unit of border
      // on each side. It is then placed at (1, _borderTop + 1).
      var buttonSize = _infoButton.Measure(width - 2, height - 2).Request;
      _borderTop = size.Height + AppConstants.StandardSpace;
      if (shouldLayout)
      {
        _infoButton.Layout(new Rectangle(new Point(1, _borderTop + 1), buttonSize));
      }

      // Height is the border top plus the button height plus both border units. For example, a
      // 50-high button gives _borderTop + 52.
      return new Size(width, _borderTop + buttonSize.Height + 2);
    }
  }
}
