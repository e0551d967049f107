/*
 * Converts rendered pixel surfaces between gray, RGB and CMYK byte layouts, and converts single
 * colours into RGB or gray doubles. ConvertSurface dispatches on the source and target colour
 * space types to one of six direct converters, and any other pair goes through SelectAssistant.
 * SelectAssistant expands the source to RGB through the colour space's own ConvertToRgb, then
 * chains into RgbToGray or RgbToCmyk when the target needs it. Each surface converter reads one
 * row with GetSpan into a reused buffer, rewrites every pixel and writes the row back with
 * SetSpan. The last byte of each pixel is alpha and is copied through unchanged, in layouts of 2
 * bytes for gray, 4 for RGB and 5 for CMYK.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class NodeStack
    {
        public NodeStack()
        {
        }

        /// <summary>
        /// Picks a conversion from the source surface's colour model to targetSpace's model,
        /// giving a new surface of width by height pixels. Pairs that have no direct path,
        /// including a target that matches the source, go through SelectAssistant.
        /// </summary>
        internal static PdfRenderingSurface ConvertSurface(PdfRenderingSurface source, int width, int height, PdfColorSpace targetSpace)
        {
            PdfRenderingSurface result = null;

            if (source.ColorSpace.Type == PdfColorSpaceType.DeviceGray)
            {
                if (targetSpace.Type == PdfColorSpaceType.DeviceRgb)
                {
                    result = GrayToRgb(source, width, height);
                }
                else if (targetSpace.Type == PdfColorSpaceType.DeviceCmyk)
                {
                    result = GrayToCmyk(source, width, height);
                }
                else
                {
                    result = SelectAssistant(source, width, height, targetSpace);
                }
            }
            else if (source.ColorSpace.Type == PdfColorSpaceType.DeviceRgb)
            {
                if (targetSpace.Type == PdfColorSpaceType.DeviceGray)
                {
                    result = RgbToGray(source, width, height);
                }
                else if (targetSpace.Type == PdfColorSpaceType.DeviceCmyk)
                {
                    result = RgbToCmyk(source, width, height);
                }
                else
                {
                    result = SelectAssistant(source, width, height, targetSpace);
                }
            }
            else if (source.ColorSpace.Type == PdfColorSpaceType.DeviceCmyk)
            {
                if (targetSpace.Type == PdfColorSpaceType.DeviceGray)
                {
                    result = CmykToGray(source, width, height);
                }
                else if (targetSpace.Type == PdfColorSpaceType.DeviceRgb)
                {
                    result = CmykToRgb(source, width, height);
                }
                else
                {
                    result = SelectAssistant(source, width, height, targetSpace);
                }
            }
            else
            {
                // Any source type other than the three device models, such as Indexed, lands here
                // whatever the target is.
                result = SelectAssistant(source, width, height, targetSpace);
            }

            return result;
        }

        /// <summary>
        /// This is the only path that handles source models without a direct converter, because it
        /// decodes each pixel through the source colour space itself. For a gray or CMYK target it
        /// runs a second full pass, and the intermediate RGB surface is then dropped.
        /// </summary>
        private static PdfRenderingSurface SelectAssistant(PdfRenderingSurface source, int width, int height, PdfColorSpace targetSpace)
        {
            var argb = new PdfArgbIntRenderingSurface(width, height);

            // Any target other than gray or CMYK, including RGB, returns this RGB surface as it
            // is.
            PdfRenderingSurface result = argb;

            var argbRow = new byte[width * 4];
            var components = new double[source.ColorSpace.ColorComponentCount];
            // Each source pixel has one byte per colour component plus a trailing alpha byte, so a
            // one-component Indexed source uses 2 bytes per pixel and a three-component one uses
            // 4.
            var sourceStride = source.ColorSpace.ColorComponentCount + 1;
            var sourceRow = new byte[sourceStride * width];

            // Init runs once, before any ConvertToRgb call in the loop below.
            source.ColorSpace.Init();

            for (var y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, sourceRow, 0);

                for (var i = 0; i < width; i++)
                {
                    ReadComponents(source.ColorSpace, sourceRow, sourceStride * i, source.ColorSpace.ColorComponentCount, components, 0);

                    source.ColorSpace.ConvertToRgb(components, 0, argbRow, 4 * i);

                    // ConvertToRgb fills three bytes here, as ConvertColor's 3-byte array shows,
                    // so alpha is copied separately from the last byte of the source pixel.
                    argbRow[4 * i + 3] = sourceRow[sourceStride * i + sourceStride - 1];
                }

                argb.SetSpan(0, y, width, argbRow, 0);
            }

            if (targetSpace.Type == PdfColorSpaceType.DeviceGray)
            {
                result = RgbToGray(argb, width, height);
            }
            else if (targetSpace.Type == PdfColorSpaceType.DeviceCmyk)
            {
                result = RgbToCmyk(argb, width, height);
            }

            return result;
        }

        /// <summary>
        /// Indexed values stay raw byte indices, so 200 stays 200.0, while every other type is
        /// scaled to 0..1, so 200 becomes about 0.784. A CieLab source throws
        /// NotSupportedException, so such a surface fails inside SelectAssistant.
        /// </summary>
        private static void ReadComponents(PdfColorSpace colorSpace, byte[] source, int sourceOffset, int count, double[] target, int targetOffset)
        {
            if (colorSpace.Type == PdfColorSpaceType.CieLab)
            {
                throw new NotSupportedException();
            }
            if (colorSpace.Type == PdfColorSpaceType.Indexed)
            {
                for (var i = 0; i < count; i++)
                {
                    target[targetOffset + i] = source[sourceOffset + i];
                }
            }
            else
            {
                for (var i = 0; i < count; i++)
                {
                    target[targetOffset + i] = source[sourceOffset + i] / 255.0;
                }
            }
        }

        internal static PdfRenderingSurface GrayToRgb(PdfRenderingSurface source, int width, int height)
        {
            var result = new PdfArgbIntRenderingSurface(width, height);

            var sourceRow = new byte[width * 2];
            var targetRow = new byte[width * 4];

            for (var y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, sourceRow, 0);

                for (var i = 0; i < width; i++)
                {
                    // The gray byte is repeated into R, G and B, so gray 128 with alpha 255
                    // becomes 128, 128, 128, 255.
                    targetRow[4 * i] = targetRow[4 * i + 1] = targetRow[4 * i + 2] = sourceRow[2 * i];
                    targetRow[4 * i + 3] = sourceRow[2 * i + 1];
                }

                result.SetSpan(0, y, width, targetRow, 0);
            }

            return result;
        }

        internal static PdfRenderingSurface GrayToCmyk(PdfRenderingSurface source, int width, int height)
        {
            var result = new NChannelRenderingSurface(width, height, 5);

            var sourceRow = new byte[width * 2];
            var targetRow = new byte[width * 5];

            for (var y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, sourceRow, 0);

                for (var i = 0; i < width; i++)
                {
                    // With C, M and Y left at zero, ink appears only in the K channel. K is the
                    // inverted gray byte, so gray 0 gives K = 255.
                    targetRow[5 * i] = targetRow[5 * i + 1] = targetRow[5 * i + 2] = 0;
                    targetRow[5 * i + 3] = (byte)(255 - sourceRow[2 * i]);
                    targetRow[5 * i + 4] = sourceRow[2 * i + 1];
                }

                result.SetSpan(0, y, width, targetRow, 0);
            }

            return result;
        }

        internal static PdfRenderingSurface RgbToGray(PdfRenderingSurface source, int width, int height)
        {
            var result = new PdfGrayscaleByteRenderingSurface(width, height);

            var sourceRow = new byte[width * 4];
            var targetRow = new byte[width * 2];

            for (var y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, sourceRow, 0);

                for (var i = 0; i < width; i++)
                {
                    // Calls the byte overload below, which shares its weights with ConvertColor's
                    // gray branch.
                    targetRow[2 * i] = RgbToGray(sourceRow, 4 * i);
                    targetRow[2 * i + 1] = sourceRow[4 * i + 3];
                }

                result.SetSpan(0, y, width, targetRow, 0);
            }

            return result;
        }

        internal static PdfRenderingSurface RgbToCmyk(PdfRenderingSurface source, int width, int height)
        {
            var result = new NChannelRenderingSurface(width, height, 5);

            var sourceRow = new byte[width * 4];
            var targetRow = new byte[width * 5];

            int k, l, m, n;

            for (var y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, sourceRow, 0);

                for (var i = 0; i < width; i++)
                {
                    // Each channel is inverted to ink coverage, so for example R=255, G=128, B=0
                    // gives 0, 127 and 255.
                    k = 255 - sourceRow[4 * i];
                    l = 255 - sourceRow[4 * i + 1];
                    m = 255 - sourceRow[4 * i + 2];

                    // The ink that C, M and Y share moves wholly into K, so gray input has no
                    // colour ink: R=G=B=100 gives 155 on each channel, hence C=M=Y=0 and K=155.
                    // Subtracting the minimum keeps every value within 0..255, so the byte casts
                    // never wrap.
                    n = Math.Min(k, Math.Min(l, m));

                    targetRow[5 * i] = (byte)(k - n);
                    targetRow[5 * i + 1] = (byte)(l - n);
                    targetRow[5 * i + 2] = (byte)(m - n);
                    targetRow[5 * i + 3] = (byte)(n);
                    targetRow[5 * i + 4] = sourceRow[4 * i + 3];
                }

                result.SetSpan(0, y, width, targetRow, 0);
            }

            return result;
        }

        internal static PdfRenderingSurface CmykToGray(PdfRenderingSurface source, int width, int height)
        {
            var result = new PdfGrayscaleByteRenderingSurface(width, height);

            var sourceRow = new byte[width * 5];
            var targetRow = new byte[width * 2];

            int k, l, m;

            for (var y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, sourceRow, 0);

                for (var i = 0; i < width; i++)
                {
                    // The weights 77, 150 and 28 add up to 255, the same weights that RgbToGray
                    // applies to R, G and B.
                    k = DirectoryList.MultiplyRound(sourceRow[5 * i], 77);
                    l = DirectoryList.MultiplyRound(sourceRow[5 * i + 1], 150);
                    m = DirectoryList.MultiplyRound(sourceRow[5 * i + 2], 28);

                    // Math.Min caps the ink sum at 255 before it is inverted, so heavy ink reads
                    // as black instead of wrapping in the byte cast. For example, K=200 plus
                    // weighted terms of 100 makes 300, which is capped to 255 and gives gray 0.
                    targetRow[2 * i] = (byte)(255 - Math.Min(k + l + m + sourceRow[5 * i + 3], 255));
                    targetRow[2 * i + 1] = sourceRow[5 * i + 4];
                }

                result.SetSpan(0, y, width, targetRow, 0);
            }

            return result;
        }

        internal static PdfRenderingSurface CmykToRgb(PdfRenderingSurface source, int width, int height)
        {
            var result = new PdfArgbIntRenderingSurface(width, height);

            var sourceRow = new byte[width * 5];
            var scaledRow = new double[width * 5];
            var targetRow = new byte[width * 4];

            var r = 0.0;
            var g = 0.0;
            var b = 0.0;

            for (var y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, sourceRow, 0);

                // The whole row is scaled to 0..1 in one pass, alpha bytes included, because
                // ConvertCmykToRgb takes doubles and an offset into one array.
                for (var i = 0; i < scaledRow.Length; i++)
                {
                    scaledRow[i] = sourceRow[i] / 255.0;
                }

                for (var i = 0; i < width; i++)
                {
                    PdfColorUtility.ConvertCmykToRgb(scaledRow, 5 * i, ref r, ref g, ref b);

                    // Adding 0.5 before the truncating cast rounds to the nearest byte, so 0.5
                    // gives 127.5 + 0.5 = 128.
                    targetRow[4 * i] = (byte)(r * 255.0 + 0.5);
                    targetRow[4 * i + 1] = (byte)(g * 255.0 + 0.5);
                    targetRow[4 * i + 2] = (byte)(b * 255.0 + 0.5);
                    targetRow[4 * i + 3] = sourceRow[5 * i + 4];
                }

                result.SetSpan(0, y, width, targetRow, 0);
            }

            return result;
        }

        /// <summary>
        /// Converts one colour, read from source at offset sourceOffset, into 0..1 doubles in the RGB or
        /// gray model. Any other target throws.
        /// </summary>
        internal static void ConvertColor(PdfColorSpace sourceSpace, double[] source, int sourceOffset, PdfColorSpace targetSpace, double[] target, int targetOffset)
        {
            if (targetSpace.Type == PdfColorSpaceType.DeviceRgb)
            {
                if (sourceSpace.Type == PdfColorSpaceType.DeviceRgb)
                {
                    // RGB to RGB copies the three doubles as they are, with no scaling or
                    // clamping.
                    Array.Copy(source, sourceOffset, target, targetOffset, 3);
                }
                else
                {
                    // Other sources pass through byte RGB, so the result is limited to steps of
                    // 1/255.
                    var rgb = new byte[3];

                    sourceSpace.ConvertToRgb(source, sourceOffset, rgb, 0);

                    target[targetOffset] = rgb[0] / 255.0;
                    target[targetOffset + 1] = rgb[1] / 255.0;
                    target[targetOffset + 2] = rgb[2] / 255.0;
                }
            }
            else if (targetSpace.Type == PdfColorSpaceType.DeviceGray)
            {
                var rgb = new byte[3];

                sourceSpace.ConvertToRgb(source, sourceOffset, rgb, 0);

                // Gray uses the same integer weights as RgbToGray, scaled back to 0..1.
                var gray = RgbToGray(rgb, 0);

                target[targetOffset] = gray / 255.0;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        internal static byte RgbToGray(byte[] rgb, int offset)
        {
            // The shift binds looser than the additions, so the whole weighted sum is divided by
            // 256. Adding 1 to each channel makes white come out at (256*255)>>8 = 255 and black
            // at 255>>8 = 0. Pure red 255, 0, 0 gives (19712 + 150 + 28)>>8 = 77. The result never
            // exceeds 255, so the byte cast does not wrap.
            return (byte)((rgb[offset] + 1) * 77 + (rgb[offset + 1] + 1) * 150 + (rgb[offset + 2] + 1) * 28 >> 8);
        }
    }
}
