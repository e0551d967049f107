using System;
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    /// <summary>
    /// Builds layout rectangles from a top-left corner, written as (x, y).GetBounds(width, height).
    /// </summary>
    public static class LayoutExtensions
    {
        public static Rectangle GetBounds<TX, TY>(this (TX X, TY Y) origin, double width, double height)
            where TX : IConvertible
            where TY : IConvertible
        {
            return new Rectangle(Convert.ToDouble(origin.X), Convert.ToDouble(origin.Y), width, height);
        }

        public static Rectangle GetBounds(this Point origin, Size size)
        {
            return new Rectangle(origin, size);
        }
    }
}
