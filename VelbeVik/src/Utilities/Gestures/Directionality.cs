/*
 * Combinable gesture directions.
 */
using System;

namespace VelbeVik.Utilities.Gestures
{
    [Flags]
    public enum Directionality
    {
        None = 0,
        Left = 1 << 0,
        Right = 1 << 1,
        Up = 1 << 4,
        Down = 1 << 5,

        /// <summary>
        /// Left (1) and Right (2) fall inside 0x0F; Up (16) and Down (32) fall inside 0xF0. For
        /// example, (Left | Up) &amp; HorizontalMask equals Left.
        /// </summary>
        HorizontalMask = 0x0F,
        VerticalMask = 0xF0
    }
}
