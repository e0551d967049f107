/*
 * Shows a camera barcode scanner that reads only EAN-8 and EAN-13 codes, with an overlay whose
 * border color shows scan state. Prefill builds the overlay and the camera holder, and AddContent
 * then puts the ZXing view into that holder, so Prefill must run first. Each scan result goes to
 * the view model's TryParseBarcode. The border turns yellow while parsing, then resets on success
 * or flashes red on failure. The model's CameraEnabled event starts and stops both the camera
 * content and the scanner.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Services.Language;
using Autofac;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace VelbeVik.SubViews.Others
{
    public class BarcodeScannerView : BindableContextBaseCustom<BarcodeScannerViewModel>
    {
        private CameraHolderView _cameraHolderView;
        /// <summary>
        /// Copied from the model in OnBindingChanged; it stays 0 until a binding context arrives,
        /// so a flash before that would be a zero-length delay.
        /// </summary>
        private int _flashDuration;
        private BarcodeScannerOverlay _overlay;
        private ZXingScannerView _scannerView;

        public override IEnumerable<string> Path =>
            new List<string>
            {
                "Barcode_Scanner_Title".Localize(),
            };

        protected override void Prefill()
        {
            _overlay = new BarcodeScannerOverlay
            {
                Caption = "BarCode_TopText".Localize()
            };
            _cameraHolderView = new CameraHolderView();
            _cameraHolderView.SetOverlayView(_overlay);
            Content = _cameraHolderView;
        }

        protected override void AddContent()
        {
            AutomationId = "BarcodeScannerView";
            // PossibleFormats limits the decoder to EAN-8 and EAN-13, so other symbologies never
            // reach OnScanResult.
            _scannerView = new ZXingScannerView
            {
                AutomationId = "zxingScannerView",
                WidthRequest = 1,
                HeightRequest = 1,
                Options = new MobileBarcodeScanningOptions
                {
                    PossibleFormats = new List<BarcodeFormat>
                    {
                        BarcodeFormat.EAN_8,
                        BarcodeFormat.EAN_13
                    }
                }
            };
            _scannerView.AutoFocus();

            _scannerView.OnScanResult += OnScanResult;
            _cameraHolderView.SetLayoutContent(_scannerView);
        }

        /// <summary>
        /// Scan callbacks can arrive repeatedly and off the UI thread, so every overlay change is
        /// posted to the main thread.
        /// </summary>
        private async void OnScanResult(Result result)
        {
            // Results are dropped while an earlier parse still holds IsParsingBarcode, or once
            // ShouldScan is false after navigation or disappearing.
            if (!(BindingContext is BarcodeScannerViewModel context) || context.IsParsingBarcode || !context.ShouldScan)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                _overlay.BorderColor = Color.Yellow;
            });

            var success = await context.TryParseBarcode(result.Text);

            // TryParseBarcode returns false only after its 1.7 s lockout, so the red flash starts
            // once new scans are already accepted again.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (success)
                    _overlay.BorderColor = Colors.ControlsBackgroundColor();
                else
                    await FlashOverlayBorder();
            });
        }

        private async Task FlashOverlayBorder()
        {
            _overlay.BorderColor = Color.Red;
            await Task.Delay(_flashDuration);
            _overlay.BorderColor = Colors.ControlsBackgroundColor();
        }

        protected override void OnBindingChanged(BarcodeScannerViewModel context)
        {
            // Removing before adding keeps a repeated binding to the same model from registering
            // the handler twice.
            context.CameraEnabled -= CameraEnabledChanged;
            context.CameraEnabled += CameraEnabledChanged;
            _flashDuration = context.FlashDuration;
        }

        private void CameraEnabledChanged(object sender, bool e)
        {
            // Events raised before AddContent has created the scanner are ignored.
            if (_scannerView == null) return;

            // Disabling removes the whole camera holder from the page as well as stopping scanning
            // and analysis.
            Content = e ? _cameraHolderView : null;
            _scannerView.IsScanning = e;
            _scannerView.IsAnalyzing = e;
        }
    }
}
