/*
 * Contract for connectivity and device details: connection state, running a URL as an application,
 * app version and id, and the user agent. It also covers a sleep toggle, document visibility, and
 * the device's country, language, model, manufacturer and OS version. ExecuteApplicationAsync
 * reports its outcome as a bool.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Network
{
    public interface INetworkManager
    {
        bool IsConnected { get; }

        Task<bool> ExecuteApplicationAsync(string url);

        string GetVersion();

        string GetApplicationId();

        string UserAgent { get; }

        void EnableSleep(bool enable);

        bool DocumentsVisible { get; }
        string DeviceCountryCode { get; } // ISO 3166-1 alpha-2

        string DeviceLanguageCode { get; } // ISO 639-1

        string DeviceModel { get; }

        string DeviceManufacturer { get; }

        string OsVersion { get; }
    }
}
