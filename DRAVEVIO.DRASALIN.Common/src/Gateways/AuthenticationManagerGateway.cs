/*
 * Static access point to login state that forwards each query to the IAuthGatewayService stored by
 * Initialize. Initialize must run first, or every property throws NullReferenceException. A later
 * Initialize call replaces the stored service.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;

namespace DRAVEVIO.DRASALIN.Common.Gateways
{
    public static class AuthenticationManagerGateway
    {
        private static IAuthGatewayService _authGatewayService;

        public static void Initialize(IAuthGatewayService authGatewayService)
        {
            _authGatewayService = authGatewayService;
        }

        public static bool IsLoggedIn => _authGatewayService.IsLoggedIn();

        public static string AuthenticatedUserId => _authGatewayService.AuthenticatedUserId();

        public static bool IsLoggedInternal => _authGatewayService.IsLoggedInternal();
    }
}
