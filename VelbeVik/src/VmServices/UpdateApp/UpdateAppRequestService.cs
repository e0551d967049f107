/*
 * Periodically checks whether the configured app version is newer than the running one and, after
 * enough time, offers a popup to get it. Start creates a 20-second timer whose ticks add to
 * _totalSeconds and test a time condition and a version condition. When both hold and all popup
 * texts are localized, the timer stops and an alert is shown on the main thread. Accepting opens
 * the configured link and leaves the timer stopped; declining marks a rejection, after which more
 * than 1800 counted seconds must pass before the next prompt. OnSleep and OnResume pause and
 * resume the timer.
 */
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Share;
using Xamarin.Forms;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Services.Utilities.Messaging;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Enums;
using System.Collections.Generic;
using Newtonsoft.Json;
using VelbeVik.Services.Language;
using System.Threading.Tasks;
using VelbeVik.Services;
using System;

namespace VelbeVik.VmServices.UpdateApp
{
    public class UpdateAppRequestService : IUpdateAppRequestService
    {
        /// <summary>
        /// Compared with the timer's own total time, so it gates the first prompt after Start.
        /// </summary>
        private const int MinimalSecondsFromLaunchToShowRequest = 180; //seconds -> 3 minutes 
        /// <summary>
        /// Compared with _totalSeconds, which is reset when a popup is shown, so it measures the
        /// time since the last prompt.
        /// </summary>
        private const int MinimalSecondsFromLastRejectRatingToShowRequest = 1800; //seconds -> 30 minutes 

        private ITimer _timer;
        private readonly IPopupManager _popupManager;
        private readonly ITrackingService _trackingService;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IExternalAppOpener _externalAppOpener;
        private readonly INetworkGatewayService _networkGatewayService;

        /// <summary>
        /// Guards Start so that a second call adds no second Tick handler.
        /// </summary>
        private bool _started;
        private bool _wasRejected;
        /// <summary>
        /// True while the alert is open; it keeps OnResume from restarting the timer underneath it.
        /// </summary>
        private bool _popupShown;
        private double _totalSeconds;
        /// <summary>
        /// Filled by GetCurrentAppVersion and opened when the user accepts.
        /// </summary>
        private string _link;

        public UpdateAppRequestService(IPopupManager popupManager, INetworkGatewayService networkGatewayService, ITrackingService trackingService, IUnitOfWorkFactory unitOfWorkFactory, IExternalAppOpener externalAppOpener)
        {
            _popupManager = popupManager;
            _trackingService = trackingService;
            _unitOfWorkFactory = unitOfWorkFactory;
            _externalAppOpener = externalAppOpener;
            _networkGatewayService = networkGatewayService;
        }

        public void Start()
        {
            if (_started)
                return;

            _started = true;

            _timer = Resolver.Resolve<ITimer>();
            _timer.Init(TimeSpan.FromSeconds(20));
            _timer.Tick += TimerOnIntervalPassed;
            _timer.Start();
        }

        private bool CheckAllConditions()
        {
            return CheckTimeCondition() && CheckUserCondition();
        }

        public void OnSleep()
        {
            _timer?.Stop();
        }

        public void OnResume()
        {
            string versionInConfiguration = GetCurrentAppVersion();

            // No restart while a popup is open or when the configured version equals the running
            // one; the check also refreshes _link.
            if (_popupShown || versionInConfiguration == _networkGatewayService.GetVersion())
                return;

            _timer?.Start();
        }

        private string GetCurrentAppVersion()
        {
            var configurationVersion = string.Empty;

            // The unit of work is disposed when the block ends, including on the early returns.
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                AppConfigRepository config = new AppConfigRepository(unitOfWork);

                AppConfiguration versionKey = config.GetByKey(AppConfigKey.HMAAppVersion);
                // Without a stored entry it returns the running version, so callers see no newer
                // version.
                if (versionKey == null)
                {
                    return _networkGatewayService.GetVersion();
                }

                List<KeyValuePair<string, string>> deserializedValues = null;
                try
                {
                    // Expects a JSON array of Key/Value objects; malformed JSON is swallowed and
                    // treated as no value below.
                    deserializedValues = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(versionKey.Value);
                }
                catch (JsonReaderException)
                {
                }

                if (deserializedValues == null)
                {
                    return _networkGatewayService.GetVersion();
                }

                // A missing key yields the default pair, whose Value is null.
                configurationVersion = deserializedValues.Find(l => l.Key == "Version").Value;
                _link = deserializedValues.Find(l => l.Key == "Link").Value;
            }

