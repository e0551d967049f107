/*
 * Streams a GrayscaleByte surface as four bytes per pixel: the gray value three times, followed by
 * an alpha of 255. Position maps back to a pixel and channel, so reads may stop and resume
 * mid-pixel.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class VectorInvoker : ActivityStream
	{
		#region public methods
		internal VectorInvoker(PdfGrayscaleByteRenderingSurface renderingSurface) : base(renderingSurface)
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

				PdfGrayscaleByteRenderingSurface surface = m_RenderingSurface as PdfGrayscaleByteRenderingSurface;
				// Position 9 gives pixel 2 and channel 1, so the first byte written is Bitmap[2].
				int index = (int)(m_Position / 4);
				int channel = (int)(m_Position % 4);
				while (count > 0)
				{
					// Channels 0 to 2 all repeat the same gray byte.
					buffer[offset] = (channel == 3) ? (byte)255 : surface.Bitmap[index];
					channel++;
					if (channel == 4)
					{
						channel = 0;
						index++;
					}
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
