using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class PdfArgbIntRenderingSurfaceStream : PdfRenderingSurfaceDeviceStream
	{
		private byte[] shifts;
		private int channel;
		private int pixel;

		internal PdfArgbIntRenderingSurfaceStream(PdfArgbIntRenderingSurface surface)
			: base(surface)
		{
			channel = pixel = 0;
			// Each output byte takes the bits at these shifts in turn: 16, 8, 0 and then 24.
			shifts = new byte[] { 16, 8, 0, 24 };
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (length == 0 || position == length)
				return 0;

			int toRead = (int)Math.Min(length - position, count);

			count = toRead;

			var isf = surface as PdfArgbIntRenderingSurface;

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

			// Position is advanced here; the pixel and channel cursor is taken from it on each
			// call.
			position += toRead;
			return toRead;
		}
	}
}
