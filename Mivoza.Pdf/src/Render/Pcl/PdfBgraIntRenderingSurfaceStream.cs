using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class PdfBgraIntRenderingSurfaceStream : PdfRenderingSurfaceDeviceStream
	{
		private byte[] shifts;
		private int channel;
		private int pixel;

		internal PdfBgraIntRenderingSurfaceStream(PdfBgraIntRenderingSurface surface)
			: base(surface)
		{
			channel = pixel = 0;
			// Output bytes come from bit shifts 8, 16, 24 and 0 in that order, so the int's bytes
			// are emitted from low to high with the lowest byte last.
			shifts = new byte[] { 8, 16, 24, 0 };
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (length == 0 || position == length)
				return 0;

			int toRead = (int)Math.Min(length - position, count);

			count = toRead;

			var isf = surface as PdfBgraIntRenderingSurface;

			pixel = (int)(position / 4);
			channel = (int)(position % 4);

			while (count > 0)
			{
				buffer[offset] = (byte)((isf.Bitmap[pixel] >> shifts[channel]) & 0xff);

				channel++;

				if (channel == 4)
				{
					channel = 0;
					pixel++;
				}

				count--;
				offset++;
			}

			// Only position moves here. The pixel and channel cursor is derived from position at
			// the start of each read, so Seek and the reset inside WriteTo rewind it.
			position += toRead;
			return toRead;
		}
	}
}
