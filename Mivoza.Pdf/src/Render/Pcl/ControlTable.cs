/*
 * Declares a callback taking a graphic path and a rendering graphics state.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void ControlTable(GraphicPath path, PdfRenderingGraphicsState gs);
}
