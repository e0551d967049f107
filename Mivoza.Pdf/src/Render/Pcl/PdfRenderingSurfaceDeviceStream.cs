using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal abstract class PdfRenderingSurfaceDeviceStream : PdfRenderingSurfaceStream
	{
		internal PdfRenderingSurfaceDeviceStream(PdfRenderingSurface surface)
			: base(surface)
		{
			// Each surface pixel is exported as 4 bytes. A 100x50 surface gives a length of 20000.
			length = surface.width * surface.height * 4;
		}

		public override void WriteTo(System.IO.Stream stream)
		{
			byte[] buffer = new byte[surface.width * 4];

			int csp = surface.height;
			// The position is saved before writing and restored afterwards, so WriteTo does not
			// disturb a reader's current position.
			long osp = Position;
			Position = 0;

			while (csp-- > 0)
			{
				// Writes one row of width*4 bytes per pass. It writes only the bytes that
				// Read returns.
				int n = Read(buffer, 0, buffer.Length);
				stream.Write(buffer, 0, n);
			}

			Position = osp;
		}
	}
}