            return configurationVersion;
        }

        private void TimerOnIntervalPassed()
        {
            // Only ticks while the timer runs are counted. After a rejection, 90 ticks of 20 s
            // make exactly 1800, which is not enough, so the 91st tick at 1820 is the first that
            // can prompt again.
            _totalSeconds += _timer.Interval.TotalSeconds;

            if (!CheckAllConditions())
            {
                return;
            }

            var title = "ChinaPopup_Title".Localize();
            var body = "ChinaPopup_Body".Localize();
            var getTheAppText = "ChinaPopup_GetTheApp".Localize();
            var notNowText = "ChinaPopup_Later".Localize();

            // Without all four texts no popup is shown and the timer keeps running, so the check
            // repeats on the next tick.
            if ( string.IsNullOrEmpty( title )
                 || string.IsNullOrEmpty( body )
                 || string.IsNullOrEmpty( getTheAppText )
                 || string.IsNullOrEmpty( notNowText ) )
            {
                return;
            }

            // Stopped and flagged before the alert, so later ticks and OnResume cannot queue a
            // second alert while it is open.
            _timer.Stop();
            _totalSeconds = 0;
            _popupShown = true;

            // The tick returns at once; the alert and its result are handled asynchronously on the
            // UI thread.
            Device.BeginInvokeOnMainThread( async () =>
            {
                var rateResult = await _popupManager.DisplayAlert( title, body, getTheAppText, notNowText );
                await HandlePopupResult( rateResult );
            } );
        }

        private bool CheckTimeCondition()
        {
            // A null timer makes the lifted comparison false, so no prompt is possible before
            // Start.
            return _timer?.TotalTimeInSeconds > MinimalSecondsFromLaunchToShowRequest &&
                   (!_wasRejected || _totalSeconds > MinimalSecondsFromLastRejectRatingToShowRequest);
        }

        private bool CheckUserCondition()
        {
            // Versions are compared part by part as numbers, up to the configured number of parts;
            // missing running parts count as 0. Example: configured "2.1.0" against running
            // "2.0.15" shows the prompt. int.Parse throws on non-digits or an empty string.
            string[] configurationParts = GetCurrentAppVersion().Split('.');
            string[] privateParts = _networkGatewayService.GetVersion().Split('.');

            for (int i = 0; i < configurationParts.Length; i++)
            {
                int configurationPart = int.Parse(configurationParts[i]);
                int privatePart = i < privateParts.Length ? int.Parse(privateParts[i]) : 0;
                if (configurationPart != privatePart)
                {
                    return configurationPart > privatePart;
                }
            }

            return false;
        }

        /// <summary>
        /// Leaves the timer stopped, so no further prompt comes until OnResume starts it again.
        /// </summary>
        private async Task OnUpdateClickAction()
        {
            if (!string.IsNullOrEmpty(_link))
                await _externalAppOpener.OpenUri(_link);

            _trackingService.TrackEvent(EventsToTrack.HmaOpenStorePopupOpen.GetDescription());
            _timer.Stop();
        }

        private void OnUpdateLaterClickAction()
        {
            // Restarts with _totalSeconds at 0, so the 1800-second wait counts from the popup.
            _timer.Start();
            _trackingService.TrackEvent(EventsToTrack.HmaOpenStorePopupClose.GetDescription());
        }

        private async Task HandlePopupResult(bool rateResult)
        {
            // True is taken as the get-the-app choice, the third argument passed to DisplayAlert.
            if (rateResult)
            {
                await OnUpdateClickAction();
            }
            else
            {
                _wasRejected = true;
                OnUpdateLaterClickAction();
            }

            // Cleared after either choice so that OnResume may restart the timer again.
            _popupShown = false;
        }
    }
}
