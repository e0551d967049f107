/*
 * Tile button that paints an IconSource icon at one horizontal edge and lays out its bold
 * icon-font title beside it. Draw clears the surface to the hover color or to transparent before
 * drawing the icon, and OnGoodLayout places the title and returns the combined size.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentationSection
{
    public class DocumentationOptionsButton : TileButton2
    {
        public DocumentationOptionsButton()
        {
            TitleLabel.FontStyle = Utilities.FontStyleProvider.FSIconBold;
        }

        public Controls.ControlsBase.ImageProxy IconSource { get; set; }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (IsVisible)
            {
                if (e.Info.Size != SKSize.Empty)
                {
                    e.Surface.Canvas.Clear(IsHovered ? Colors.SimpleHoverColor().ToSKColor() : SKColors.Transparent);

                    // The icon sits at the right edge in right-to-left layouts and at the left
                    // edge otherwise, and is centred vertically.
                    IconSource?.DrawIcon(e.Surface.Canvas, true, new SKPoint(IsRightToLeft ? (float)Width - IconSource.ImageSize.Width : 0, (float)(Height - IconSource.ImageSize.Height) / 2), false, false, false);
                }
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // IconSource must be set before layout, because unlike Draw this method reads its size
            // without a null check.
            var titleSize = TitleLabel.MeasureText(width - AppConstants.StandardSpace - IconSource.ImageSize.Width, height);

            // Example: a title 20 high and an icon 24 high give a height of 24, which puts the
            // title at y = 2.
            var neededHeight = Math.Ceiling(Math.Max(titleSize.Height, IconSource.ImageSize.Height));

            TitleLabel.Layout(GetBounds(AppConstants.StandardSpace + IconSource.ImageSize.Width, Math.Ceiling(neededHeight - titleSize.Height) / 2, titleSize.Width, titleSize.Height));

            return new Size(titleSize.Width + AppConstants.StandardSpace + IconSource.ImageSize.Width, neededHeight);
        }
    }
}
