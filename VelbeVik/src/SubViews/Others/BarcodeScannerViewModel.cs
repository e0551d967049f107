/*
 * Looks up a scanned barcode through the PIS service for the user's country and language and, on a
 * hit, navigates once to the spare part view. IsParsingBarcode is a lock-guarded flag set at the
 * start of every parse. It is cleared after navigation finishes, at once when no navigation is
 * due, or 1.7 s after a miss or exception, which throttles repeated scans. ShouldScan is set when
 * the view appears or is returned to. It is cleared when the view disappears or after the first
 * navigation. Appearing also calls the rate request service's OnSleep, and disappearing calls its
 * OnResume.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Tracking;
using VelbeVik.Utilities.Messaging.Templates;
using VelbeVik.VmServices.Pis;
using VelbeVik.VmServices.Rate;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Others
{
    public class BarcodeScannerViewModel : ViewModelBase, IBackable
    {
        /// <summary>
        /// Length of the red border flash the view shows after a failed parse, handed over through
        /// FlashDuration.
        /// </summary>
        private const int FlashDurationInMs = 1500;

        #region Private Fields

        private readonly INavigator _navigator;
        private readonly IRateRequestService _rateRequestService;
        private readonly IPisService _pisService;
        private readonly IUserCurrentSettings _userCurrentSettings;
        /// <summary>
        /// Guards IsParsingBarcode, which is read from scanner callbacks and written from
        /// main-thread and thread-pool continuations.
        /// </summary>
        private readonly object _syncObject = new object();
        private readonly ITrackingService _trackingService;
        private bool _isParsingBarcode;
        /// <summary>
        /// Set once and not reset anywhere here, so the offline alert appears at most once per
        /// model instance.
        /// </summary>
        private bool _alreadyPresentedPopup;

        #endregion

        #region Construtor

        public BarcodeScannerViewModel(
            ITrackingService trackingService,
            INavigator navigator,
            IRateRequestService rateRequestService,
            IPisService pisService,
            IUserCurrentSettings userCurrentSettings)
        {
            _trackingService = trackingService;
            _navigator = navigator;
            _rateRequestService = rateRequestService;
            _pisService = pisService;
            _userCurrentSettings = userCurrentSettings;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Not lock-guarded, unlike IsParsingBarcode.
        /// </summary>
        public bool ShouldScan { get; set; }

        public event EventHandler<bool> CameraEnabled;

        public void RaiseCameraEnabled(bool enabled)
        {
            CameraEnabled?.Invoke(this, enabled);
        }

        public bool IsParsingBarcode
        {
            get
            {
                lock (_syncObject)
                {
                    return _isParsingBarcode;
                }
            }
            private set
            {
                lock (_syncObject)
                {
                    _isParsingBarcode = value;
                }
            }
        }

        public int FlashDuration => FlashDurationInMs;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true whenever a product is found, whether or not it navigated. It returns false
        /// on a miss or on any exception, in both cases only after the 1.7 s wait.
        /// </summary>
        public async Task<bool> TryParseBarcode(string barcode)
        {
            IsParsingBarcode = true;

            try
            {
                var pisService = new PisServiceErrorDisplayDecorator(_pisService, new NotOnlineMessage());
                var result = await pisService.GetSubProductByBarcode(barcode, _userCurrentSettings.Country, _userCurrentSettings.Language);

                // A null result means no product matches the barcode.
                if (result != null)
                {
                    GoogleAnalyticsGateway.TrackAction(Actions.Scan, result.Id);
                    _trackingService.TrackEvent(EventsToTrack.BarcodeScannerSuccess.GetDescription());
                    
                    // ShouldScan is cleared synchronously right after the navigation is posted. A
                    // second hit that finishes before then takes the else branch and does not
                    // navigate again.
                    if (ShouldScan)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _navigator.ShowView(NavigationTypeKey.SparePart, result);
                            RaiseCameraEnabled(false);
                            // The flag stays set until navigation completes and the camera is off,
                            // so no scan is handled mid-navigation.
                            IsParsingBarcode = false;
                        });
                        ShouldScan = false;
                    }
                    else
                    {
                        IsParsingBarcode = false;
                    }
                    
                    return true;   
                }
                
                GoogleAnalyticsGateway.TrackAction(Actions.ScanFailed, barcode);
                _trackingService.TrackEvent(EventsToTrack.BarcodeScannerFailed.GetDescription());
                
                await OnBarcodeScanFailed();
                return false;
            }
            catch
            {
                // Any exception from the lookup or tracking gets the same 1.7 s lockout, then a
                // one-time alert.
                await OnNetworkException();
                return false;
            }
        }

        private async Task OnNetworkException()
        {
            await OnBarcodeScanFailed();
            if (!_alreadyPresentedPopup)
            {
                _alreadyPresentedPopup = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    PopupManager.DisplayAlert(
                        "Error_Title".Localize(),
                        "BarcodeScanner_ScanFailed_Offline".Localize(),
                        "Error_Ok".Localize());
                });
            }
        }

        private async Task OnBarcodeScanFailed()
        {
            // The flag is cleared from a thread-pool task, which the lock on IsParsingBarcode
            // allows.
            await Task.Run(async () =>
            {
                await Task.Delay(1700);
                IsParsingBarcode = false;
            });
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            
            ShouldScan = false;
            RaiseCameraEnabled(false);
            _rateRequestService.OnResume();
        }

        /// <summary>
        /// ShouldScan is set before the camera is re-enabled, so the first result after appearing
        /// is not dropped by the view's guard.
        /// </summary>
        public override void OnViewAppearing()
        {
            ShouldScan = true;
            RaiseCameraEnabled(true);

            base.OnViewAppearing();
            _rateRequestService.OnSleep();
        }

        /// <summary>
        /// Going back to the scanner does not reach OnViewAppearing, so the camera is turned on here.
        /// </summary>
        public Task OnBackAsync()
        {
            OnViewAppearing();
            return Task.FromResult(true);
        }

        #endregion
    }
}
