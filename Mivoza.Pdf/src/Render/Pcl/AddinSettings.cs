/*
 * Declares a callback taking a shading and a rendering graphics state.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void AddinSettings(GraphicShading sh, PdfRenderingGraphicsState gs);
}
