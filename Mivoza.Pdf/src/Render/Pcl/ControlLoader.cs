/*
 * Base for surface streams whose subclasses set their own length; WriteTo copies from the current
 * Position to the end into another stream, then puts Position back.
 */
using System.IO;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal abstract class ControlLoader : SolutionLayout
	{
		#region public methods
		internal ControlLoader(PdfRenderingSurface renderingSurface) : base(renderingSurface)
		{
		}

		public override void WriteTo(Stream stream)
		{
			byte[] buffer = new byte[65536];
			int nBytesRead = buffer.Length;

			long streamPosition = Position;
			// Stops after the first short read; if the bytes left are an exact multiple of 65536,
			// one last Read returns 0 and writes nothing.
			while (nBytesRead == buffer.Length)
			{
				nBytesRead = Read(buffer, 0, buffer.Length);
				stream.Write(buffer, 0, nBytesRead);
			}

			// Restoring Position lets the same stream be written or read again from where it was.
			Position = streamPosition;
		}
		#endregion
	}
}
