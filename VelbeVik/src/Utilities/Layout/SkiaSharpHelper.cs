/*
 * Extension helpers for SkiaSharp drawing and Forms colors: shrinking a rectangle by a border,
 * testing a point for emptiness, formatting a color as a hex string and building a paint.
 */
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace VelbeVik.Utilities.Layout
{
    public static class SkiaSharpHelper
    {
        public const float StandardBorderWidth = 1F;

        public static SKRect RectBorder(this SKRect rect, float borderWidth = StandardBorderWidth)
        {
            // Each side moves inward by borderWidth, so a rect from (0,0) to (10,10) with width 1
            // becomes (1,1) to (9,9).
            return new SKRect(rect.Left + borderWidth, rect.Top + borderWidth, rect.Right - borderWidth, rect.Bottom - borderWidth);
        }

        public static bool IsEmptyOrZero(this SKPoint point)
        {
            if(point.IsEmpty || (point.X.Equals(0) && point.Y.Equals(0)))
            {
                return true;
            }

            return false;
        }

        public static string ToHtmlColor(this Color c)
        {
            // Each channel runs from 0 to 1, is scaled to 0-255 and truncated, and alpha is
            // dropped, so pure red gives #FF0000.
            return $"#{((int)(c.R * 255)):X2}{((int)(c.G * 255)):X2}{((int)(c.B * 255)):X2}";
        }

        /// <summary>
        /// Only the style and stroke width that are passed are set, and the rest keep the SKPaint
        /// defaults.
        /// </summary>
        public static SKPaint ToPaint(this SKColor c, SKPaintStyle? style = null, float? strokeWidth = null)
        {
            var paint = new SKPaint() { Color = c };

            if (strokeWidth != null)
            {
                paint.StrokeWidth = strokeWidth.Value;
            }

            if (style != null)
            {
                paint.Style = style.Value;
            }

            return paint;
        }
    }
}
