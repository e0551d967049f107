using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class PdfArgbByteRenderingSurfaceStream : PdfRenderingSurfaceDeviceStream
	{
		internal PdfArgbByteRenderingSurfaceStream(PdfArgbByteRenderingSurface surface)
			: base(surface)
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (length == 0 || position == length)
				return 0;

			// Reads are done byte by byte, mapping each position to its byte in the source pixel.
			int toRead = (int)Math.Min(length - position, count);

			count = toRead;

			var bmap = surface as PdfArgbByteRenderingSurface;

			while (count > 0)
			{
				// Each source pixel's bytes 1, 2, 3 and 0 are reordered so the first source byte
				// ends up last.
				var pixel = position - position % 4;
				buffer[offset] = bmap.Bitmap[pixel + (position + 1) % 4];

				count -= 1;
				offset += 1;
				position += 1;
			}

			return toRead;
		}
	}
}
