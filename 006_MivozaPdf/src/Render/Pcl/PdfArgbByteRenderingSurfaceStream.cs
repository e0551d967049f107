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

			// Reads are done in 4-byte groups, so count should be a multiple of 4 to avoid writing
			// past the reported amount.
			int toRead = (int)Math.Min(length - position, count);

			count = toRead;

			var bmap = surface as PdfArgbByteRenderingSurface;

			while (count > 0)
			{
				// Each source pixel's bytes 1, 2, 3 and 0 are reordered so the first source byte
				// ends up last.
				buffer[offset] = bmap.Bitmap[position + 1];
				buffer[offset + 1] = bmap.Bitmap[position + 2];
				buffer[offset + 2] = bmap.Bitmap[position + 3];
				buffer[offset + 3] = bmap.Bitmap[position];

				count -= 4;
				offset += 4;
				position += 4;
			}

			return toRead;
		}
	}
}
