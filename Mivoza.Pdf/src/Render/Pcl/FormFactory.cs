/*
 * Composites, blends and mask-fills pixel rows from one PdfRenderingSurface into another. Each
 * surface-level entry point intersects the bounds involved and walks the overlap row by row. It
 * reads a source span with GetSpan and hands it to a span routine chosen by channel count (2, 4 or
 * a general N) and, for blending, by whether the mode is separable. Coordinates passed between
 * methods are absolute, and each read or write subtracts the surface's own X and Y to reach local
 * pixel positions. Span routines read the destination, mix in place and write it back, using
 * caller-supplied scratch buffers that must be large enough.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using Mivoza.Pdf.Graphics;
using System;
using System.Linq;


namespace Mivoza.Pdf.Render.Pcl
{
    internal class FormFactory
    {

	/// <summary>
	/// The constructor sets nothing up; every method in the class is static and works only on its
	/// arguments.
	/// </summary>
	public FormFactory ()
	{
	}

        /// <summary>
        /// Composites the overlap of source and destination at a constant alpha. scratch is
        /// forwarded to CompositeSpan, so it must suit whichever span routine
        /// destination.ChannelCount selects: a whole destination row for the 2- and 4-channel
        /// opaque paths, or at least 128 plus the channel count for the N-channel paths.
        /// </summary>
        internal static void CompositeSurface(PdfRenderingSurface destination, PdfRenderingSurface source, int alpha, byte[] scratch)
        {
            int x, y, w, h;

            // The overlap rectangle is in the shared coordinate space; x and y stay absolute and
            // are turned into source-local positions only inside the GetSpan call.
            BoundingBox bb = BoundingBox.Intersect(destination.Bounds, source.Bounds);
            x = bb.X1;
            y = bb.Y1;
            w = bb.X2 - bb.X1;
            h = bb.Y2 - bb.Y1;

            if ((w | h) == 0)
            {
                return;
            }
            
            // One row of source pixels; the width is in pixels and ChannelCount is the bytes per
            // pixel.
            byte[] buff = new byte[w * source.ChannelCount];
                
            // The row buffer is reused, each pass overwriting it with the next source row.
            // destination.ChannelCount is passed as the channel count while buff is laid out by
            // source.ChannelCount, so the two surfaces are expected to share a channel layout.
            while (h-- > 0)
            {
                source.GetSpan(x - source.X, y - source.Y, w, buff, 0);

                CompositeSpan(destination, x, y, buff, 0, destination.ChannelCount, w, alpha, scratch);

                y++;
            }

        }

        /// <summary>
        /// SelectAssistant works on source shifted by offsetX and offsetY. When destination has a
        /// color space, source acts as a mask through which color is painted. Otherwise the shifted
        /// source rows are composited directly at full alpha. The source bounds are moved by the
        /// offset before intersecting, so the clip is done in destination space.
        /// </summary>
        internal static void SelectAssistant(PdfRenderingSurface destination, PdfRenderingSurface source, int offsetX, int offsetY, byte[] color)
        {
            int x, y, w, h;
            BoundingBox bb = source.Bounds;
            bb.X1 += offsetX;
            bb.Y1 += offsetY;
            bb.X2 += offsetX;
            bb.Y2 += offsetY;

            bb = BoundingBox.Intersect(bb, destination.Bounds);

            x = bb.X1;
            y = bb.Y1;
            w = bb.X2 - bb.X1;
            h = bb.Y2 - bb.Y1;

            if (w == 0 || h == 0)
            {
                return;
            }

            byte[] buff = new byte[w * source.ChannelCount];

            while (h-- > 0)
            {
                // Undoing the offset as well as the surface origin maps an absolute destination
                // pixel back to the unshifted source pixel; for example source.X = 10, offsetX = 5
                // and x = 20 read source column 5.
                source.GetSpan(x - source.X - offsetX, y - source.Y - offsetY, w, buff, 0);

                // FillSpanThroughMask reads buff one byte per pixel as coverage, so only the first
                // w bytes of the row are used as the mask.
                if (destination.ColorSpace != null)
                {
                    FillSpanThroughMask(destination, x, y, buff, 0, destination.ChannelCount, w, color);
                }
                else
                {
                    CompositeSpan(destination, x, y, buff, 0, destination.ChannelCount, w, 255, color);
                }

                y++;
            }
        }

        /// <summary>
        /// Works like CompositeSurface, but the work is further limited to bounds, which is clipped
        /// to both surfaces before the overlap is derived.
        /// </summary>
        internal static void CompositeSurfaceClipped(PdfRenderingSurface destination, PdfRenderingSurface source, int alpha, BoundingBox bounds, byte[] scratch)
        {
            bounds = BoundingBox.Intersect(bounds, destination.Bounds);
            bounds = BoundingBox.Intersect(bounds, source.Bounds);

            int x = bounds.X1;
            int y = bounds.Y1;
            int w = bounds.X2 - bounds.X1;
            int h = bounds.Y2 - bounds.Y1;

            if ((w | h) == 0)
            {
                return;
            }

            byte[] buff = new byte[w * source.ChannelCount];

            while (h-- > 0)
            {
                source.GetSpan(x - source.X, y - source.Y, w, buff, 0);

                CompositeSpan(destination, x, y, buff, 0, destination.ChannelCount, w, alpha, scratch);

                y++;
            }

        }


        /// <summary>
        /// Dispatches on the destination's channel count; only 2 and 4 channels are filled, and any
        /// other count returns without touching the destination.
        /// </summary>
        internal static void FillSpanThroughMask(PdfRenderingSurface destination, int x, int y, byte[] mask, int offset, int components, int count, byte[] color)
        {
            if (components == 4)
            {
                FillSpanThroughMask4(destination, x, y, mask, offset, count, color);
            }
            else if (components == 2)
            {
                FillSpanThroughMask2(destination, x, y, mask, offset, count, color);
            }
        }

        /// <summary>
        /// Gray-plus-alpha fill: color[0] is the gray value and color[1] its opacity. Each mask
        /// byte is scaled by that opacity, and the destination pixel moves toward the color by the
        /// resulting fraction of 256, with its alpha moving toward 255.
        /// </summary>
        internal static void FillSpanThroughMask2(PdfRenderingSurface destination, int x, int y, byte[] mask, int offset, int count, byte[] color)
        {      
            int v, r;

            v = color[1];
            // Adding v >> 7 maps 0..255 onto 0..256, so 255 becomes 256 and the later >> 8 treats
            // it as exactly one; values below 128 are unchanged.
            v += v >> 7; 

            r = color[0];

            int thrd = 0;

            // A fresh destination span of two bytes per pixel is allocated on each call.
            byte[] buff = new byte[count * 2];
            destination.GetSpan(x - destination.X, y - destination.Y, count, buff, 0);

            for (int i = 0; i < count; ++i)
            {
                thrd = mask[offset++];

                // Coverage is the mask byte, stretched the same way, times the opacity, over 256.
                // Example: mask 128 with color[1] 255 gives (128 + 1) * 256 >> 8 = 129. With
                // destination gray 0 and r = 200, the new gray is (200 * 129) >> 8 = 100 and alpha
                // 0 becomes (255 * 129) >> 8 = 128.
                thrd = (thrd + (thrd >> 7)) * v >> 8;
                // Zero coverage leaves the pixel as read; full coverage of 256 (mask 255 with
                // opacity 255) takes the shortcut that writes the color and alpha 255 directly.
                if (thrd > 0)
                {
                    if (thrd != 256)
                    {
                        buff[2 * i] = (byte)(((r - buff[2 * i]) * thrd + (buff[2 * i] << 8)) >> 8);
                        buff[2 * i + 1] = (byte)(((255 - buff[2 * i + 1]) * thrd + (buff[2 * i + 1] << 8)) >> 8);
                    }
                    else
                    {
                        buff[2 * i] = (byte)r;
                        buff[2 * i + 1] = 255;
                    }
                }
            }

            // The whole span is written back even when no pixel changed, so each call costs one
            // span read and one span write regardless of the mask.
            destination.SetSpan(x - destination.X, y - destination.Y, count, buff, 0);
        }

        /// <summary>
        /// Four-channel version of the same fill, with color[0..2] as the color and color[3] as the
        /// opacity. Coverage can never exceed 256, so thrd &lt; 256 here is the same test as thrd
        /// != 256 in the two-channel case.
        /// </summary>
        internal static void FillSpanThroughMask4(PdfRenderingSurface destination, int x, int y, byte[] mask, int offset, int count, byte[] color)
        {
            int v, r, g, b;

            v = color[3];
            v += v >> 7;         

            r = color[0];
            g = color[1];
            b = color[2];

            int thrd = 0;

            byte[] buff = new byte[count * 4];
            destination.GetSpan(x - destination.X, y - destination.Y, count, buff, 0);


            for (int i = 0; i < count; ++i)
            {
                thrd = mask[offset++];

                thrd = (thrd + (thrd >> 7)) * v >> 8;
                if (thrd > 0)
                {
                    if (thrd < 256)
                    {
                        buff[4 * i] = (byte)(((r - buff[4 * i]) * thrd + (buff[4 * i] << 8)) >> 8);
                        buff[4 * i + 1] = (byte)(((g - buff[4 * i + 1]) * thrd + (buff[4 * i + 1] << 8)) >> 8);
                        buff[4 * i + 2] = (byte)(((b - buff[4 * i + 2]) * thrd + (buff[4 * i + 2] << 8)) >> 8);
                        buff[4 * i + 3] = (byte)(((255 - buff[4 * i + 3]) * thrd + (buff[4 * i + 3] << 8)) >> 8);
                    }
                    else
                    {
                        buff[4 * i] = color[0];
                        buff[4 * i + 1] = color[1];
                        buff[4 * i + 2] = color[2];
                        buff[4 * i + 3] = 255;
                    }
                }
            }

            destination.SetSpan(x - destination.X, y - destination.Y, count, buff, 0);
        }
  
        /// <summary>
        /// Routes a row to a span routine: alpha 255 uses the opaque routines, any other positive
        /// alpha the alpha-scaled ones, and alpha of 0 or below writes nothing. One-channel rows
        /// have an opaque routine only and go through CompositeSpanN with partial alpha. Every
        /// routine reads the last channel of each source pixel as its alpha.
        /// </summary>
        internal static void CompositeSpan(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int components, int count, int alpha, byte[] scratch)
        {

            if (alpha == 255)
            {
                if (components == 1)
                {
                    CompositeOpaqueSpan1(destination, x, y, source, offset, count);
                }
                else if (components == 2)
                {
                    CompositeOpaqueSpan2(destination, x, y, source, offset, count, scratch);
                }
                else if (components == 4)
                {
                    CompositeOpaqueSpan4(destination, x, y, source, offset, count, scratch);
                }
                else
                {
                    CompositeOpaqueSpanN(destination, x, y, source, offset, components, count, scratch);
                }
            }
            else if (alpha > 0)
            {
                if (components == 2)
                {
                    CompositeSpan2(destination, x, y, source, offset, count, alpha, scratch);
                }
                else if (components == 4)
                {
                    CompositeSpan4(destination, x, y, source, offset, count, alpha, scratch); 
                }
                else
                {
                    CompositeSpanN(destination, x, y, source, offset, components, count, alpha, scratch);
                }
            } 

        }

        /// <summary>
        /// Single-channel opaque path. The one byte is both value and alpha, so each destination
        /// byte becomes the source byte plus the destination byte passed through
        /// DirectoryList.SelectAssistant with a factor derived from 255 minus the source byte. It
        /// works pixel by pixel through a one-byte array rather than a span.
        /// </summary>
        internal static void CompositeOpaqueSpan1(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int count)
        {
            int v = 0;

            byte[] buff = new byte[1];
            while (count-- > 0)
            {             
                v = DirectoryList.Multiply255(255 - source[offset]);

                destination.GetPixel(x - destination.X, y - destination.Y, buff, 0);
                // offset advances only here, after v was computed from the same byte, so both uses
                // read the current pixel.
                buff[0] = (byte)(source[offset++] + DirectoryList.SelectAssistant(buff[0], v));
                destination.SetPixel(x - destination.X, y - destination.Y, buff, 0);
                x++;
            }
        }

        /// <summary>
        /// Two-channel opaque path: reads the destination span into buffer, which must hold 2 *
        /// count bytes, combines each channel with the source in place and writes the span back
        /// once.
        /// </summary>
        internal static void CompositeOpaqueSpan2(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int count, byte[] buffer)
        {
            int v = 0;
            int i = 0;

            destination.GetSpan(x - destination.X, y - destination.Y, count, buffer, 0);

            for (; i < count; i++)
            {
                // v must be taken before the two offset++ below, because afterwards offset + 1
                // would point into the next pixel.
                v = DirectoryList.Multiply255(255 - source[offset + 1]);

                buffer[2 * i] = (byte)(source[offset++] + DirectoryList.SelectAssistant(buffer[2 * i], v));
                buffer[2 * i + 1] = (byte)(source[offset++] + DirectoryList.SelectAssistant(buffer[2 * i + 1], v));
            }

            destination.SetSpan(x - destination.X, y - destination.Y, count, buffer, 0);
        }

        /// <summary>
        /// Four-channel opaque path, matching the two-channel one with the alpha at offset + 3 and
        /// buffer holding 4 * count bytes.
        /// </summary>
        internal static void CompositeOpaqueSpan4(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int count, byte[] buffer)
        {
            int v = 0;
            int i = 0;

            destination.GetSpan(x - destination.X, y - destination.Y, count, buffer, 0);

            for (; i < count; i++)
            {
                v = DirectoryList.Multiply255(255 - source[offset + 3]);

                buffer[4 * i] = (byte)(source[offset++] + DirectoryList.SelectAssistant(buffer[4 * i], v));
                buffer[4 * i + 1] = (byte)(source[offset++] + DirectoryList.SelectAssistant(buffer[4 * i + 1], v));
                buffer[4 * i + 2] = (byte)(source[offset++] + DirectoryList.SelectAssistant(buffer[4 * i + 2], v));
                buffer[4 * i + 3] = (byte)(source[offset++] + DirectoryList.SelectAssistant(buffer[4 * i + 3], v));
            }

            destination.SetSpan(x - destination.X, y - destination.Y, count, buffer, 0);
        }

        /// <summary>
        /// General opaque path for any channel count. Each destination pixel is read into buffer
        /// from index 128 and the result is built from index 0, so buffer needs at least 128 +
        /// components bytes. With at most 128 channels, input and output never overlap.
        /// </summary>
        internal static void CompositeOpaqueSpanN(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int components, int count, byte[] buffer)
        {
            int v = 0;
            int r;
            while (count-- > 0)
            {
                // The factor comes from the pixel's last channel, read before the inner loop
                // advances offset past it.
                v = DirectoryList.Multiply255(255 - source[offset + components - 1]);

                r = 0;

                // As in the fixed-layout paths, these coordinates are shifted by the surface
                // origin.
                destination.GetPixel(x - destination.X, y - destination.Y, buffer, 128);
                for (; r < components; r++)
                {
                    buffer[r] = (byte)(source[offset++] + DirectoryList.SelectAssistant(buffer[128 + r], v));
                }
                destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);
                x++;
            }

        }

        /// <summary>
        /// Partial-alpha two-channel path: the constant alpha is passed once through
        /// DirectoryList.Multiply255. Per pixel it is combined with the source's own alpha into s,
        /// and both destination channels are mixed with the source by DirectoryList.Interpolate
        /// using s. Only buffer[0] and buffer[1] are used.
        /// </summary>
        internal static void CompositeSpan2(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int count, int alpha, byte[] buffer)
        {
            alpha = DirectoryList.Multiply255(alpha);
            int s;

            while (count-- > 0)
            {
                s = DirectoryList.SelectAssistant(source[offset + 1], alpha);

                destination.GetPixel(x - destination.X, y - destination.Y, buffer, 0);

                buffer[0] = (byte)DirectoryList.Interpolate(source[offset++], buffer[0], s);
                buffer[1] = (byte)DirectoryList.Interpolate(source[offset++], buffer[1], s);

                destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);
                x++;
            }
        }

        /// <summary>
        /// Four-channel version of the partial-alpha path; s comes from the source alpha at offset
        /// + 3 and buffer needs four bytes.
        /// </summary>
        internal static void CompositeSpan4(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int count, int alpha, byte[] buffer)
        {
            alpha = DirectoryList.Multiply255(alpha);

            int s;

            while (count-- > 0)
            {
                s = DirectoryList.SelectAssistant(source[offset + 3], alpha);

                destination.GetPixel(x - destination.X, y - destination.Y, buffer, 0);

                buffer[0] = (byte)DirectoryList.Interpolate(source[offset++], buffer[0], s);
                buffer[1] = (byte)DirectoryList.Interpolate(source[offset++], buffer[1], s);
                buffer[2] = (byte)DirectoryList.Interpolate(source[offset++], buffer[2], s);
                buffer[3] = (byte)DirectoryList.Interpolate(source[offset++], buffer[3], s);
           
                destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);
                x++;
            }
        }

        /// <summary>
        /// General partial-alpha path with the same 128-byte split in buffer as
        /// CompositeOpaqueSpanN: the destination pixel is read at 128 and the interpolated result
        /// assembled at 0.
        /// </summary>
        internal static void CompositeSpanN(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int components, int count, int alpha, byte[] buffer)
        {
            int r;

            alpha = DirectoryList.Multiply255(alpha);

            int mask = 0;
            while (count-- > 0)
            {
                mask = DirectoryList.SelectAssistant(source[offset + components - 1], alpha);

                r = 0;

                destination.GetPixel(x - destination.X, y - destination.Y, buffer, 128);
                for (; r < components; r++)
                {
                    buffer[r] = (byte)DirectoryList.Interpolate(source[offset++], buffer[128 + r], mask);
                }

                destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);

                x++;
            }
        }


        #region Helper methods

        /// <summary>
        /// Composites source into destination through a separate mask surface over the overlap of
        /// all three bounds. The mask is read one byte per pixel, and the channel count taken from
        /// source picks the routine for each row.
        /// </summary>
        internal static void CompositeThroughMask(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask)
        {
            BoundingBox bbox = BoundingBox.Intersect(destination.Bounds, source.Bounds);
            bbox = BoundingBox.Intersect(bbox, mask.Bounds);

            int x = bbox.X1;
            int y = bbox.Y1;
            int w = bbox.X2 - bbox.X1;
            int h = bbox.Y2 - bbox.Y1;

            if (w == 0 || h == 0)
            {
                return;
            }

            int cn = source.ChannelCount;

            while (h-- > 0)
            {
                CompositeSpanThroughMask(destination, source, mask, x, y, cn, w);
                y++;
            }
        }

        /// <summary>
        /// Unlike CompositeSpan, every channel count is handled here, with anything other than 2 or
        /// 4 going to the general routine.
        /// </summary>
        internal static void CompositeSpanThroughMask(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int components, int count)
        {
            if (components == 2)
            {
                CompositeSpanThroughMask2(destination, source, mask, x, y, count);
            }
            else if (components == 4)
            {
                CompositeSpanThroughMask4(destination, source, mask, x, y, count);
            }
            else
            {
                CompositeSpanThroughMaskN(destination, source, mask, x, y, components, count);
            }
            
        }

        /// <summary>
        /// Masked two-channel path, one pixel at a time through small arrays allocated once per
        /// call. The mask byte is scaled to ma, and k is 255 minus the source alpha combined with
        /// ma, scaled the same way. Each channel is then DirectoryList.Blend of the source channel
        /// with ma and the destination channel with k.
        /// </summary>
        internal static void CompositeSpanThroughMask2(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int count)
        {

            byte[] sp = new byte[2];
            byte[] dp = new byte[2];

            byte[] m = new byte[1];

            while (count-- > 0)
            {
                source.GetPixel(x - source.X, y - source.Y, sp, 0);
                destination.GetPixel(x - destination.X, y - destination.Y, dp, 0);
                mask.GetPixel(x - mask.X, y - mask.Y, m, 0);

                int ma = m[0];

                ma = DirectoryList.Multiply255(ma);

                var k = DirectoryList.SelectAssistant(sp[1], ma);
                k = 255 - k;
                k = DirectoryList.Multiply255(k);
                
                // Each result depends only on its own destination channel and on sp, so writing
                // the alpha before the color does not change the color result.
                dp[1] = (byte)(DirectoryList.Blend(sp[1], ma, dp[1], k));
                dp[0] = (byte)(DirectoryList.Blend(sp[0], ma, dp[0], k));

                destination.SetPixel(x - destination.X, y - destination.Y, dp, 0);

                x++;
            }
        }

        internal static void CompositeSpanThroughMask4(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int count)
        {

            byte[] sp = new byte[4];
            byte[] dp = new byte[4];

            byte[] m = new byte[1];

            while (count-- > 0)
            {
                source.GetPixel(x - source.X, y - source.Y, sp, 0);
                destination.GetPixel(x - destination.X, y - destination.Y, dp, 0);
                mask.GetPixel(x - mask.X, y - mask.Y, m, 0);

                int ma = m[0];

                ma = DirectoryList.Multiply255(ma);

                var k = DirectoryList.SelectAssistant(sp[3], ma);
                k = 255 - k;
                k = DirectoryList.Multiply255(k);

                dp[3] = (byte)(DirectoryList.Blend(sp[3], ma, dp[3], k));
                dp[0] = (byte)(DirectoryList.Blend(sp[0], ma, dp[0], k));
                dp[1] = (byte)(DirectoryList.Blend(sp[1], ma, dp[1], k));
                dp[2] = (byte)(DirectoryList.Blend(sp[2], ma, dp[2], k));               

                destination.SetPixel(x - destination.X, y - destination.Y, dp, 0);

                x++;
            }
        }

        /// <summary>
        /// General masked path. sp and dp are sized from each surface's channel count, and the loop
        /// runs over components, which CompositeThroughMask sets to source.ChannelCount, so
        /// destination needs at least as many channels. The source alpha is the last element of sp.
        /// </summary>
        internal static void CompositeSpanThroughMaskN(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int components, int count)
        {
            int m, k;
            byte[] sp = new byte[source.ChannelCount];
            byte[] dp = new byte[destination.ChannelCount];

            byte[] ag = new byte[1];

            int i = 0;

            while (count-- > 0)
            {
                i = 0;

                source.GetPixel(x - source.X, y - source.Y, sp, 0);
                destination.GetPixel(x - destination.X, y - destination.Y, dp, 0);
                mask.GetPixel(x - mask.X, y - mask.Y, ag, 0);

                m = ag[0];
                m = DirectoryList.Multiply255(m);

                k = DirectoryList.SelectAssistant(sp[sp.Length - 1], m);
                k = 255 - k;
                k = DirectoryList.Multiply255(k);


                for (; i < components; i++)
                {
                    dp[i] = (byte)(DirectoryList.Blend(sp[i], m, dp[i], k));
                }

                destination.SetPixel(x - destination.X, y - destination.Y, dp, 0);

                x++;
            }
        }

        /// <summary>
        /// Blends source over destination with a blend mode. Four-channel sources whose mode is at
        /// or after PdfBlendMode.Hue take the non-separable path, which mixes the three color
        /// channels together; everything else is blended channel by channel. scratch must hold a
        /// whole destination row, since both span routines read the destination span into it.
        /// </summary>
        internal static void BlendSurface(PdfRenderingSurface destination, PdfRenderingSurface source, int alpha, byte[] scratch, PdfBlendMode mode)
        {
            int x, y, w, h;

            BoundingBox bb = BoundingBox.Intersect(destination.Bounds, source.Bounds);
            x = bb.X1;
            y = bb.Y1;
            w = bb.X2 - bb.X1;
            h = bb.Y2 - bb.Y1;

            if ((w | h) == 0)
            {
                return;
            }
            
            // One source row, reused for every row on either path.
            byte[] buff = new byte[w * source.ChannelCount];
            // The test relies on the enum order placing every non-separable mode at or after Hue;
            // sources with other channel counts are always blended separably, even for those
            // modes.
            if ((source.ChannelCount == 4) && (mode >= PdfBlendMode.Hue))
            {
                while (h-- > 0)
                {
                    source.GetSpan(x - source.X, y - source.Y, w, buff, 0);

                    BlendSpanNonSeparable(destination, x, y, buff, 0, w, mode, scratch);

                    y++;
                }

                return;
            }

            while (h-- > 0)
            {
                source.GetSpan(x - source.X, y - source.Y, w, buff, 0);

                BlendSpanSeparable(destination, x, y, buff, 0, w, mode, scratch);

                y++;
            }
        }

        /// <summary>
        /// Separable blend of one row. The last of destination.ChannelCount channels is alpha, and
        /// source is stepped by the same count, so both sides must share a layout. Color channels
        /// are un-premultiplied, mixed by the mode, and recombined with both alphas; the alpha is
        /// written after the inner loop.
        /// </summary>
        internal static void BlendSpanSeparable(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int count, PdfBlendMode mode, byte[] buffer)
        {
            var cn = destination.ChannelCount;
            destination.GetSpan(x - destination.X, y - destination.Y, count, buffer, 0);

            int hd = 0;
            int ff;

            int last = cn - 1;

            int n = count;

            while (n-- > 0)
            {

                var sa = source[offset + last];
                var da = buffer[hd + last];

                int d = DirectoryList.MultiplyRound(sa, da);


                // 65280 is 255 * 256, so value * fs >> 8 divides a channel by its alpha and
                // rescales it to 0..255. Example: alpha 128 gives fs = 510, and a channel of 64
                // becomes 64 * 510 >> 8 = 127. Zero alpha gives a factor of 0 rather than a
                // division by zero, so its color reads as 0.
                var fs = sa != 0 ? 65280 / sa : 0;
                var fd = da != 0 ? 65280 / da : 0;

                int i = 0;
                for (; i < last; i++)
                {

                    var ffs = source[offset + i] * fs >> 8;
                    var ffd = buffer[hd + i] * fd >> 8;

                    // A mode not listed in the switch uses 255 as its blended value.
                    ff = 255;

                    switch (mode)
                    {
                        case PdfBlendMode.Normal:
                            ff = ffs;
                            break;
                        case PdfBlendMode.Multiply:
                            ff = DirectoryList.MultiplyRound(ffd, ffs);
                            break;
                        case PdfBlendMode.Screen:
                            ff = DirectoryList.Screen(ffd, ffs);
                            break;
                        case PdfBlendMode.Overlay:
                            ff = DirectoryList.HardLight(ffs, ffd);
                            break;
                        case PdfBlendMode.Darken:
                            ff = ffd < ffs ? ffd : ffs;
                            break;
                        case PdfBlendMode.Lighten:
                            ff = ffd > ffs ? ffd : ffs;
                            break;
                        case PdfBlendMode.ColorDodge:
                            ff = DirectoryList.ColorDodge(ffd, ffs);
                            break;
                        case PdfBlendMode.ColorBurn:
                            ff = DirectoryList.ColorBurn(ffd, ffs);
                            break;
                        case PdfBlendMode.HardLight:
                            ff = DirectoryList.HardLight(ffd, ffs);
                            break;
                        case PdfBlendMode.SoftLight:
                            ff = DirectoryList.SoftLight(ffd, ffs);
                            break;
                        case PdfBlendMode.Difference:
                            ff = System.Math.Abs(ffd - ffs);
                            break;
                        case PdfBlendMode.Exclusion:
                            ff = ffd + ffs - (DirectoryList.MultiplyRound(ffd, ffs) << 1);
                            break;
                    }

                    // The new channel sums three DirectoryList.MultiplyRound terms: the
                    // destination channel with 255 - sa, the source channel with 255 - da, and the
                    // blend result ff with d, derived from both alphas. The first two use the
                    // stored channel values, not the un-premultiplied ones.
                    buffer[hd + i] = (byte)(DirectoryList.MultiplyRound(255 - sa, buffer[hd + i]) + DirectoryList.MultiplyRound(255 - da, source[offset + i]) + DirectoryList.MultiplyRound(d, ff)); 
                
                }

                // When the loop ends, i equals last, so this writes the alpha slot as da + sa - d.
                buffer[hd + i] = (byte)(da + sa - d);
                offset += cn;
                hd += cn;
            }
            destination.SetSpan(x - destination.X, y - destination.Y, count, buffer, 0);

        }

        /// <summary>
        /// Non-separable blend for four-channel pixels with alpha at index 3. The three color
        /// channels of both sides are un-premultiplied as in BlendSpanSeparable and passed highest
        /// index first to the DirectoryList routine for the mode. Its three outputs go back to
        /// indices 2, 1 and 0, and any mode other than Saturation, Color or Luminosity falls
        /// through to BlendHue.
        /// </summary>
        internal static void BlendSpanNonSeparable(PdfRenderingSurface destination, int x, int y, byte[] source, int offset, int count, PdfBlendMode mode, byte[] buffer)
        {
            destination.GetSpan(x - destination.X, y - destination.Y, count, buffer, 0);

            int hd = 0;
            int kc = 255;
            int ff = 255;
            int od = 255;

            int n = count;

            while (n-- > 0)
            {
                var sa = source[offset + 3];
                var da = buffer[hd + 3];

                int d = DirectoryList.MultiplyRound(sa, da);

                var fs = sa != 0 ? 65280 / sa : 0;
                var fd = da != 0 ? 65280 / da : 0;

                var ffab = source[offset + 2] * fs >> 8;
                var ffaa = source[offset + 1] * fs >> 8;
                var ffa = source[offset] * fs >> 8;

                var ff0b = buffer[hd + 2] * fd >> 8;
                var ff0a = buffer[hd + 1] * fd >> 8;
                var ff0 = buffer[hd] * fd >> 8;

                switch (mode)
                {
                    case PdfBlendMode.Saturation:
                        DirectoryList.PrintActivator(ff0b, ff0a, ff0, ffab, ffaa, ffa, out kc, out ff, out od);
                        break;
                    case PdfBlendMode.Color:
                        DirectoryList.BlendColor(ff0b, ff0a, ff0, ffab, ffaa, ffa, out kc, out ff, out od);
                        break;
                    case PdfBlendMode.Luminosity:
                        DirectoryList.CopyAddin(ff0b, ff0a, ff0, ffab, ffaa, ffa, out kc, out ff, out od);
                        break;
                    case PdfBlendMode.Hue:
                    default:
                        DirectoryList.BlendHue(ff0b, ff0a, ff0, ffab, ffaa, ffa, out kc, out ff, out od);
                        break;
                }

                // Each color channel is recombined as in BlendSpanSeparable, pairing kc with index
                // 2, ff with index 1 and od with index 0. The alpha uses da and sa captured before
                // any writes, so its position last does not matter.
                buffer[hd + 2] = (byte)(DirectoryList.MultiplyRound(255 - sa, buffer[hd + 2]) + DirectoryList.MultiplyRound(255 - da, source[offset + 2]) + DirectoryList.MultiplyRound(d, kc));
                buffer[hd + 1] = (byte)(DirectoryList.MultiplyRound(255 - sa, buffer[hd + 1]) + DirectoryList.MultiplyRound(255 - da, source[offset + 1]) + DirectoryList.MultiplyRound(d, ff));
                buffer[hd] = (byte)(DirectoryList.MultiplyRound(255 - sa, buffer[hd]) + DirectoryList.MultiplyRound(255 - da, source[offset]) + DirectoryList.MultiplyRound(d, od));
                buffer[hd + 3] = (byte)(da + sa - d);

                offset += 4;
                hd += 4;
            }

            destination.SetSpan(x - destination.X, y - destination.Y, count, buffer, 0);

        }
        #endregion
    }
}
