/*
 * Declares a callback that takes only a rendering graphics state and returns nothing.
 */
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void ActionSet(PdfRenderingGraphicsState gs);
}
