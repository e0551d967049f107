using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class FileConverter : ActivityStream
	{
		#region public methods

		internal FileConverter(PdfRgbByteRenderingSurface renderingSurface) : base(renderingSurface)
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
				// Maps the four-byte output position to a three-byte source pixel; output position
				// 4 starts at source index 3.
				int index = (int)(m_Position / 4) * 3;
				PdfRgbByteRenderingSurface surface = m_RenderingSurface as PdfRgbByteRenderingSurface;
				while (count > 0)
				{
					buffer[offset] = surface.Bitmap[index];
					buffer[offset + 1] = surface.Bitmap[index + 1];
					buffer[offset + 2] = surface.Bitmap[index + 2];
					// The channel order is kept and a fourth byte of 255 is added as an opaque
					// alpha.
					buffer[offset + 3] = 255;
					index += 3;
					count -= 4;
					offset += 4;
				}
				m_Position += numberOfBytes;
				return numberOfBytes;
			}
		}
		#endregion
	}
}
