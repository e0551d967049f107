/*
 * Builds a holder for a font loaded from a stream, plus flags, points, boxes and indices set by
 * callers. Load stores the authorized argument in PrintActivator, and DisableCommand returns
 * CopyAddin mapped through a matrix.
 */
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class EditorQueue
	{
		internal EditorTable Font { get; set; }

		internal bool TestNetwork { get; set; }

		internal bool ClearFile { get; set; }

		internal bool AttachView { get; set; }

		internal double[] CopyAddin { get; set; }

		internal bool PrintActivator { get; set; }

		internal BoundingBox[] CloneNode { get; set; }

		internal int[] AttachDevice { get; set; }

		internal double[] DisableCommand(int intPointCount, PdfMatrix matrix, double[] destPoints)
		{
			// The passed destPoints array is replaced, not filled; cloning CopyAddin keeps the
			// stored points untransformed across calls.
			destPoints = (double[])this.CopyAddin.Clone();
			matrix.TransformPoints(destPoints);
			return destPoints;
		}

		internal static EditorQueue Load(Stream stream, string type, string title, int titleIndex, bool authorized)
		{
			EditorQueue img = new EditorQueue();
			// If EditorTable.LoadFont fails, the error is swallowed and Font stays
			// null. Callers must handle that null.
			try {
				img.Font = EditorTable.LoadFont(stream, type, title, titleIndex);
			}
			catch { }
			// Set even when font loading failed.
			img.PrintActivator = authorized;
			return img;
		}
	}
}
