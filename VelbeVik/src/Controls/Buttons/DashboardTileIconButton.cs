/*
 * Tile that paints only its icon. When LabelsVisible is set, the icon and a centred,
 * character-wrapped title are centred together vertically. Otherwise the title is moved off-screen
 * and the icon draws without translation. Layout stores the icon offset in IconTranslationPoint,
 * and Draw passes it to the icon.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class DashboardTileIconButton : TileButton2
  {
    /// <summary>
    /// Icon offset computed by layout. Null means the icon is drawn untranslated.
    /// </summary>
    protected SKPoint? IconTranslationPoint = null;

    public DashboardTileIconButton()
    {
      DisabledTextColor = Colors.ColorDisabledButtonText();

      TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
      TitleLabel.LineBreakMode = LineBreakMode.CharacterWrap;

      TitleLabel.FontStyle = FontStyleProvider.FSStandard;
    }

    public bool LabelsVisible { get; set; }

    public override void Draw(object sender, SKPaintSurfaceEventArgs e)
    {
      Icon?.DrawIcon(e.Surface.Canvas, true, IconTranslationPoint);
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
      var labelSize = Size.Zero;

      if (!string.IsNullOrEmpty(TitleLabel.Text))
      {
        // An empty title keeps labelSize at zero, so no label height or gap is reserved. The label
        // width leaves StandardSpace on each side.
        labelSize = TitleLabel.MeasureText(width - 2f * AppConstants.StandardSpace, double.PositiveInfinity);
      }

      if (LabelsVisible)
      {
        var x = (float)(width - Icon.ImageSize.Width) / 2f;
        // Centres the icon-plus-label block vertically. For example, with height 100, icon 40,
        // label 30 and a StandardSpace of 8: y = (100 - 40 - (30 + 4)) / 2 = 13.
        var y = (float)(height - Icon.ImageSize.Height - (labelSize.IsZero ? 0f : labelSize.Height + AppConstants.StandardSpace / 2f)) / 2f;

        IconTranslationPoint = new SKPoint(x, y);
        if (!string.IsNullOrEmpty(TitleLabel.Text))
        {
          // The title starts half a StandardSpace below the icon's bottom edge.
          TitleLabel.Layout(GetBounds(AppConstants.StandardSpace, y + Icon.ImageSize.Height + AppConstants.StandardSpace / 2f, width - 2f * AppConstants.StandardSpace, labelSize.Height));
        }
      }
      else
      {
        IconTranslationPoint = null;
        // A 1x1 rectangle at (-1, -1) keeps the title out of view while labels are hidden.
        TitleLabel.Layout(GetBounds(-1, -1, 1, 1));
      }

      // The tile always reports the full size it is offered.
      return new Size(width, height);
    }
  }
}
