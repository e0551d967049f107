/*
 * Stack button that shows an icon centred at the top with a centred title below it, filled from a
 * MyBusinessButtonStackItem binding context. Layout grows the vertical margin so that a short
 * title still gives a button at least ButtonSize high. The same margin separates the icon from the
 * title.
 */
using VelbeVik.Controls.Dashboard;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class MyBusinessButton : BaseStackButton
  {
    public MyBusinessButton()
    {
      TitleLabel.FontStyle = FontStyleProvider.FSStandardBold;
      TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
      // If screen is small use same setting as compact side bar.
      TitleLabel.VerticalTextAlignment = AppConstants.IsSmallScreen ? TextAlignment.Center : TextAlignment.Start;

      base.OnSizeAllocated(width, height);
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();

      // Any other binding context leaves the icon and text unchanged.
      if (!(BindingContext is MyBusinessButtonStackItem item)) { return; }

      Icon = SvgImageProvider.GetImageProxyByKey(item.ContentItem);
      Text = item.Title;
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
      double minMarginHeight = AppConstants.StandardSpace * 2;
      var marginHeight = minMarginHeight;
      var marginWidth = marginHeight;

      var titleSize = TitleLabel.MeasureText(width - marginWidth * 2, double.PositiveInfinity);

      // Example with StandardSpace 8: the minimum margin is 16. A title 20 high with ButtonSize 80
      // gives 16 * 2 + 20 < 80, so the margin grows to (80 - 20) / 2 = 30.
      if (minMarginHeight * 2 + titleSize.Height < AppConstants.ButtonSize)
      {
        marginHeight = (AppConstants.ButtonSize - titleSize.Height) / 2.0;
      }

      // margin2X accumulates the y position: top margin, then icon height plus margin, then title
      // position. After the title it adds the title height and bottom margin to give the total
      // height.
      var margin2X = marginHeight;
      if (Icon != null)
      {
        margin2X += Icon.ImageSize.Height + marginHeight;
      }

      var titleX2 = (width - titleSize.Width) / 2;
      if (shouldLayout)
      {
        TitleLabel.Layout(new Rectangle(titleX2, margin2X, titleSize.Width, titleSize.Height));
      }

      margin2X += titleSize.Height + marginHeight;

      return new Size(width, margin2X);
    }

    public override void Draw(object sender, SKPaintSurfaceEventArgs e)
    {
      base.Draw(sender, e);

      // The icon is centred horizontally at a y of twice StandardSpace, after the base drawing.
      Icon?.DrawIcon(e.Surface.Canvas, true, new SKPoint((float)(Width - Icon.ImageSize.Width) / 2.0f, AppConstants.StandardSpace * 2.0f));
    }
  }
}
