using VelbeVik.Controls.ControlsBase;
using SkiaSharp;

namespace VelbeVik.Base.Drawable
{
    /// <summary>
    /// Implemented by draggable items that can be drawn in a canvas
    /// </summary>
    public interface IDrawable
    {
        /// <summary>
        /// Draws into canvas within boundingRect; parent is the TileButtonBase2 doing the drawing.
        /// </summary>
        void Draw(SKCanvas canvas, SKRect boundingRect, TileButtonBase2 parent);
    }
    public interface IDrawableItem : IDrawable
    {

        /// <summary>
        /// Returns a value indicating whether the item should be drawn or not
        /// </summary>
        bool IsVisible { get; set; }
        /// <summary>
        /// Settable SKRect, kept apart from the boundingRect passed to Draw.
        /// </summary>
        SKRect Boundary { get; set; }

    }
}
