/*
 * Static wrapper over INetworkGatewayService for HTTP calls and app and device details, set
 * through _initialize. Unlike most other gateways, every member tolerates a missing service.
 * String getters return null, IsConnected returns false and PostJsonAsync completes without doing
 * anything. IsInitialized lets callers tell that state apart from a real null answer.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using System.Threading.Tasks;

namespace DRAVEVIO.DRASALIN.Common.Gateways
{
    public static class NetworkManagerGateway
    {
        private static INetworkGatewayService _networkGatewayService;

        /// <summary>
        /// True once _initialize has stored a non-null service; passing null to _initialize makes
        /// it false again.
        /// </summary>
        public static bool IsInitialized => _networkGatewayService != null;

        public static void _initialize(INetworkGatewayService networkGatewayService)
        {
            _networkGatewayService = networkGatewayService;
        }

        /// <summary>
        /// Returns null, not a Task, when no service is set, so awaiting the result then throws
        /// NullReferenceException.
        /// </summary>
        public static Task<bool> GetWithUserAgent(string url)
        {
            return _networkGatewayService?.GetWithUserAgent(url);
        }

        /// <summary>
        /// Being async, it returns a completed task when no service is set; when a service is set,
        /// the call is awaited, so an exception from the service reaches the caller.
        /// </summary>
        public static async Task PostJsonAsync(string url, string content, string appAuthKey)
        {
            if (_networkGatewayService != null)
            {
                await _networkGatewayService.PostJsonAsync(url, content, appAuthKey);
            }
        }

        public static string UserAgent()
        {
            return _networkGatewayService?.UserAgent();
        }

        public static bool IsConnected()
        {
            // The ?? false treats a missing service as not connected.
            return _networkGatewayService?.IsConnected() ?? false;
        }

        public static string GetVersion()
        {
            return _networkGatewayService?.GetVersion();
        }

        public static string GetApplicationId()
        {
            return _networkGatewayService?.GetApplicationId();
        }

        public static string GetApplicationName()
        {
            return _networkGatewayService?.GetApplicationName();
        }

        public static string GetCountryCode()
        {
            return _networkGatewayService?.GetCountryCode();
        }

        public static string GetLanguageCode()
        {
            return _networkGatewayService?.GetLanguageCode();
        }

        public static string GetOsVersion()
        {
            return _networkGatewayService?.GetOsVersion();
        }

        public static string GetDeviceModel()
        {
            return _networkGatewayService?.GetDeviceModel();
        }

        public static string GetDeviceManufacturer()
        {
            return _networkGatewayService?.GetDeviceManufacturer();
        }
    }
}
