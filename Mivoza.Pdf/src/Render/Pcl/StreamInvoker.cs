/*
 * Declares a callback taking a graphic image and a rendering graphics state.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void StreamInvoker(GraphicImage img, PdfRenderingGraphicsState gs);
}
