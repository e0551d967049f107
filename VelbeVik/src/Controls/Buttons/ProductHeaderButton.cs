/*
 * Header button with an icon at the left edge, centred vertically, and a title label beside it.
 * The background reflects pressed and hovered state. Layout has two modes: WidthAndHeightUpTo
 * sizes the button to its content width, and any other constraint takes the full width. Measuring
 * returns the larger of label and icon height rounded up, while a layout pass uses the offered
 * height and centres the label in it.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class ProductHeaderButton : TileButton2
  {
    public ProductHeaderButton()
    {
      TitleLabel.FontStyle = FontStyleProvider.FSIconBold;
    }

    public ImageProxy IconSource { get; set; }

    public override void Draw(object sender, SKPaintSurfaceEventArgs e)
    {
      // A surface with no size skips drawing.
      if (e.Info.Size == SKSize.Empty)
      {
        return;
      }

      e.Surface.Canvas.Clear(IsPressed ? Colors.SimplePressedColor().ToSKColor() : IsHovered ? Colors.SimpleHoverColor().ToSKColor() : Colors.BackgroundColor().ToSKColor());
      // The icon is always drawn at x 0. Its height is scaled to pixels before it is centred in
      // the pixel height.
      IconSource.DrawIcon(e.Surface.Canvas, true, new SKPoint(0, (e.Info.Height - EmptyTileButton.ScaleDimension(IconSource.ImageSize.Height)) / 2));
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
      if (measureConstraint == MeasureConstraint.WidthAndHeightUpTo)
      {
        // In content-sized mode the label width excludes the icon and its gap in both text
        // directions.
        var labelSize = TitleLabel.MeasureText(width - AppConstants.StandardSpace - IconSource.ImageSize.Width, height);
        var measureHeight = System.Math.Ceiling(System.Math.Max(labelSize.Height, IconSource.ImageSize.Height));

        if (shouldLayout)
        {
          // A layout pass takes the full offered height. For example, height 40 with an 18-high
          // label puts the label at ceil(11) = 11.
          measureHeight = height;
          var left = IsRightToLeft ? 0 : IconSource.ImageSize.Width + AppConstants.StandardSpace;
          TitleLabel.Layout(GetBounds(left, System.Math.Ceiling((measureHeight - labelSize.Height) / 2), labelSize.Width, labelSize.Height));
        }

        return new Size(labelSize.Width + AppConstants.StandardSpace + IconSource.ImageSize.Width, measureHeight);
      }
      else
      {
        // Under right-to-left the label starts at 0 and so is offered the full width.
        var left = IsRightToLeft ? 0 : IconSource.ImageSize.Width + AppConstants.StandardSpace;
        var labelSize = TitleLabel.MeasureText(width - left, height);
        var measureHeight = System.Math.Ceiling(System.Math.Max(labelSize.Height, IconSource.ImageSize.Height));

        if (shouldLayout)
        {
          measureHeight = height;
          TitleLabel.Layout(GetBounds(left, System.Math.Ceiling((measureHeight - labelSize.Height) / 2), labelSize.Width, labelSize.Height));
        }

        return new Size(width, measureHeight);
      }
    }
  }
}
