/*
 * Passes named events to the injected AppCenterService with five context values attached: country,
 * platform, login state, internal-user state and test-tracking mode. Every value is read fresh on
 * each TrackEvent call, so an event reflects the state at the moment it is sent, not at
 * construction time.
 */
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.AppCenterImp;

namespace VelbeVik.Services.Tracking
{
    public class TrackingService : ITrackingService
    {
        /// <summary>
        /// These labels are the keys under which the values appear in each tracked event's data;
        /// renaming one changes the key that is reported.
        /// </summary>
        private const string FirstAppDataLabel = "Country";
        private const string SecondAppDataLabel = "Platform (iOS / Android / Windows)";
        private const string ThirdAppDataLabel = "Is user logged in";
        private const string FourthAppDataLabel = "Is internal";
        private const string IsTestTrackingModeLabel = "Is tester";

        private readonly AppCenterService _appCenterService;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IAppRuntimeInformation _appRuntimeInformation;
        private readonly IAuthenticationManager _authenticationManager;

        public TrackingService(
            AppCenterService appCenterService,
            IUserCurrentSettings userCurrentSettings,
            IAppRuntimeInformation appRuntimeInformation,
            IAuthenticationManager authenticationManager)
        {
            _appCenterService = appCenterService;
            _userCurrentSettings = userCurrentSettings;
            _appRuntimeInformation = appRuntimeInformation;
            _authenticationManager = authenticationManager;
        }

        public void TrackEvent(string eventName)
        {
            _appCenterService.Track(eventName, GetAdditionalData());
        }

        private IDictionary<string, string> GetAdditionalData()
        {
            var country = _userCurrentSettings.Country;
            // The platform is sent as the text GetDescription returns for the device runtime
            // value.
            var platform = _appRuntimeInformation.DeviceRuntime.GetDescription();
            var isUserLoggedIn = _authenticationManager.IsUserLoggedIn;
            var isUserInternal = _authenticationManager.IsInternalUserLoggedIn;
            var isTestTrackingModeEnabled = _userCurrentSettings.IsTestTrackingModeEnabled;

            // Booleans become "True" or "False" through ToString, and a null country is kept as a
            // null value in the dictionary.
            return new Dictionary<string, string>
            {
                { FirstAppDataLabel, country },
                { SecondAppDataLabel, platform},
                { ThirdAppDataLabel, isUserLoggedIn.ToString() },
                { FourthAppDataLabel, isUserInternal.ToString() },
                { IsTestTrackingModeLabel, isTestTrackingModeEnabled.ToString()}
            };
        }
    }
}
