/*
 * Drawable item for tiles that outlines its Boundary with a 4-unit frame when the parent tile is
 * hovered. When the tile is pressed, it also fills the interior with a separate brush. It reads
 * the parent's IsPressed and IsHovered on each draw, so only a redraw updates it. Coordinates are
 * logical and are converted with LogicalToPhysical.
 */
using VelbeVik.Base.Drawable;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.NewsAndEvents
{
    public class HoverBorder : DrawableItemFactory.DrawableItem
    {
        protected override void DrawItem(SKCanvas canvas, SKRect rect, TileButtonBase2 parent)
        {
            var boundaries = Boundary;
            // The canvas is cleared before any state check, so a previous frame never lingers.
            canvas.Clear();

            // Pressed takes priority over hovered. For a 300 by 128 boundary at the origin, the
            // strips are top 0-4 and bottom 124-128, and the sides run from 4 with height 120, so
            // corners are not painted twice.
            if (parent.IsPressed)
            {
                canvas.DrawRect(
                    LogicalToPhysical(boundaries.Left),
                    LogicalToPhysical(boundaries.Top),
                    LogicalToPhysical(boundaries.Width),
                    LogicalToPhysical(4),
                    Colors.HoverFramePressedBrush
                );

                canvas.DrawRect(
                    LogicalToPhysical(boundaries.Left),
                    LogicalToPhysical(boundaries.Top + boundaries.Height - 4),
                    LogicalToPhysical(boundaries.Width),
                    LogicalToPhysical(4),
                    Colors.HoverFramePressedBrush
                );

                canvas.DrawRect(
                    LogicalToPhysical(boundaries.Left),
                    LogicalToPhysical(boundaries.Top + 4),
                    LogicalToPhysical(4),
                    LogicalToPhysical(boundaries.Height - 8),
                    Colors.HoverFramePressedBrush
                );

                canvas.DrawRect(
                    LogicalToPhysical(boundaries.Left + boundaries.Width - 4),
                    LogicalToPhysical(boundaries.Top + 4),
                    LogicalToPhysical(4),
                    LogicalToPhysical(boundaries.Height - 8),
                    Colors.HoverFramePressedBrush
                );

                // The interior starts 4 in on each side, filling exactly what the four strips
                // leave.
                canvas.DrawRect(
                    LogicalToPhysical(boundaries.Left + 4),
                    LogicalToPhysical(boundaries.Top + 4),
                    LogicalToPhysical(boundaries.Width - 8),
                    LogicalToPhysical(boundaries.Height - 8),
                    Colors.HoverFramePressedInteriorBrush
                );
            }
            else if (parent.IsHovered)
            {
                canvas.DrawRect(
                    LogicalToPhysical(boundaries.Left),
                    LogicalToPhysical(boundaries.Top),
                    LogicalToPhysical(boundaries.Width),
                    LogicalToPhysical(4),
                    Colors.HoverFrameBrush
                );

                canvas.DrawRect(
                    LogicalToPhysical(boundaries.Left),
                    LogicalToPhysical(boundaries.Top + boundaries.Height - 4),
                    LogicalToPhysical(boundaries.Width),
                    LogicalToPhysical(4),
                    Colors.HoverFrameBrush
                );

                canvas.DrawRect(
                    LogicalToPhysical(boundaries.Left),
                    LogicalToPhysical(boundaries.Top + 4),
                    LogicalToPhysical(4),
                    LogicalToPhysical(boundaries.Height - 8),
                    Colors.HoverFrameBrush
                );

                canvas.DrawRect(
                    LogicalToPhysical(boundaries.Left + boundaries.Width - 4),
                    LogicalToPhysical(boundaries.Top + 4),
                    LogicalToPhysical(4),
                    LogicalToPhysical(boundaries.Height - 8),
                    Colors.HoverFrameBrush
                );
            }
            else
            {
                // In neither state the item stays fully transparent.
                canvas.Clear(SKColors.Transparent);
            }
        }
    }
}
