/*
 * Declares a callback taking a path, graphics state, fill mode and text-path flag.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void PartitionDictionary(GraphicPath path, PdfRenderingGraphicsState gs, PdfFillMode fillMode, bool isTextPath);
}
