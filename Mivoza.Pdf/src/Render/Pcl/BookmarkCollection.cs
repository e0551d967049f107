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
				var position = m_Position;
				while (count > 0)
				{
					// Writes the channels in reversed order (BGR to RGB) and adds an opaque alpha
					// of 255; each pass emits one byte, so any count and position are handled.
					int channel = (int)(position % 4);
					buffer[offset] = (channel == 3) ? (byte)255 : surface.Bitmap[index + 2 - channel];
					if (channel == 3) index += 3;
					position++;
					count--;
					offset++;
				}
				m_Position += numberOfBytes;
				return numberOfBytes;
			}
		}
		#endregion
	}
}
