/*
 * Exposes a rendering surface as a read-only, seekable stream. Subclasses set length and supply
 * Read, while this base keeps the shared position cursor bounded to the range 0 to length.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal abstract class PdfRenderingSurfaceStream : PdfStream
	{
		protected PdfRenderingSurface surface;
		protected long length;
		protected long position;

		internal PdfRenderingSurfaceStream(PdfRenderingSurface surface)
		{
			this.surface = surface;
			position = 0;
		}

		public override long Length
		{
			get { return length; }
		}

		public override long Position
		{
			get
			{
				return position;
			}
			set
			{
				// While length is zero the setter ignores the value; otherwise a value above
				// length clamps to it, e.g. 500 with length 400 gives 400.
				if (length > 0)
				{
					position = value <= length ? value : length;
				}
			}
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return true; }
		}

		/// <summary>
		/// Returns -1 whatever the position; only Read yields bytes.
		/// </summary>
		public override int ReadByte()
		{
			return -1;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
		}

		public override void WriteByte(byte value)
		{
		}

		public override void SetLength(long value)
		{
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					position = offset;
					break;

				case SeekOrigin.Current:
					position += offset;
					break;

				case SeekOrigin.End:
					// End counts backwards: offset 100 with length 400 gives 300.
					position = length - offset;
					break;
			}

			// Each origin's result is bounded here, so Seek(-5, Begin) yields 0.
			if (position < 0)
				position = 0;

			if (position > length)
				position = length;

			return position;
		}

		public override int Peek()
		{
			return -1;
		}
	}
}
