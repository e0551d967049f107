/*
 * Streams a BlackWhiteByte surface's packed bitmap bytes as they are, with the stream length set
 * to whole bytes per row times the row count.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class ContextSet : ControlLoader
	{
		#region public methods
		/// <summary>
		/// Rows are rounded up to whole bytes: width 10 gives (10 + 7) / 8 = 2 bytes per row, so
		/// height 5 gives a length of 10.
		/// </summary>
		internal ContextSet(PdfBlackWhiteByteRenderingSurface renderingSurface) : base(renderingSurface)
		{
			// Adjust size for alignment.
			m_Size = (((renderingSurface.Width * 1 + 7) / 8) * renderingSurface.Height);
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
				PdfBlackWhiteByteRenderingSurface surface = m_RenderingSurface as PdfBlackWhiteByteRenderingSurface;
				// Stream offsets match bitmap offsets, so a direct array copy from m_Position
				// suffices.
				Array.Copy(surface.Bitmap, (int)m_Position, buffer, offset, numberOfBytes);

				m_Position += numberOfBytes;
				return numberOfBytes;
			}
		}
		#endregion
	}
}
