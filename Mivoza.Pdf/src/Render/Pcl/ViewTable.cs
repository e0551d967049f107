/*
 * Declares a callback with the same signature as ActionSet, taking only a rendering graphics
 * state.
 */
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void ViewTable(PdfRenderingGraphicsState gs);
}
