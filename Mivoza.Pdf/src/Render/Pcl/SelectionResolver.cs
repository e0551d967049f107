/*
 * Streams a BgrByte surface as RGB: each chunk is copied from the bitmap, then the first and third
 * byte of every three-byte group are swapped in the caller's buffer. The length is width × height
 * × 3.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class SelectionResolver : ControlLoader
	{
		#region public methods
		internal SelectionResolver(PdfBgrByteRenderingSurface renderingSurface) : base(renderingSurface)
		{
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
				PdfBgrByteRenderingSurface surface = m_RenderingSurface as PdfBgrByteRenderingSurface;
				Array.Copy(surface.Bitmap, (int)m_Position, buffer, offset, numberOfBytes);

				// convert bgr to rgb
				byte temp = 0;
				// Groups are counted from offset, and i < numberOfBytes - 2 keeps the third byte
				// in range: with 7 bytes, the groups at 0 and 3 are swapped and byte 6 is left as
				// copied.
				for (int i = 0; i < numberOfBytes - 2; i += 3)
				{
					temp = buffer[offset + i];
					buffer[offset + i] = buffer[offset + i + 2];
					buffer[offset + i + 2] = temp;
				}
				m_Position += numberOfBytes;
				return numberOfBytes;
			}
		}
		#endregion
	}
}
