/*
 * Streams an RgbaByte surface's bitmap bytes unchanged from the current position; its length is
 * left to the base class.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class ReferenceToken : ActivityStream
	{
		#region public methods
		internal ReferenceToken(PdfRgbaByteRenderingSurface renderingSurface) : base(renderingSurface)
		{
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
				count = numberOfBytes;

				PdfRgbaByteRenderingSurface surface = m_RenderingSurface as PdfRgbaByteRenderingSurface;
				// Stream and bitmap offsets match, so count bytes are copied straight from Bitmap
				// starting at m_Position.
				Array.Copy(surface.Bitmap, (int)m_Position, buffer, offset, count);

				m_Position += numberOfBytes;
				return numberOfBytes;
			}
		}
		#endregion
	}
}
