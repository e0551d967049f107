/*
 * Answers gateway questions about the current user by passing them on to two injected objects: the
 * user id comes from the authentication manager, and both server flags from the current settings.
 * Nothing is cached, so each call reads the current value.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Interfaces;

namespace VelbeVik.Services.UserProfile
{
    public class UserCurrentSettingsGatewayService : IUserCurrentSettingsGatewayService
    {
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IAuthenticationManager _authenticationManager;

        public UserCurrentSettingsGatewayService(IUserCurrentSettings userCurrentSettings, IAuthenticationManager authenticationManager)
        {
            _userCurrentSettings = userCurrentSettings;
            _authenticationManager = authenticationManager;
        }

        public string GetUserId()
        {
            return _authenticationManager.Uid;
        }

        public bool IsOnProdServer()
        {
            // Production is read as the negation of the non-production flag; there is no separate
            // production setting.
            return !_userCurrentSettings.IsOnNonProdServer;
        }

        public bool IsTestTrackingModeEnabled()
        {
            return _userCurrentSettings.IsTestTrackingModeEnabled;
        }
    }
}
