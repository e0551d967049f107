/*
 * Holds one barcode value as a string.
 */
namespace VelbeVik.Services.Utilities
{
    public class BarcodeResult
    {
        public string Barcode { get; set; }
    }
}
