/*
 * Menu row painted on a canvas with four parts. The background depends on pressed and hovered
 * state, and the icon has enabled and disabled variants. There is an optional separator at the
 * bottom and a red dot at the icon's corner for marked or new content. Layout places the title,
 * and an optional subtitle, beside the icon and records the icon rectangle that Draw uses. Enabled
 * state is copied locally by EnabledChanged, which also requests a redraw.
 */
using System;
using VelbeVik.Controls.AZView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class HamburgerMenuButton : AZViewCellButton
  {
    /// <summary>
    /// Queried on every draw. Both callbacks default to false, so no dot appears unless they are
    /// replaced.
    /// </summary>
    public Func<bool> CanBeMarked { get; set; } = () => false;

    public Func<bool> IsNewContentAvailable { get; set; } = () => false;

    public HamburgerMenuButton()
    {
      SubtitleLabel.FontStyle = FontStyleProvider.FSMenuSubItem;
      TitleLabel.FontStyle = FontStyleProvider.FSMenuItem;

      TitleLabel.Justify = true;
    }

    public bool HasSeparator { get; set; }
    public ImageProxy DisabledIcon { get; set; }
    public ImageProxy EnabledIcon { get; set; }
    /// <summary>
    /// Local copy of the enabled state. It picks the icon variant and gates the hover colour and
    /// the marked dot.
    /// </summary>
    private bool _enabled;
    /// <summary>
    /// Icon bounds in layout units. They are only set when OnGoodLayout runs with shouldLayout.
    /// </summary>
    private SKRect _imageRectangle;

    protected override void EnabledChanged(bool enabledState)
    {
      _enabled = enabledState;
      Invalidate();
    }

    public override void Draw(object sender, SKPaintSurfaceEventArgs e)
    {
      var r = e.Info.Rect;
      var c = e.Surface.Canvas;

      // Falls back to EnabledIcon when no DisabledIcon is set.
      var i = (_enabled ? EnabledIcon : DisabledIcon) ?? EnabledIcon;

      // Background colors.
      c.Clear(IsPressed ? Colors.SimplePressedColor().ToSKColor() : IsHovered && _enabled ? Colors.SimpleHoverColor().ToSKColor() : BackgroundColor.ToSKColor());

      // Icon.
      i.DrawIcon(c, true, new SKPoint(_imageRectangle.Left, _imageRectangle.Top));

      // Separator line.
      if (HasSeparator)
      {
        // The separator is inset by twice StandardSpace on each side, scaled to pixels, and drawn
        // on the last pixel row.
        var leftRightMargin = EmptyTileButton.ScaleDimension(AppConstants.StandardSpace * 2);
        c.DrawLine(new SKPoint(leftRightMargin, r.Height - 1), new SKPoint(r.Width - leftRightMargin, r.Height - 1), Colors.BorderColor().ToSKColor().ToPaint());
      }

      // New content shows the dot even when the row is disabled. The marked state only shows it
      // when enabled.
      if ((_enabled && CanBeMarked.Invoke()) || IsNewContentAvailable.Invoke())
      {
        // A zero-length stroke with a round cap of width 10 renders as a filled dot. Its centre
        // sits 5 units in from the icon's bottom-right corner, scaled to pixels.
        c.DrawPoint(EmptyTileButton.ScaleDimension(_imageRectangle.Right - 5), EmptyTileButton.ScaleDimension(_imageRectangle.Bottom - 5), new SKPaint
        {
          Color = Colors.Red.ToSKColor(),
          Style = SKPaintStyle.Stroke,
          StrokeCap = SKStrokeCap.Round,
          StrokeWidth = EmptyTileButton.ScaleDimension(10),
          IsAntialias = true
        });
      }
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
      var icon = _enabled ? EnabledIcon : DisabledIcon;
      // Same fallback as in Draw, so a missing DisabledIcon uses EnabledIcon here too.
      icon = icon ?? EnabledIcon;

      // Calculate the required layout area.
      var textSize = TitleLabel.MeasureText(width, height);

      // Margins must be allocated for icon and menu item in view.
      var doubleMargin = 2 * AppConstants.StandardSpace;

      // Calculate start of text.
      var textStart = doubleMargin * 2 + icon.ImageSize.Width;

      // Calculate the minimum height required.
      var minimumHeight = Math.Max(AppConstants.MenuItemHeight, Math.Max(textSize.Height, icon.ImageSize.Height) + doubleMargin);
      // Only layout passes widen this to the subtitle width. A measure-only pass returns a width
      // based on the title alone.
      var textWidth = textSize.Width;

      if (shouldLayout)
      {
        var subTitleSize = SubtitleLabel.MeasureText(width, height);
        textWidth = Math.Max(textWidth, subTitleSize.Width);
        // With a subtitle, the title and subtitle stack downward from the top margin. Without one,
        // the title is centred vertically within minimumHeight and the subtitle is hidden.
        if (!string.IsNullOrEmpty(SubtitleLabel.Text))
        {
          SubtitleLabel.IsVisible = true;
          // Layout labels accordingly.
          TitleLabel.Layout(GetBounds(textStart, doubleMargin, textSize.Width, textSize.Height));
          SubtitleLabel.Layout(GetBounds(textStart, doubleMargin + textSize.Height, subTitleSize.Width, subTitleSize.Height));
        }
        else
        {
          SubtitleLabel.IsVisible = false;
          TitleLabel.Layout(GetBounds(textStart, (minimumHeight - textSize.Height) / 2.0, textSize.Width, textSize.Height));
        }
        // Calculate and set icon position relative to the label position.
        var imageLeft = IsRightToLeft ? (float)width - doubleMargin - icon.ImageSize.Width : doubleMargin;
        // The icon is centred vertically within minimumHeight. It sits at the right margin under
        // right-to-left and at the left margin otherwise.
        var imageTop = (float)(minimumHeight - icon.ImageSize.Height) / 2.0f;
        _imageRectangle = new SKRect(imageLeft, imageTop, imageLeft + icon.ImageSize.Width, imageTop + icon.ImageSize.Height);
      }

      // Example with StandardSpace 8, a 24-wide icon and 100 of text: doubleMargin is 16 and
      // textStart is 56. The width is then 56 + 100 + 24 + 16 + SafeArea.Right, capped at the
      // offered width. The height is truncated to a whole number.
      return new Size(Math.Min(textStart + textWidth + icon.ImageSize.Width + doubleMargin + SafeArea.Right, width), (int)minimumHeight);
    }
  }
}
