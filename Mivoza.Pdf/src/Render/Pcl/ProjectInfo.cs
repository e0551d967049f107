/*
 * Declares a callback taking a form XObject stream and a rendering graphics state.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void ProjectInfo(PdfCosStream formXObject, PdfRenderingGraphicsState gs);
}
