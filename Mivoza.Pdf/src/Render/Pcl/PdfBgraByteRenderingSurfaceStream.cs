/*
 * Streams a byte surface's bitmap 4 bytes per pixel, with bytes 0 and 2 of each pixel swapped.
 * Read copies whole pixels when the position is aligned and at least four bytes are left, and
 * otherwise maps one byte at a time; position carries across calls.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class PdfBgraByteRenderingSurfaceStream : PdfRenderingSurfaceDeviceStream
	{
		internal PdfBgraByteRenderingSurfaceStream(PdfBgraByteRenderingSurface surface)
			: base(surface)
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (length == 0 || position == length)
				return 0;

			int toRead = (int)Math.Min(length - position, count);

			count = toRead;

			var bmap = surface as PdfBgraByteRenderingSurface;

			while (count > 0)
			{
				if (count < 4 || position % 4 != 0)
				{
					int idx = (int)(position % 4);
					// The per-byte path gives the same swap for a read that starts or ends
					// mid-pixel. For example, position 6 has idx 2 and reads source byte 6 - 2 + 0
					// = 4.
					buffer[offset] = bmap.Bitmap[position - idx + (idx == 0 ? 2 : idx == 2 ? 0 : idx)];
					count--;
					offset++;
					position++;
					continue;
				}

				// Source bytes 0 and 2 are swapped for each 4-byte pixel, while bytes 1 and 3 stay
				// in place.
				buffer[offset] = bmap.Bitmap[position + 2];
				buffer[offset + 1] = bmap.Bitmap[position + 1];
				buffer[offset + 2] = bmap.Bitmap[position];
				buffer[offset + 3] = bmap.Bitmap[position + 3];

				count -= 4;
				offset += 4;
				position += 4;
			}

			return toRead;
		}
	}
}
