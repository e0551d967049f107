/*
 * Platform services for HTTP calls and for app and device details, wrapped by
 * NetworkManagerGateway. The gateway exposes only the three-argument PostJsonAsync and has no
 * GetDevice member.
 */
using System.Threading.Tasks;

namespace DRAVEVIO.DRASALIN.Common.Gateways.Interfaces
{
    public interface INetworkGatewayService
    {
        Task<bool> GetWithUserAgent(string url);

        Task PostJsonAsync(string url, string content);

        Task PostJsonAsync(string url, string content, string appAuthKey);

        string UserAgent();

        bool IsConnected();

        string GetVersion();

        string GetApplicationName();

        string GetApplicationId();

        string GetDevice();

        string GetCountryCode();

        string GetLanguageCode();

        string GetOsVersion();

        string GetDeviceModel();

        string GetDeviceManufacturer();
    }
}
