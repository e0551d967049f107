/*
 * Toggle tile for one option given as a (value, text key) pair. The text key is localised for
 * display, and the value serves as command parameter and automation id. Each tap flips IsSelected,
 * which also switches the tile Kind, then forwards the value to the shared selection command and
 * repaints. The tile is filled red when selected and with the background colour otherwise, and is
 * framed by a one-pixel border.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class SelectableTileButton : TileButton2
  {
    private readonly DelegateCommand _genericSelectionCommand;
    private readonly SKColor _activeColor;
    private readonly SKColor _inactiveColor;

    private bool _isSelected;

    public SelectableTileButton(Tuple<string, string> option, DelegateCommand genericSelectionCommand)
    {
      _activeColor = Colors.Red.ToSKColor();
      _inactiveColor = Colors.BackgroundColor().ToSKColor();
      _genericSelectionCommand = genericSelectionCommand;

      Text = option.Item2.Localize();
      CommandParameter = option.Item1;
      // The tile's own command wraps the shared one, so the selection state flips before the
      // option is forwarded.
      Command = new DelegateCommand<string>(SelectionChanged);
      FontStyle = FontStyleProvider.FSStandard;
      AutomationId = option.Item1;
    }

    private void SelectionChanged(string option)
    {
      IsSelected = !IsSelected;
      // With no shared command, only the local toggle and repaint happen.
      _genericSelectionCommand?.Execute(option);
      Invalidate();
    }

    public override void Draw(object sender, SKPaintSurfaceEventArgs e)
    {
      var c = e.Surface.Canvas;
      var r = e.Info.Rect;

      c.Clear(GetCurrentSelectionColor());

      // The right and bottom edges are drawn one pixel in, so the stroke stays on the surface.
      var path = new SKPath();
      path.MoveTo(new SKPoint(r.Left, r.Top));
      path.LineTo(new SKPoint(r.Right - 1, r.Top));
      path.LineTo(new SKPoint(r.Right - 1, r.Bottom - 1));
      path.LineTo(new SKPoint(r.Left, r.Bottom - 1));
      path.Close();

      c.DrawPath(path, Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke));
    }

    private SKColor GetCurrentSelectionColor()
    {
      return IsSelected ? _activeColor : _inactiveColor;
    }

    /// <summary>
    /// Setting this directly updates Kind but does not invalidate. Only a tap through
    /// SelectionChanged repaints.
    /// </summary>
    public bool IsSelected
    {
      get => _isSelected;
      set
      {
        _isSelected = value;
        Kind = value ? TileButtonStyle.Secondary : TileButtonStyle.Tertiary;
      }
    }
  }
}
