/*
 * Declares a callback taking a pattern dictionary, graphics state and stroke flag.
 */
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void DeploymentOptions(PdfCosDictionary cosPattern, PdfRenderingGraphicsState gs, bool isStroke);
}
