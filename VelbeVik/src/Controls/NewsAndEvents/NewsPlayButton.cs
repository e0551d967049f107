/*
 * Draws the play icon centred in the marker's Boundary, which NewsTileButton sets to the image
 * area.
 */
using VelbeVik.Base.Drawable;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.NewsAndEvents
{
    public class NewsPlayButton : DrawableItemFactory.DrawableItem
    {
        public ImageProxy Image { get; set; } = SvgImageProvider.PlayIconSource;

        protected override void DrawItem(SKCanvas canvas, SKRect rect, TileButtonBase2 parent)
        {
            Image.DrawIcon(
                canvas,
                true,
                new SKPoint((Boundary.Width - Image.ImageSize.Width) / 2, (Boundary.Height - Image.ImageSize.Height) / 2)
            );
        }
    }
}
