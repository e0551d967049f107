/*
 * Integer arithmetic for 8-bit color channels in the range 0 to 255, used in blending. It provides
 * fixed-point multiply and interpolate helpers, the separable blend modes built on them, and the
 * transfer of luminosity and saturation between two RGB colors. Every method is static and
 * stateless, and results come back as return values or out parameters. Shifts by 8 stand in for
 * division by 255, with small rounding terms added so the end values stay exact.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class DirectoryList
    {
        /// <summary>
        /// Stretches 0..255 onto 0..256 so that a later shift by 8 acts like division by 255: 255
        /// gives 256, while 127 stays 127.
        /// </summary>
        internal static int Multiply255(int x)
        {
            return x + (x >> 7);
        }

        /// <summary>
        /// The shift divides by 256 and truncates, so 255 * 255 gives 254, not 255.
        /// </summary>
        internal static int Multiply(int x, int y)
        {
            return (x * y) >> 8;
        }

        internal static int Blend(int x, int sa, int y, int da)
        {
            return Multiply(x, sa) + Multiply(y, da);
        }

        /// <summary>
        /// Computes y + (x - y) * a / 256, so an a of 0 returns y and an a of 256 returns x.
        /// </summary>
        internal static int Interpolate(int x, int y, int a)
        {
            return (((x - y) * a + (y << 8)) >> 8);
        }

        /// <summary>
        /// Approximates x * y / 255 rounded to nearest: 255 * 255 gives 65153, then 65407, then
        /// 255, and 128 * 255 gives 128.
        /// </summary>
        internal static int MultiplyRound(int x, int y)
        {
            int v = (x * y) + 0x80;
            v += v >> 8;
            return v >> 8;
        }

        internal static int Screen(int x, int y)
        {
            return x + y - MultiplyRound(x, y);
        }

        /// <summary>
        /// Doubles the source. At 127 or below it multiplies; above that it screens with the
        /// doubled value less 255, so a source of 200 screens with 145.
        /// </summary>
        internal static int HardLight(int backdrop, int source)
        {
            int doubled = source << 1;

            if (source <= 127)
            {
                return MultiplyRound(backdrop, doubled);
            }

            return Screen(backdrop, doubled - 255);
        }

        /// <summary>
        /// Both early returns come before the division, so a source of 255 (inverted to 0) never
        /// reaches it. Otherwise the result is 255 * backdrop / inverted source, rounded: backdrop
        /// 100 with source 55 gives 51200 / 400 = 128.
        /// </summary>
        internal static int ColorDodge(int backdrop, int source)
        {
            source = 255 - source;

            if (backdrop == 0)
            {
                return 0;
            }

            if (backdrop >= source)
            {
                return 255;
            }

            return (510 * backdrop + source) / (source << 1);
        }

        /// <summary>
        /// Mirrors ColorDodge on the inverted backdrop. A source of 0 returns 0 through the second
        /// test before any division, unless the backdrop is 255, which returns 255 first.
        /// </summary>
        internal static int ColorBurn(int backdrop, int source)
        {
            backdrop = 255 - backdrop;

            if (backdrop == 0)
            {
                return 255;
            }

            if (backdrop >= source)
            {
                return 0;
            }

            return 255 - (510 * backdrop + source) / (source << 1);
        }

        /// <summary>
        /// Sources under 128 darken by backdrop * (255 - backdrop) * (255 - 2 * source) / 255².
        /// Higher sources move the backdrop toward d, which is a cubic in the backdrop below 64 and
        /// sqrt(255 * backdrop) from 64 up. Each MultiplyRound supplies one divide by 255.
        /// </summary>
        internal static int SoftLight(int backdrop, int source)
        {
            if (source < 128)
            {
                return backdrop - MultiplyRound(MultiplyRound(255 - (source << 1), backdrop), 255 - backdrop);
            }

            int d;

            if (backdrop < 64)
            {
                d = MultiplyRound(MultiplyRound((backdrop << 4) - 12 * 255, backdrop) + 4 * 255, backdrop);
            }
            else
            {
                d = (int)Math.Sqrt(255.0 * backdrop);
            }

            return backdrop + MultiplyRound((source << 1) - 255, d - backdrop);
        }

        internal static void BlendColor(int red1, int green1, int blue1, int red2, int green2, int blue2, out int red, out int green, out int blue)
        {
            // Returns the second color carrying the luminosity of the first.
            SetLuminosity(red2, green2, blue2, red1, green1, blue1, out red, out green, out blue);
        }

        internal static void BlendHue(int red1, int green1, int blue1, int red2, int green2, int blue2, out int red, out int green, out int blue)
        {
            int r;
            int g;
            int b;

            // The second color first takes the first color's luminosity, then SetSaturation gives
            // it the first color's saturation.
            SetLuminosity(red2, green2, blue2, red1, green1, blue1, out r, out g, out b);
            SetSaturation(r, g, b, red1, green1, blue1, out red, out green, out blue);
        }

        internal static void SetLuminosity(int red, int green, int blue, int lumRed, int lumGreen, int lumBlue, out int resultRed, out int resultGreen, out int resultBlue)
        {
            // The weights 77, 151 and 28 add up to 256, so the shift by 8 divides by their sum.
            // Delta is the rounded luminance gap that every channel moves by.
            int delta = ((lumRed - red) * 77 + (lumGreen - green) * 151 + (lumBlue - blue) * 28 + 0x80) >> 8;
            int vx;
            int r = red + delta;
            int g = green + delta;
            int b = blue + delta;

            // With inputs in 0..255, delta lies in -255..255 and the channels in -255..510. In
            // that range, bit 0x100 is set exactly for values outside 0..255.
            if (((r | g | b) & 0x100) != 0)
            {
                int l = (lumRed * 77 + lumGreen * 151 + lumBlue * 28 + 0x80) >> 8;

                // A positive delta can only push channels above 255, so the largest channel is
                // pulled to 255; otherwise the smallest is pulled to 0. vx is a 16.16 factor that
                // scales each channel toward l. For example, red (255, 0, 0) given white's
                // luminosity has delta 178, channels (433, 178, 178), l 255 and vx 0, so all three
                // become 255.
                if (delta > 0)
                {                    
                    int max = Math.Max(r, Math.Max(g, b));
                    vx = ((255 - l) << 16) / (max - l);
                }
                else
                {
                    int min = Math.Min(r, Math.Min(g, b));
                    vx = (l << 16) / (l - min);
                }

                r = l + (((r - l) * vx + 0x8000) >> 16);
                g = l + (((g - l) * vx + 0x8000) >> 16);
                b = l + (((b - l) * vx + 0x8000) >> 16);
            }

            resultRed = r;
            resultGreen = g;
            resultBlue = b;
        }

        internal static void SetSaturation(int red, int green, int blue, int satRed, int satGreen, int satBlue, out int resultRed, out int resultGreen, out int resultBlue)
        {            
            int x = Math.Min(red, Math.Min(green, blue));
            int v = Math.Max(red, Math.Max(green, blue));

            // A grey input has no spread to scale, so all three channels return its green value.
            if (x == v)
            {
                resultRed = green;
                resultGreen = green;
                resultBlue = green;
                return;
            }

            int u = Math.Min(satRed, Math.Min(satGreen, satBlue));
            int w = Math.Max(satRed, Math.Max(satGreen, satBlue));

            // l is the 16.16 ratio of the target color's channel range to this color's range. The
            // channels are then stretched around this color's luminance m.
            int l = (((w - u) << 16) / (v - x));
            int m = (red * 77 + green * 151 + blue * 28 + 0x80) >> 8;

            int c = m + (((red - m) * l + 0x8000) >> 16);
            int a = m + (((green - m) * l + 0x8000) >> 16);
            int t = m + (((blue - m) * l + 0x8000) >> 16);

            // When the bit test finds a channel out of range, vx is the factor that brings the
            // lowest channel to 0 and vu the one that brings the highest to 255. The smaller of
            // the two, applied to the stretched values, satisfies both.
            if (((c | a | t) & 0x100) != 0)
            {
                int xl = Math.Min(c, Math.Min(a, t));
                int v1 = Math.Max(c, Math.Max(a, t));

                int vx;

                if (xl < 0)
                {
                    vx = ((m << 16) / (m - xl));
                }
                else
                {
                    vx = 65536;
                }

                int vu;

                if (v1 > 255)
                {
                    vu = (((255 - m) << 16) / (v1 - m));
                }
                else
                {
                    vu = 65536;
                }

                l = Math.Min(vx, vu);

                c = m + (((c - m) * l + 0x8000) >> 16);
                a = m + (((a - m) * l + 0x8000) >> 16);
                t = m + (((t - m) * l + 0x8000) >> 16);
            }

            resultRed = c;
            resultGreen = a;
            resultBlue = t;
        }        
    }
}
