/*
 * Gives one facade over device facts, network facts and outgoing requests. HTTP calls go to the
 * download service, while version, application id, device and connectivity facts come from the
 * network manager. Country and language come from the user's current settings. All three
 * dependencies are resolved once in the constructor and kept for the lifetime of the instance.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Download;
using VelbeVik.Services.Interfaces;
using System.Threading.Tasks;

namespace VelbeVik.Services.Network
{
    public class NetworkGatewayService : INetworkGatewayService
    {
        private readonly INetworkManager _networkManager;
        private readonly IDownloadService _downloadService;
        private readonly IUserCurrentSettings _userCurrentSettings;

        /// <summary>
        /// Resolution happens at construction, so each interface must already be registered with
        /// Resolver before this service is created.
        /// </summary>
        public NetworkGatewayService()
        {
            _networkManager = Resolver.Resolve<INetworkManager>();
            _downloadService = Resolver.Resolve<IDownloadService>();
            _userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();
        }

        /// <summary>
        /// Issues a GET carrying the device user agent.
        /// </summary>
        public Task<bool> GetWithUserAgent(string url)
        {
            return _downloadService.GetWithSpecifiedUserAgentAsync(url, UserAgent());
        }

        /// <summary>
        /// The content type is fixed to application/json and the request is sent without
        /// authentication; the overload below adds an app auth key instead.
        /// </summary>
        public async Task PostJsonAsync(string url, string content)
        {
            await _downloadService.PostStringContentWithoutAuthAsync(url, content, "application/json");
        }

        public async Task PostJsonAsync(string url, string content, string appAuthKey)
        {
            await _downloadService.PostStringContentAppAuthAsync(url, content, "application/json", appAuthKey);
        }

        public string UserAgent()
        {
            return _networkManager.UserAgent;
        }

        public bool IsConnected()
        {
            return _networkManager.IsConnected;
        }

        public string GetVersion()
        {
            return _networkManager.GetVersion();
        }

        public string GetApplicationName()
        {
            // Returns a fixed name, unlike the version and application id, which are read from the
            // network manager.
            return "Example App";
        }

        public string GetApplicationId()
        {
            return _networkManager.GetApplicationId();
        }

        public string GetDevice()
        {
            // Joins manufacturer and model with one space; for example, "Maker" and "M1" give
            // "Maker M1".
            return _networkManager.DeviceManufacturer + " " + _networkManager.DeviceModel;
        }

        public string GetCountryCode()
        {
            return _userCurrentSettings.Country;
        }

        public string GetLanguageCode()
        {
            return _userCurrentSettings.Language;
        }

        public string GetOsVersion()
        {
            return _networkManager.OsVersion;
        }

        public string GetDeviceModel()
        {
            return _networkManager.DeviceModel;
        }

        public string GetDeviceManufacturer()
        {
            return _networkManager.DeviceManufacturer;
        }
    }
}
