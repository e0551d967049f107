/*
 * A dashboard shortcut tile. It draws a 32-unit icon centred horizontally and a little above the
 * vertical middle, places a title of up to two lines centred in the space below it, and adds a red
 * dot at the icon's lower-right corner when new content is reported. The binding context supplies
 * the title, icon, automation id and new-content check.
 */
using System;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class ShortcutsButton : BaseStackButton
    {
        /// <summary>
        /// Called on every draw, so the red dot follows the current state without rebinding.
        /// </summary>
        private Func<bool> _isNewContentIconVisible;
        const float IconSize = 32;

        public ShortcutsButton() : base()
        {
            BackgroundColor = Colors.BackgroundColor();
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            TitleLabel.Ellipsis = EllipsisMode.MultiLineClip;
            TitleLabel.MaxLines = 2;


        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext is ShortcutsButtonItem bindingItem)
            {
                TitleLabel.Text = bindingItem.Title?.Trim();
                AutomationId = bindingItem.NavigationKey.ToString();
                Icon = bindingItem.Icon;

                if (Icon != null)
                {
                    // Taking the larger ratio makes the shorter side fill the 32-unit box. A 64x16
                    // image gives h = 2 and w = 0.5, so the scale is 2 and the icon becomes
                    // 128x32.
                    var h = (float)(IconSize / Icon.ImageSize.Height);
                    var w = (float)(IconSize / Icon.ImageSize.Width);
                    Icon.Scale = Math.Max(h, w);

                }
                _isNewContentIconVisible = bindingItem.IsNewContentAvailable;

            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var titleSize = TitleLabel.MeasureText(Double.PositiveInfinity, Double.PositiveInfinity);

            // The title is remeasured with a padded width only when its single-line width does not
            // fit. This lets the two-line clip take effect.
            if (titleSize.Width > width - AppConstants.StandardSpace)
            {
                titleSize = TitleLabel.MeasureText(width - 2 * AppConstants.StandardSpace, Double.PositiveInfinity);
            }

            // The icon top sits at 90% of the centred position, so the icon bottom is that value
            // plus IconSize. For a height of 100: 34 * 0.9 + 32 = 62.6. The title is then centred
            // in the space between the icon and the bottom edge.
            var titleTop = ((height - IconSize) / 2) * 0.9 + IconSize;

            TitleLabel.Layout(GetBounds((width - titleSize.Width) / 2, titleTop + ((height - titleTop - titleSize.Height) / 2), titleSize.Width, titleSize.Height));
            return new Size(width, height);
        }
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);
            var iconLeft = (float)((Width - IconSize) / 2);
            // Uses the same formula as the layout, so the icon and the title stay aligned.
            var iconTop = (float) ((Height - IconSize) / 2 *.9) ;

            Icon?.DrawIcon(e.Surface.Canvas, IsEnabled,new SKPoint(iconLeft,iconTop) ); 

            if (_isNewContentIconVisible != null && _isNewContentIconVisible())
            {
                var paint = new SKPaint
                {
                    Color = Colors.Red.ToSKColor(),
                    Style = SKPaintStyle.Stroke,
                    StrokeCap = SKStrokeCap.Round,
                    StrokeWidth = ScaleDimension(10),
                    IsAntialias = true
                };
                // A round-capped stroke 10 units wide draws a dot centred on the icon's
                // lower-right corner. The coordinates go through ScaleDimension, like the stroke
                // width.
                e.Surface.Canvas.DrawPoint(ScaleDimension(iconLeft + IconSize), ScaleDimension(iconTop + IconSize), paint);
            }
        }
    }
}
