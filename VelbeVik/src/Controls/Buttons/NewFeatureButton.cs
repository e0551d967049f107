/*
 * Feature tile built from a PopOutMenu.NewFeature binding: an icon, a title label and a
 * description label, with an optional separator at the bottom. In compact mode the icon is centred
 * above the text. Otherwise it sits beside the title, on the left or on the right under
 * right-to-left, and is centred vertically against the title height. Layout records that title
 * height for Draw to use.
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
  public class NewFeatureButton : TileButton2
  {
    private readonly ExtendedLabel _descriptionLabel;
    private readonly ExtendedLabel _titleLabel;

    private bool _hasSeparator ;
    /// <summary>
    /// Title height from the most recent layout, read by Draw to centre the icon against the title.
    /// </summary>
    private double _titleHeight;

    public NewFeatureButton()
    {
      // Runs before the two labels are added, so they are not removed along with the inherited
      // views.
      ClearAllViews();

      HasSeparator = true;

      _titleLabel = new ExtendedLabel
      {
        FontStyle = FontStyleProvider.FSTileTitle,
        Ellipsis = Other.EllipsisMode.MultiLineClip
      };
      Children.Add(_titleLabel);

      _descriptionLabel = new ExtendedLabel
      {
        FontStyle = FontStyleProvider.FSTileSubtitle,
        Ellipsis = Other.EllipsisMode.MultiLineClip
      };
      Children.Add(_descriptionLabel);
    }

    public bool HasSeparator
    {
      get => _hasSeparator;
      set
      {
        _hasSeparator = value;
        // Marks the control dirty on every set, even when the value is unchanged.
        MakeDirty();
      }
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();

      if (!(BindingContext is PopOutMenu.NewFeature feature)) { return; }

      Icon = feature.Icon;
      _descriptionLabel.Text = feature.Description;
      _titleLabel.Text = feature.Title;
    }

    public override void Draw(object sender, SKPaintSurfaceEventArgs e)
    {
      e.Surface.Canvas.Clear();

      // If needed draw the separator line beneath the TileButton
      if (HasSeparator)
      {
        // The separator sits one scaled unit above the bottom edge and spans the full width.
        var y = e.Info.Rect.Bottom - EmptyTileButton.ScaleDimension(1);
        e.Surface.Canvas.DrawLine(new SKPoint(EmptyTileButton.ScaleDimension(e.Info.Rect.Left), y),
          new SKPoint(e.Info.Rect.Right, y), Colors.BorderColor().ToSKColor().ToPaint());
      }

      // If the icon is not set stop processing
      if (Icon == null)
      {
        return;
      }

      if (AppConstants.IsCompact)
      {
        // Compact mode centres the icon horizontally, ContentMargin below the top.
        Icon.DrawIcon(e.Surface.Canvas, true,
          new SKPoint(e.Info.Rect.Left + (float)((Width - Icon.ImageSize.Width) / 2.0), e.Info.Rect.Top + (float)AppConstants.ContentMargin));

        return;
      }

      // Left-to-right places the icon at ContentMargin. Right-to-left places it ContentMargin in
      // from the right edge.
      float x = !IsRightToLeft ? (float)AppConstants.ContentMargin : e.Info.Rect.Left + (float)(Width - AppConstants.ContentMargin - Icon.ImageSize.Width);

      var maxHeightForIconCentering = System.Math.Max(_titleHeight, Icon.ImageSize.Height);
      // Example: a title 40 high with a 24-high icon gives an offset of (40 - 24) / 2 = 8. When
      // the icon is taller than the title, the offset is 0.
      var titleCenterOffset = (maxHeightForIconCentering - Icon.ImageSize.Height) / 2.0;
      Icon.DrawIcon(e.Surface.Canvas, true, new SKPoint(x, (float)(e.Info.Rect.Top + AppConstants.ContentMargin + titleCenterOffset)));
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
      // Compact mode reserves the icon plus half a ContentMargin above the title. Non-compact mode
      // indents the labels past the icon instead. For example, with ContentMargin 16 and a 24-wide
      // icon, the labels start at 56.
      bool compact = AppConstants.IsCompact;

      // Height of the header icon and title.
      var headerHeight = AppConstants.ContentMargin + (compact && Icon != null ? Icon.ImageSize.Height + AppConstants.ContentMargin / 2.0 : 0.0);

      // Calculate left start point of the labels.
      var left = compact ? AppConstants.ContentMargin : 2.0 * AppConstants.ContentMargin + (Icon?.ImageSize.Width ?? 0f);

      // Measure and layout title and subtitle.
      var titleSize = _titleLabel.MeasureText(width - left - AppConstants.ContentMargin, height);

      // Measure the icon size.
      var iconSize = Icon?.ImageSize.Height ?? 0f;

      // In non-compact mode the header row is as tall as the taller of the title and the icon.
      var headerBasedHeight = compact ? titleSize.Height : System.Math.Max(titleSize.Height, iconSize);

      if (shouldLayout)
      {
        // Non-compact mode centres the title vertically within the header row. Compact mode starts
        // the title right after the icon block.
        _titleLabel.Layout(GetBounds(left, headerHeight + (compact ? 0 : (headerBasedHeight - titleSize.Height) / 2.0),
          titleSize.Width, titleSize.Height));
      }

      _titleHeight = titleSize.Height;
      // The description starts StandardSpace below the header row.
      headerHeight += AppConstants.StandardSpace + headerBasedHeight;

      var descriptionSize = _descriptionLabel.MeasureText(width - left - AppConstants.ContentMargin, height);

      if (shouldLayout)
      {
        _descriptionLabel.Layout(GetBounds(left, headerHeight, descriptionSize.Width, descriptionSize.Height));
      }

      // Total height = header height + margin between header and subtitle +
      // description height + margin between description and the separator.
      headerHeight += AppConstants.ContentMargin + descriptionSize.Height;

      // The returned height includes ContentMargin below the description. The width is always the
      // offered width.
      return new Size(width, headerHeight);
    }
  }
}
