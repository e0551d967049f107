/*
 * Error diffusion with weight 2 to the right and 1 each below-left and below, over a total of 4.
 */
namespace Mivoza.Pdf.Rendering.Imaging
{
    public class PdfSierraLiteDitheringFilter : PdfErrorDiffusionDitheringFilter
    {
        public PdfSierraLiteDitheringFilter()
            : base(new int[][] { new int[] { 2 }, new int[] { 1, 1 } })
        {
        }
    }
}
