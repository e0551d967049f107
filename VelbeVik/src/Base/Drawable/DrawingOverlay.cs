/*
 * Skia-drawn overlay with no child views. On each paint it draws its IDrawableItem list in the
 * order the items were added, and its layout simply takes whatever size it is offered.
 */
using System.Collections.Generic;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Base.Drawable
{
    public class DrawingOverlay : TileButtonBase2
    {
        protected readonly List<IDrawableItem> Drawables;

        public DrawingOverlay()
        {
            ClearAllViews();
            Drawables = new List<IDrawableItem>();
        }

        protected override bool IsDrawable => true;

        public virtual void AddDrawable(IDrawableItem drawable, SKRect boundary)
        {
            drawable.Boundary = boundary;
            AddDrawable(drawable);
        }

        public virtual void AddDrawable(IDrawableItem drawable)
        {
            // Adding an item that is already present is ignored, though the two-argument overload
            // still overwrites its Boundary first.
            if (!Drawables.Contains(drawable))
            {
                Drawables.Add(drawable);
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            foreach (IDrawableItem drawable in Drawables)
            {
                var parent = Parent as TileButtonBase2 ?? this;
                // On Android, items receive the parent tile button, or this overlay when the
                // parent is not a tile button. On other platforms they always receive this
                // overlay.
                drawable.Draw(e.Surface.Canvas, e.Info.Rect, Device.RuntimePlatform == "Android" ? parent : this);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            return new Size(width, height);
        }
    }
}
