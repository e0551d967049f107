/*
 * Gets the device's current position as GeoCoordinates and, separately, requests location
 * permissions, reporting the outcome as a bool.
 */
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;

namespace VelbeVik.Services.Location
{
    public interface ILocationService
    {
        Task<GeoCoordinates> GetCurrentLocationAsync();

        Task<bool> RequestPermissionsIfNeeded();
    }
}
