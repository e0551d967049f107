/*
 * Streams a GrayscaleByte surface's bitmap unchanged, one byte per pixel, in chunks from the
 * current position.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class DeviceEditor : ControlLoader
	{
		#region public methods
		internal DeviceEditor(PdfGrayscaleByteRenderingSurface renderingSurface) : base(renderingSurface)
		{
			// One byte per pixel, so a 100 × 50 surface streams 5000 bytes.
			m_Size = (renderingSurface.Width * renderingSurface.Height);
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
				PdfGrayscaleByteRenderingSurface surface = m_RenderingSurface as PdfGrayscaleByteRenderingSurface;
				// Stream offsets map one-to-one onto bitmap offsets, so a plain array copy
				// suffices.
				Array.Copy(surface.Bitmap, (int)m_Position, buffer, offset, numberOfBytes);

				m_Position += numberOfBytes;
				return numberOfBytes;
			}
		}
		#endregion
	}
}
