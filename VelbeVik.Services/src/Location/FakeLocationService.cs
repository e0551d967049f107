/*
 * ILocationService implementation that never touches the device: location is always reported as
 * available, permission requests succeed at once, and every position request returns the same
 * fixed coordinates, so tests get repeatable results.
 */
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;

namespace VelbeVik.Services.Location
{
    /// <summary>
    /// Location fake for UITesting
    /// </summary>
    public class FakeLocationService : ILocationService
    {
        public bool IsLocationAvailable => true;

        public Task<GeoCoordinates> GetCurrentLocationAsync()
        {
            return Task.FromResult(new GeoCoordinates
            {
                Latitude = 51,
                Longitude = 17
            });
        }

        public Task<bool> RequestPermissionsIfNeeded()
        {
            return Task.FromResult(true);
        }
    }
}
