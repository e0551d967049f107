using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class BookmarkCollection : ActivityStream
	{
		#region public methods
		internal BookmarkCollection(PdfBgrByteRenderingSurface renderingSurface) : base(renderingSurface)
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

				PdfBgrByteRenderingSurface surface = m_RenderingSurface as PdfBgrByteRenderingSurface;
				// Each output pixel is four bytes and each source pixel three, so output position
				// 8 maps to source index 6.
				int index = (int)(m_Position / 4) * 3;
				while (count > 0)
				{
					// Writes the channels in reversed order (BGR to RGB) and adds an opaque alpha
					// of 255; each pass emits four bytes, so count should be a multiple of four.
					buffer[offset] = surface.Bitmap[index + 2];
					buffer[offset + 1] = surface.Bitmap[index + 1];
					buffer[offset + 2] = surface.Bitmap[index];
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
