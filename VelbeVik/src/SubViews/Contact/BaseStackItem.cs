/*
 * Base tile that strokes a one-pixel border in the border color onto its SkiaSharp surface.
 * DisplayTopBorder and DisplayLeftBorder decide which sides are drawn: the right and bottom edges
 * appear in every case, and the top and left edges only when their flags are set.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using DRAVEVIO.DRASALIN.Common.Helper;
using Extensions = SkiaSharp.Views.Forms.Extensions;

namespace VelbeVik.SubViews.Contact
{
	public abstract class BaseStackItem : TileButtonBase2
    {
        /// <summary>
        /// Both flags start true, so by default the tile draws a full closed rectangle.
        /// </summary>
        protected BaseStackItem()
        {
            DisplayLeftBorder = true;
            DisplayTopBorder = true;
        }
        protected override bool IsDrawable => true;
        public bool DisplayLeftBorder { get; set; }
        public bool DisplayTopBorder { get; set; }

        /// <summary>
        /// The width and height are the surface's pixel size from e.Info. Coordinates sit 0.5
        /// inside the edges, so a 1-pixel stroke centred on them fills whole pixels and does not
        /// blur across two.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var width = e.Info.Width;
            var height = e.Info.Height;

            SKPath borderPath;
            // Closed path: all four sides.
            if (DisplayTopBorder && DisplayLeftBorder)
            {
                borderPath = new SKPath();
                borderPath.MoveTo(new SKPoint(0.5f, 0.5f));
                borderPath.LineTo(width - 0.5f, 0.5f);
                borderPath.LineTo(width - 0.5f, height - 0.5f);
                borderPath.LineTo(0.5f, height - 0.5f);
                borderPath.Close();
            }
            else if (DisplayTopBorder)
            {
                // Open path from the left edge: top, right and bottom; the left side is left out
                // because the path is not closed.
                borderPath = new SKPath();
                borderPath.MoveTo(new SKPoint(0 , 0.5f));
                borderPath.LineTo(width - 0.5f , 0.5f);
                borderPath.LineTo(width - 0.5f , height - 0.5f);
                borderPath.LineTo(0 , height - 0.5f);
            }
            else if (DisplayLeftBorder)
            {
                // Runs up the right side, along the bottom and up the left side, leaving out the
                // top; both vertical lines reach y=0.
                borderPath = new SKPath();
                borderPath.MoveTo(width - 0.5f, 0);
                borderPath.LineTo(width - 0.5f, height - 0.5f);
                borderPath.LineTo(0.5f, height - 0.5f);
                borderPath.LineTo(0.5f, 0);
            }
            else
            {
                // Right and bottom sides only.
                borderPath = new SKPath();
                borderPath.MoveTo(width - 0.5f, 0);
                borderPath.LineTo(width - 0.5f, height - 0.5f);
                borderPath.LineTo(0, height - 0.5f);
            }

            // A new stroke paint of width 1 is built on every draw.
            e.Surface.Canvas.DrawPath(borderPath, SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor(), SKPaintStyle.Stroke, 1));
        }
    }
}
