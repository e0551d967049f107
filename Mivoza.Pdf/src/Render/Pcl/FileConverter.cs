/*
 * Streams an RgbByte surface as four bytes per pixel, copying red, green and blue and adding an
 * alpha byte of 255. The stream length comes from the base class, and each Read maps its position
 * back to a source pixel and channel, so chunks may start mid-pixel.
 */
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
				// Every 4 stream bytes map to 3 source bytes: position 6 gives index 3 and channel
				// 2, so the first byte read is Bitmap[5].
				int index = (int)(m_Position / 4) * 3;
				int channel = (int)(m_Position % 4);
				PdfRgbByteRenderingSurface surface = m_RenderingSurface as PdfRgbByteRenderingSurface;
				while (count > 0)
				{
					// Channel 3 has no source byte and is always emitted as opaque 255.
					buffer[offset] = (channel < 3) ? surface.Bitmap[index + channel] : (byte)255;
					channel++;
					if (channel == 4)
					{
						channel = 0;
						index += 3;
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
