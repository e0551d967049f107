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
        /// Picks a conversion from the source surface's colour model to filterLength's model,
        /// giving a new surface of lineID by lockID pixels. Pairs that have no direct path,
        /// including a target that matches the source, go through SelectAssistant.
        /// </summary>
        internal static PdfRenderingSurface SearchAction(PdfRenderingSurface timerList, int lineID, int lockID, PdfColorSpace filterLength)
        {
            PdfRenderingSurface logAvailable = null;

            if (timerList.ColorSpace.Type == PdfColorSpaceType.DeviceGray)
            {
                if (filterLength.Type == PdfColorSpaceType.DeviceRgb)
                {
                    logAvailable = PrintReference(timerList, lineID, lockID);
                }
                else if (filterLength.Type == PdfColorSpaceType.DeviceCmyk)
                {
                    logAvailable = ReduceConfig(timerList, lineID, lockID);
                }
                else
                {
                    logAvailable = SelectAssistant(timerList, lineID, lockID, filterLength);
                }
            }
            else if (timerList.ColorSpace.Type == PdfColorSpaceType.DeviceRgb)
            {
                if (filterLength.Type == PdfColorSpaceType.DeviceGray)
                {
                    logAvailable = SearchControl(timerList, lineID, lockID);
                }
                else if (filterLength.Type == PdfColorSpaceType.DeviceCmyk)
                {
                    logAvailable = ShowStream(timerList, lineID, lockID);
                }
                else
                {
                    logAvailable = SelectAssistant(timerList, lineID, lockID, filterLength);
                }
            }
            else if (timerList.ColorSpace.Type == PdfColorSpaceType.DeviceCmyk)
            {
                if (filterLength.Type == PdfColorSpaceType.DeviceGray)
                {
                    logAvailable = ReduceStub(timerList, lineID, lockID);
                }
                else if (filterLength.Type == PdfColorSpaceType.DeviceRgb)
                {
                    logAvailable = ConnectSelection(timerList, lineID, lockID);
                }
                else
                {
                    logAvailable = SelectAssistant(timerList, lineID, lockID, filterLength);
                }
            }
            else
            {
                logAvailable = SelectAssistant(timerList, lineID, lockID, filterLength);
            }

            return logAvailable;
        }

        private static PdfRenderingSurface SelectAssistant(PdfRenderingSurface timerList, int lineID, int lockID, PdfColorSpace filterLength)
        {
            var childUri = new PdfArgbIntRenderingSurface(lineID, lockID);

            PdfRenderingSurface logAvailable = childUri;

            var logMap = new byte[lineID * 4];
            var currentCancel = new double[timerList.ColorSpace.ColorComponentCount];
            // The source stride is the component count plus one alpha byte per pixel.
            var filter = timerList.ColorSpace.ColorComponentCount + 1;
            var childUriOld = new byte[filter * lineID];

            // Init is called once, before any ConvertToRgb call on this colour space.
            timerList.ColorSpace.Init();

            for (var timerListState = 0; timerListState < lockID; timerListState++)
            {
                timerList.GetSpan(0, timerListState, lineID, childUriOld, 0);

                for (var i = 0; i < lineID; i++)
                {
                    FreeEditor(timerList.ColorSpace, childUriOld, filter * i, timerList.ColorSpace.ColorComponentCount, currentCancel, 0);

                    timerList.ColorSpace.ConvertToRgb(currentCancel, 0, logMap, 4 * i);

                    // Alpha is the last byte of each source pixel, after the colour components, so
                    // it is copied unchanged.
                    logMap[4 * i + 3] = childUriOld[filter * i + filter - 1];
                }

                childUri.SetSpan(0, timerListState, lineID, logMap, 0);
            }

            // The source is first expanded to ARGB, then narrowed to the target model. Any target
            // other than gray or CMYK keeps the ARGB surface.
            if (filterLength.Type == PdfColorSpaceType.DeviceGray)
            {
                logAvailable = SearchControl(childUri, lineID, lockID);
            }
            else if (filterLength.Type == PdfColorSpaceType.DeviceCmyk)
            {
                logAvailable = ShowStream(childUri, lineID, lockID);
            }

            return logAvailable;
        }

        private static void FreeEditor(PdfColorSpace timerList, byte[] lineID, int lockID, int filterLength, double[] logAvailable, int logMap)
        {
            if (timerList.Type == PdfColorSpaceType.CieLab)
            {
                // Lab input has no conversion here, so any surface in that model throws on its
                // first pixel.
                throw new NotSupportedException();
            }
            if (timerList.Type == PdfColorSpaceType.Indexed)
            {
                // Indexed components hold palette indices, so they are passed on as raw values and
                // not scaled to 0..1.
                for (var i = 0; i < filterLength; i++)
                {
                    logAvailable[logMap + i] = lineID[lockID + i];
                }
            }
            else
            {
                for (var i = 0; i < filterLength; i++)
                {
                    // Other colour spaces take components in 0..1, so bytes are divided by 255.
                    logAvailable[logMap + i] = lineID[lockID + i] / 255.0;
                }
            }
        }

        internal static PdfRenderingSurface PrintReference(PdfRenderingSurface timerList, int lineID, int lockID)
        {
            var childUri = new PdfArgbIntRenderingSurface(lineID, lockID);

            var logMap = new byte[lineID * 2];
            var currentCancel = new byte[lineID * 4];

            for (var timerListState = 0; timerListState < lockID; timerListState++)
            {
                timerList.GetSpan(0, timerListState, lineID, logMap, 0);

                for (var i = 0; i < lineID; i++)
                {
                    // Gray is copied into all three RGB channels; the second source byte is alpha.
                    currentCancel[4 * i] = currentCancel[4 * i + 1] = currentCancel[4 * i + 2] = logMap[2 * i];
                    currentCancel[4 * i + 3] = logMap[2 * i + 1];
                }

                childUri.SetSpan(0, timerListState, lineID, currentCancel, 0);
            }

            return childUri;
        }

        internal static PdfRenderingSurface ReduceConfig(PdfRenderingSurface timerList, int lineID, int lockID)
        {
            var childUri = new NChannelRenderingSurface(lineID, lockID, 5);

            var logMap = new byte[lineID * 2];
            var currentCancel = new byte[lineID * 5];

            for (var timerListState = 0; timerListState < lockID; timerListState++)
            {
                timerList.GetSpan(0, timerListState, lineID, logMap, 0);

                for (var i = 0; i < lineID; i++)
                {
                    // With C, M and Y left at zero, ink appears only in the K channel. K is the
                    // inverted gray byte, so gray 0 gives K = 255.
                    currentCancel[5 * i] = currentCancel[5 * i + 1] = currentCancel[5 * i + 2] = 0;
                    currentCancel[5 * i + 3] = (byte)(255 - logMap[2 * i]);
                    currentCancel[5 * i + 4] = logMap[2 * i + 1];
                }

                childUri.SetSpan(0, timerListState, lineID, currentCancel, 0);
            }

            return childUri;
        }

        internal static PdfRenderingSurface SearchControl(PdfRenderingSurface timerList, int lineID, int lockID)
        {
            var childUri = new PdfGrayscaleByteRenderingSurface(lineID, lockID);

            var logMap = new byte[lineID * 4];
            var currentCancel = new byte[lineID * 2];

            for (var timerListState = 0; timerListState < lockID; timerListState++)
            {
                timerList.GetSpan(0, timerListState, lineID, logMap, 0);

                for (var i = 0; i < lineID; i++)
                {
                    currentCancel[2 * i] = RgbToGray(logMap, 4 * i);
                    currentCancel[2 * i + 1] = logMap[4 * i + 3];
                }

                childUri.SetSpan(0, timerListState, lineID, currentCancel, 0);
            }

            return childUri;
        }

        internal static PdfRenderingSurface ShowStream(PdfRenderingSurface timerList, int lineID, int lockID)
        {
            var childUri = new NChannelRenderingSurface(lineID, lockID, 5);

            var logMap = new byte[lineID * 4];
            var currentCancel = new byte[lineID * 5];

            int k, l, m, n;

            for (var timerListState = 0; timerListState < lockID; timerListState++)
            {
                timerList.GetSpan(0, timerListState, lineID, logMap, 0);

                for (var i = 0; i < lineID; i++)
                {
                    // Each channel is inverted to get C, M and Y, then the shared part goes into
                    // K. For example, RGB (200,100,50) gives C,M,Y = 55,155,205, so n = 55 and the
                    // output is (0,100,150,55).
                    k = 255 - logMap[4 * i];
                    l = 255 - logMap[4 * i + 1];
                    m = 255 - logMap[4 * i + 2];

                    n = Math.Min(k, Math.Min(l, m));

                    currentCancel[5 * i] = (byte)(k - n);
                    currentCancel[5 * i + 1] = (byte)(l - n);
                    currentCancel[5 * i + 2] = (byte)(m - n);
                    currentCancel[5 * i + 3] = (byte)(n);
                    currentCancel[5 * i + 4] = logMap[4 * i + 3];
                }

                childUri.SetSpan(0, timerListState, lineID, currentCancel, 0);
            }

            return childUri;
        }

        internal static PdfRenderingSurface ReduceStub(PdfRenderingSurface timerList, int lineID, int lockID)
        {
            var childUri = new PdfGrayscaleByteRenderingSurface(lineID, lockID);

            var logMap = new byte[lineID * 5];
            var currentCancel = new byte[lineID * 2];

            int k, l, m;

            for (var timerListState = 0; timerListState < lockID; timerListState++)
            {
                timerList.GetSpan(0, timerListState, lineID, logMap, 0);

                for (var i = 0; i < lineID; i++)
                {
                    k = DirectoryList.ReduceConfig(logMap[5 * i], 77);
                    l = DirectoryList.ReduceConfig(logMap[5 * i + 1], 150);
                    m = DirectoryList.ReduceConfig(logMap[5 * i + 2], 28);

                    // Darkness is the weighted sum of C, M and Y plus K, capped at 255 so the byte
                    // cannot wrap, then inverted to get gray. Coverage at or above 255 gives black
                    // (0).
                    currentCancel[2 * i] = (byte)(255 - Math.Min(k + l + m + logMap[5 * i + 3], 255));
                    currentCancel[2 * i + 1] = logMap[5 * i + 4];
                }

                childUri.SetSpan(0, timerListState, lineID, currentCancel, 0);
            }

            return childUri;
        }

        internal static PdfRenderingSurface ConnectSelection(PdfRenderingSurface timerList, int lineID, int lockID)
        {
            var childUri = new PdfArgbIntRenderingSurface(lineID, lockID);

            var logMap = new byte[lineID * 5];
            var currentCancel = new double[lineID * 5];
            var filter = new byte[lineID * 4];

            var childUriOld = 0.0;
            var logAvailable = 0.0;
            var logMapOld = 0.0;

            for (var timerListState = 0; timerListState < lockID; timerListState++)
            {
                timerList.GetSpan(0, timerListState, lineID, logMap, 0);

                // Every byte, alpha included, is scaled to 0..1 for ConvertCmykToRgb, which reads
                // from offset 5*i.
                for (var i = 0; i < currentCancel.Length; i++)
                {
                    currentCancel[i] = logMap[i] / 255.0;
                }

                for (var i = 0; i < lineID; i++)
                {
                    PdfColorUtility.ConvertCmykToRgb(currentCancel, 5 * i, ref childUriOld, ref logAvailable, ref logMapOld);

                    // Adding 0.5 before the cast rounds to the nearest value, for example 0.5*255
                    // + 0.5 = 128.
                    filter[4 * i] = (byte)(childUriOld * 255.0 + 0.5);
                    filter[4 * i + 1] = (byte)(logAvailable * 255.0 + 0.5);
                    filter[4 * i + 2] = (byte)(logMapOld * 255.0 + 0.5);
                    filter[4 * i + 3] = logMap[5 * i + 4];
                }

                childUri.SetSpan(0, timerListState, lineID, filter, 0);
            }

            return childUri;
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
                    // For the same RGB model, the three components are copied with no rescaling.
                    Array.Copy(source, sourceOffset, target, targetOffset, 3);
                }
                else
                {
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
            // Weights 77, 150 and 28 sum to 255, and the shift by 8 divides by 256. Adding 1 to
            // each channel lets pure white reach 255: (256*77 + 256*150 + 256*28) >> 8 = 255, and
            // black gives (77+150+28) >> 8 = 0.
            return (byte)((rgb[offset] + 1) * 77 + (rgb[offset + 1] + 1) * 150 + (rgb[offset + 2] + 1) * 28 >> 8);
        }
    }
}
