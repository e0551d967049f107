/*
 * Draws a list tile with an optional icon, a title, an optional grey subtitle and a thin separator
 * along the bottom. Layout measures both labels against the width left over after the icon and
 * margins. It stacks the labels and centres the text block vertically in a height that is never
 * less than the icon plus four standard spaces. The icon is drawn at a fixed offset from the left
 * edge, or from the right edge in right-to-left mode.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.AZView
{
    public class AZViewCellButton : TileButton2
    {

        public bool IconEnabled { get; set; } = true;

        public bool IsAvailableOffline { get; set; }

        public bool IsUpdated { get; set; }

        /// <summary>
        /// Filled by CalculateSize at the start of each OnGoodLayout and reused when the labels are
        /// placed.
        /// </summary>
        protected Size TitleLabelSize;
        protected Size SubtitleLabelSize;

        protected readonly ExtendedLabel SubtitleLabel;

        public AZViewCellButton()
        {
            Kind = TileButton2.TileButtonStyle.SimpleHover;

    


            TitleLabel.FontStyle = FontStyleProvider.FSLarger;
            SubtitleLabel = new ExtendedLabel
            {
                Text = string.Empty,

                FontStyle = FontStyleProvider.FSStandard
            };
            Children.Add(SubtitleLabel);

            SubtextColor = Colors.GrayTextColor();
        }

        public Color SubtextColor
        {
            set => SubtitleLabel.TextColor = value;
            get => SubtitleLabel.TextColor;
        }

        /// <summary>
        /// Write-only; setting it marks the control dirty so the new text is drawn.
        /// </summary>
        public string SubText
        {
            set
            {
                SubtitleLabel.Text = value;
                MakeDirty();
            }
        }

        public bool ShowBottomLine { get; set; } = true;

        /// <summary>
        /// Inset of the separator from both edges, in layout units; Draw scales it to canvas
        /// pixels.
        /// </summary>
        public double SeparatorMargin { get; set; } = AppConstants.StandardSpace * 2;

        public int IconLeftMargin { get; set; } = 0;

        protected override void DrawIcon(SKCanvas canvas)
        {
            // In right-to-left mode the icon's right edge is two standard spaces from the
            // control's right edge; otherwise its left edge is two standard spaces plus
            // IconLeftMargin in from the left.
            float iconOriginX = IsRightToLeft
                ? (float)Width - Icon.ImageSize.Width - 2 * AppConstants.StandardSpace
                : AppConstants.StandardSpace * 2 + IconLeftMargin;

            Icon?.DrawIcon(canvas, IconEnabled, new SKPoint(iconOriginX, AppConstants.StandardSpace * 2), false, IsAvailableOffline,
                IsUpdated);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            CalculateSize(width);

            // The height is 2S of padding, the title, S plus the subtitle when it has visible
            // text, and another 2S of padding, where S is the standard space.
            double totalHeight = AppConstants.StandardSpace * 2;
            totalHeight += TitleLabelSize.Height;

            if (!string.IsNullOrWhiteSpace(SubtitleLabel.Text))
            {
                totalHeight += AppConstants.StandardSpace;
                totalHeight += SubtitleLabelSize.Height;
            }

            totalHeight += AppConstants.StandardSpace * 2;

            double height4Centering = totalHeight;

            // Short rows are raised to fit the icon: with S = 8, a 20-high title alone gives 52, a
            // 40-high icon lifts that to 72, and the title is then placed at y = round((72 - 20) /
            // 2) = 26.
            if (height4Centering < AppConstants.StandardSpace * 4 + (Icon?.ImageSize.Height ?? 0))
            {
                totalHeight = AppConstants.StandardSpace * 4 + (Icon?.ImageSize.Height ?? 0);
            }

            var titleContentHeight = TitleLabelSize.Height;
            if (SubtitleLabelSize.Height > 0)
            {
                titleContentHeight += SubtitleLabelSize.Height + AppConstants.StandardSpace;
            }

            double originY = Math.Round((((totalHeight) - titleContentHeight) / 2));

            // The text starts 2S to the right of where the icon ends, since the icon begins at 2S
            // plus the same IconLeftMargin.
            double originX = AppConstants.StandardSpace * 4 + (Icon?.ImageSize.Width ?? 0) + IconLeftMargin;
            TitleLabel.Layout(GetBounds(originX, originY, TitleLabelSize.Width, TitleLabelSize.Height));

            originY += TitleLabelSize.Height;
            if (!string.IsNullOrWhiteSpace(SubtitleLabel.Text))
            {
                originY += AppConstants.StandardSpace;
                originY = Math.Round(originY);
                SubtitleLabel.Layout(GetBounds(originX, originY, SubtitleLabelSize.Width, SubtitleLabelSize.Height));
            }

            return new Size(width, totalHeight);
        }

        protected virtual void CalculateSize(double width)
        {
            double finalTextWidth = CalculateTextWidth(width);

            TitleLabelSize = TitleLabel.MeasureText(finalTextWidth, double.PositiveInfinity);
            SubtitleLabelSize = SubtitleLabel.MeasureText(finalTextWidth, double.PositiveInfinity);
        }

        /// <summary>
        /// Leaves room for six standard spaces and, when an icon is present, for its width.
        /// </summary>
        protected virtual double CalculateTextWidth(double width)
        {
            if (Icon == null)
            {
                return width - AppConstants.StandardSpace * 6;
            }
            return width - Icon.ImageSize.Width - AppConstants.StandardSpace * 6;
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            if (ShowBottomLine)
            {
                var linePaint = SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor(), style: SKPaintStyle.Stroke, strokeWidth: 1);

                // The line sits one scaled pixel above the bottom of the canvas so its 1-pixel
                // stroke stays on the surface.
                e.Surface.Canvas.DrawLine(new SKPoint(
                        ScaleDimension(SeparatorMargin),
                        e.Info.Rect.Bottom - ScaleDimension(1)),
                    new SKPoint(
                        e.Info.Width - ScaleDimension(SeparatorMargin),
                        e.Info.Rect.Bottom - ScaleDimension(1)),
                    linePaint);
            }
        }
    }
}
