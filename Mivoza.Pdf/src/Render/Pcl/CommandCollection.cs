/*
 * Streams an RgbaInt surface as bytes, splitting each int pixel into four bytes from most to least
 * significant. Read works out its starting pixel and byte within that pixel from m_Position, so
 * callers may read in chunks of any size.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class CommandCollection : ActivityStream
	{
		#region private instance fields
		private int m_SourceIndex;
		private int m_DestinationIndex;
		private byte[] m_RightShiftFactors;
		#endregion
		
		#region public methods
		internal CommandCollection(PdfRgbaIntRenderingSurface renderingSurface) : base(renderingSurface)
		{
			m_SourceIndex = m_DestinationIndex = 0;
			// Shift amounts indexed by byte-in-pixel: pixel 0x11223344 comes out as 0x11, 0x22,
			// 0x33, 0x44.
			m_RightShiftFactors = new byte[] {24, 16, 8, 0};
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Returns 0 once the stream is empty or fully read.
			if ((m_Size == 0) || (m_Position == m_Size))
			{
				return 0;
			}
			else
			{
				// Clamps the request to the bytes left; with 10 left and count 64, 10 bytes are
				// produced.
				int numberOfBytes = (int)Math.Min((m_Size - m_Position), count);
				count = numberOfBytes;
				PdfRgbaIntRenderingSurface surface = m_RenderingSurface as PdfRgbaIntRenderingSurface;
				// Position 6 gives pixel 1 and byte 2 within it, which is shifted right by 8.
				m_DestinationIndex = (int)(m_Position / 4);
				m_SourceIndex = (int)(m_Position % 4);
				while(count > 0)
				{
					// m_SourceIndex and m_DestinationIndex are taken from m_Position, so a read may
					// end partway through a pixel and the next call resumes there.
					buffer[offset] = (byte)((surface.Bitmap[m_DestinationIndex] >> m_RightShiftFactors[m_SourceIndex]) & 0xFF);
					m_SourceIndex++;
					if (m_SourceIndex == 4)
					{
						m_SourceIndex = 0;
						m_DestinationIndex++;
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
