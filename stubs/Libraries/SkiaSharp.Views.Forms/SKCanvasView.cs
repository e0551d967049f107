// Stand-in for SkiaSharp.Views.Forms (not served): SKCanvasView, SKPaintSurfaceEventArgs and Extensions.ToSKColor.
// InvalidateSurface paints at once, on a raster SKSurface (SkiaSharp) of the view's laid-out size, through PaintSurface.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        private SKSurface _surface;
        private SKImageInfo _info;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Raises PaintSurface on a cleared surface of the view's size; a view that is not laid out yet has nothing to paint.
        /// </summary>
        public void InvalidateSurface()
        {
            var width = (int)Math.Ceiling(Width);
            var height = (int)Math.Ceiling(Height);
            if (width <= 0 || height <= 0)
                return;

            if (_surface == null || _info.Width != width || _info.Height != height)
            {
                _surface?.Dispose();
                _info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
                _surface = SKSurface.Create(_info);
            }

            _surface.Canvas.Clear(SKColors.Transparent);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(_surface, _info));
            _surface.Canvas.Flush();
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
