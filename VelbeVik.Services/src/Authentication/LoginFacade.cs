/*
 * Logs the user out in two ordered steps: the local profile is cleared first, then the
 * authentication manager's logout runs and its result is returned. Both services are fetched from
 * the Resolver at construction.
 */
using VelbeVik.Services.UserProfile;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System.Threading.Tasks;

namespace VelbeVik.Services.Authentication
{
    public class LoginFacade : ILoginFacade
    {
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IUserProfileService _userProfileService;

        public LoginFacade()
        {
            _userProfileService = Resolver.Resolve<IUserProfileService>();
            _authenticationManager = Resolver.Resolve<IAuthenticationManager>();
        }

        public async Task<LogoutResult> LogoutAsync()
        {
            await _userProfileService.ClearLocalProfile();

            return await _authenticationManager.LogoutAsync();
        }
    }
}
