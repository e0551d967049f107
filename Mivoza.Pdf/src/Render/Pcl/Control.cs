/*
 * Copies a PdfCosArray of PdfCosNumber entries into a plain numeric array, either int or double,
 * reading each element's Value in index order.
 */
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Render.Pcl
{
    class Control
    {
        public Control()
        {

        }

        internal static int[] SearchAction(PdfCosArray timerList)
        {
            int[] control = new int[timerList.Length];
            for (int index = 0; index < control.Length; index++)
            {
                PdfCosNumber scope = timerList[index] as PdfCosNumber;
                // The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
                control[index] = (int)scope.Value;
            }
            return control;
        }

        internal static double[] SelectAssistant(PdfCosArray timerList)
        {
            if (timerList != null)
            {
                double[] control = new double[timerList.Length];
                for (int index = 0; index < control.Length; index++)
                {
                    PdfCosNumber scope = timerList[index] as PdfCosNumber;
                    control[index] = scope.Value;
                }
                return control;
            }
            // A null array yields an empty result rather than null, so callers can iterate without
            // checking.
            return new double[0];
        }
    }
}
