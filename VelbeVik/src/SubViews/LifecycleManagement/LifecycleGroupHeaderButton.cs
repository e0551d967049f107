/*
 * Header tile for a lifecycle item group. It shows the group's name in the header font over the
 * controls background and draws a thin bottom border inset from both sides. Layout places the
 * title at a content-margin indent and centres it vertically.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Lifecycle;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.LifecycleManagement
{
    public class LifecycleGroupHeaderButton : TileButtonBase2
    {
        public LifecycleGroupHeaderButton()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            BackgroundColor = Colors.ControlsBackgroundColor();
        }

        protected override bool IsDrawable => true;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other kind of binding context leaves the current title unchanged.
            if (!(BindingContext is LifecycleItemGroup group))
                return;

            TitleLabel.Text = group.Name;

            MakeDirty();
            Invalidate();
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var borderHeight = ScaleDimension(0.5);
            // Phones and small screens use the narrower standard space as the border inset; other
            // devices use the content margin.
            var spacing = ScaleDimension(AppConstants.IsSmallScreen || Device.Idiom == TargetIdiom.Phone
                ? AppConstants.StandardSpace
                : AppConstants.ContentMargin);

            e.Surface.Canvas.DrawLine(new SKPoint(spacing, e.Info.Height - borderHeight),
                new SKPoint(e.Info.Width - spacing, e.Info.Height - borderHeight),
                Colors.BorderColor().ToSKColor().ToPaint());
        }

        /// <summary>
        /// The returned height is always four standard spaces, whatever the measured title size;
        /// the title is centred within the height passed in.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var totalHeight = (float)(AppConstants.StandardSpace * 2f);

            var titleSize = TitleLabel.MeasureText(width - AppConstants.ContentMargin * 2, height);

            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(AppConstants.ContentMargin, (height - titleSize.Height) / 2.0,titleSize.Width, titleSize.Height));
            }

            totalHeight += AppConstants.StandardSpace * 2f;

            return new Size(width, totalHeight);
        }
    }
}
