/*
 * Reads the device position through the Geolocator plugin and handles location permission through
 * Xamarin.Essentials. IsLocationAvailable needs both plugin support and an available geolocator.
 * RequestPermissionsIfNeeded checks the when-in-use permission and prompts only when it is not yet
 * granted. GetCurrentLocationAsync does no permission check and no exception handling of its own,
 * so permission should be obtained first, and its failures reach the caller.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using VelbeVik.Services.Update.Helpers;
using Xamarin.Essentials;

namespace VelbeVik.Services.Location
{
    public class LocationService : ILocationService
    {
        /// <summary>
        /// Upper bound passed to each position request.
        /// </summary>
        private static readonly TimeSpan TimeOut = TimeSpan.FromSeconds(20);

        public bool IsLocationAvailable => Plugin.Geolocator.CrossGeolocator.IsSupported && Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationAvailable;
        
        public async Task<GeoCoordinates> GetCurrentLocationAsync()
        {
            var position = await Plugin.Geolocator.CrossGeolocator.Current.GetPositionAsync(TimeOut);

            return new GeoCoordinates
            {
                Latitude = position.Latitude,
                Longitude = position.Longitude
            };
        }

        public async Task<bool> RequestPermissionsIfNeeded()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                if (status == PermissionStatus.Granted)
                    return true;

                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

                return status == PermissionStatus.Granted;
            }
            catch (Exception e)
            {
                // Any failure while checking or requesting is logged and reported as not granted.
                LogHelper.UpdateSimpleLog($"LocationService" + e);
            }

            return false;
        }
    }
}
