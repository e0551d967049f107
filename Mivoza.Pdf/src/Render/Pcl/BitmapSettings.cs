/*
 * Callback signature over an int destination array, a source surface, two indices and an Aspect
 * value.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void BitmapSettings(int[] dst, int dstIndex, PdfRenderingSurface src, int srcIndex, Aspect weights);
}
