/*
 * Declares a callback taking destination and source surfaces with coordinates, weights, width,
 * alpha, colour bytes and an orientation flag.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void ConfigLoader(
		PdfRenderingSurface dst, int dstX, int dstY,
		PdfRenderingSurface src, int u, int v, int fa, int fb,
		int w, int alpha, byte[] color, int colorOffset, bool isHorizontal);
}
