/*
 * Base for filters that turn a grayscale byte surface into a packed black-and-white surface; the
 * base conversion writes nothing.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
    public abstract class PdfBinarizationFilter
    {
        protected PdfBinarizationFilter()
        {
        }

        internal virtual void SearchControl(PdfGrayscaleByteRenderingSurface source, PdfBlackWhiteByteRenderingSurface destination)
        {
        }
    }
}
