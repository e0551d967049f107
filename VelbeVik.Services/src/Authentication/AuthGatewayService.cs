/*
 * Exposes the login state held by an IAuthenticationManager through IAuthGatewayService. Each
 * method reads one property of the injected manager on every call, so results follow the manager's
 * current state and nothing is cached here.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;

namespace VelbeVik.Services.Authentication
{
    public class AuthGatewayService : IAuthGatewayService
    {
        private readonly IAuthenticationManager _authenticationManager;

        public AuthGatewayService(IAuthenticationManager authenticationManager)
        {
            _authenticationManager = authenticationManager;
        }

        public bool IsLoggedIn()
        {
            return _authenticationManager.IsUserLoggedIn;
        }

        public string AuthenticatedUserId()
        {
            return _authenticationManager.Uid;
        }

        public bool IsLoggedInternal()
        {
            return _authenticationManager.IsInternalUserLoggedIn;
        }
    }
}
