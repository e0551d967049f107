// Stand-in for ZXing.Net.Mobile.Forms (not served): ZXingScannerView and MobileBarcodeScanningOptions.
// The camera is a device: whoever plays it hands frames to ProcessFrame as images; they are decoded with ZXing.Net (served),
// and a code found while scanning and analyzing raises OnScanResult.
using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    using ZXing.Mobile;

    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; }

        /// <summary>A camera focuses itself; frames here are whole images.</summary>
        public void AutoFocus()
        {
        }

        /// <summary>
        /// Decodes one camera frame; returns the code found, or null when none is found or the view is not scanning.
        /// </summary>
        public Result ProcessFrame(SKBitmap frame)
        {
            if (!IsScanning || !IsAnalyzing || frame == null)
                return null;

            using (var bgra = frame.Copy(SKColorType.Bgra8888))
            {
                var source = new RGBLuminanceSource(bgra.Bytes, bgra.Width, bgra.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                var reader = new BarcodeReaderGeneric();
                reader.Options.TryHarder = true;
                if (Options?.PossibleFormats != null)
                    reader.Options.PossibleFormats = Options.PossibleFormats;
                var result = reader.Decode(source);
                if (result != null)
                    OnScanResult?.Invoke(result);
                return result;
            }
        }
    }
}
