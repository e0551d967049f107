/*
 * Declares a callback taking a path, a graphics state and a fill mode.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void FileResolver(GraphicPath path, PdfRenderingGraphicsState gs, PdfFillMode fillMode);
}
