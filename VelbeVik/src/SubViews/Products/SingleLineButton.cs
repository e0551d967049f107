/*
 * One row of a single-line list: an icon at the start, a one-line title and an optional subtitle,
 * and an "open" button at the row's end. OnGoodLayout measures these parts, places them when
 * asked, and returns the row height. DrawIcon centers the icon vertically and puts it at the right
 * edge in right-to-left layouts. Draw adds a separator line along the top of the row.
 */
using VelbeVik.Controls.AZView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class SingleLineButton : AZViewCellButton
    {
        /// <summary>
        /// Input-transparent, so a tap on it reaches the row's own command instead.
        /// </summary>
        readonly GoToButton _openButton;

        public SingleLineButton(string linkText)
        {
            TitleLabel.Ellipsis = EllipsisMode.SingleLineEllipsis;
            TitleLabel.FontStyle = FontStyleProvider.FSMenuSubItem;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;

            SubtitleLabel.Ellipsis = EllipsisMode.SingleLineEllipsis;
            SubtitleLabel.FontStyle = FontStyleProvider.FSIcon;

            _openButton = new GoToButton
            {
                Text = string.IsNullOrEmpty(linkText) ? "ProductView_Document_Open".Localize() : linkText,
                Icon = SvgImageProvider.ShowMoreIconSource,
                InputTransparent = true
            };
            Children.Add(_openButton);

            // A zero margin makes the top separator span the full width.
            SeparatorMargin = 0;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var openButtonSize = _openButton.Measure(width, height).Request;
            var openButtonWidth = openButtonSize.Width + AppConstants.StandardSpace * 3;

            // The title width leaves out the icon, three standard spaces and the open button.
            var titleSize = TitleLabel.MeasureText(width - Icon.ImageSize.Width - AppConstants.StandardSpace * 3 - openButtonSize.Width, height);
            // The subtitle width leaves out the open button plus its three spaces, and one
            // ButtonSize more.
            var subtitleWidth = width - openButtonWidth - AppConstants.ButtonSize;
            // An empty subtitle measures as Size.Zero, which later centers the title.
            Size subtitleSize = string.IsNullOrEmpty(SubtitleLabel.Text) ? Size.Zero : SubtitleLabel.MeasureText(subtitleWidth, height);
            float topMargin = AppConstants.StandardSpace;

            // Compact layout wins over the platform checks; the title-height case is reached only
            // on other platforms when not compact.
            if (AppConstants.IsCompact)
            {
                topMargin = AppConstants.StandardSpace * 2;
            }
            else if (Device.RuntimePlatform == "Android")
            {
                topMargin = AppConstants.StandardSpace * 1.5f;
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                topMargin = AppConstants.StandardSpace * 1.25f;
            }
            else if (titleSize.Height > 2 * AppConstants.StandardSpace)
            {
                topMargin = AppConstants.StandardSpace * 0.75f;
            }

            // The row height is the taller of title and icon, plus 2.5 standard spaces, but never
            // less than PushButtonHeight. For example, with a standard space of 8, a 20-high title
            // and a 24-high icon give 44.
            double padding = Math.Max(titleSize.Height, Icon.ImageSize.Height) + AppConstants.StandardSpace * 2.5;

            if (padding < AppConstants.PushButtonHeight)
            {
                padding = AppConstants.PushButtonHeight;
            }

            float titleY = topMargin;

            //if no subtitle is available, center title vertically
            if (subtitleSize == Size.Zero)
            {
                // For example, a 48-high row with a 20-high title puts the title at y = 14.
                titleY = (float)(padding - titleSize.Height) / 2;
            }

            // The subtitle sits topMargin above the row's bottom.
            double subtitleY = padding - subtitleSize.Height - topMargin;

            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(Icon.ImageSize.Width + AppConstants.StandardSpace * 2, titleY, titleSize.Width, titleSize.Height));
                SubtitleLabel.Layout(GetBounds(Icon.ImageSize.Width + AppConstants.StandardSpace * 2, subtitleY, subtitleSize.Width, subtitleSize.Height));

                // The open button is flush with the right edge and centered vertically.
                _openButton.Layout(GetBounds(new Point(width - openButtonSize.Width, (padding - openButtonSize.Height) / 2), openButtonSize));
            }

            return new Size(width, padding);
        }

        protected override void DrawIcon(SKCanvas canvas)
        {
            float x;
            if (this.IsRightToLeft)
            {
                // In right-to-left layouts the icon is drawn at the right edge, one standard space
                // in.
                x = (float)this.Width - AppConstants.StandardSpace - Icon.ImageSize.Width;
            }
            else
            {
                x = AppConstants.StandardSpace;
            }

            Icon?.DrawIcon(canvas, true, new SKPoint(x, (float)(Height - Icon.ImageSize.Height) / 2), false, false);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);
            var fillPaint = Colors.BorderColor().ToSKColor().ToPaint();
            // The line is drawn at a y equal to its stroke width, along the top of the row, and
            // inset by the scaled SeparatorMargin at both ends.
            e.Surface.Canvas.DrawLine(new SKPoint(ScaleDimension(SeparatorMargin), fillPaint.StrokeWidth),
                                      new SKPoint(e.Info.Width - ScaleDimension(SeparatorMargin), fillPaint.StrokeWidth),
                                      fillPaint);
        }
    }
}
