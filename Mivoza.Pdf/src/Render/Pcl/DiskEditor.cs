/*
 * Streams an RgbByte surface's bitmap unchanged, three bytes per pixel, from the current position
 * onward.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class DiskEditor : ControlLoader
	{
		#region public methods
		internal DiskEditor(PdfRgbByteRenderingSurface renderingSurface) : base(renderingSurface)
		{
			// Three bytes per pixel: a 4 × 2 surface gives a length of 24.
			m_Size = (renderingSurface.Width * renderingSurface.Height * 3);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if ((m_Size == 0) || (m_Position == m_Size))
			{
				return 0;
			}
			else
			{
				int numberOfBytes = (int)Math.Min((m_Size - m_Position), count);
				PdfRgbByteRenderingSurface surface = m_RenderingSurface as PdfRgbByteRenderingSurface;
				// Byte offsets match the bitmap's, so chunks of any size copy directly.
				Array.Copy(surface.Bitmap, (int)m_Position, buffer, offset, numberOfBytes);

				m_Position += numberOfBytes;
				return numberOfBytes;
			}
		}
		#endregion
	}
}
