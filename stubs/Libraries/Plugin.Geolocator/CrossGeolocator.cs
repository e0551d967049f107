// Stand-in for Xam.Plugin.Geolocator (not served). GPS is a device: the position comes from two settings of the file-backed
// Plugin.Settings stand-in, "Geolocator.Latitude" and "Geolocator.Longitude" (invariant numbers); without them no fix is available.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Settings;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }

        Task<Position> GetPositionAsync(TimeSpan? timeout = null);
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static IGeolocator Current { get; } = new SettingsGeolocator();
    }

    internal class SettingsGeolocator : IGeolocator
    {
        public bool IsGeolocationAvailable => Read() != null;

        /// <summary>Returns null, as a timed-out fix does, when no position is set.</summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null) => Task.FromResult(Read());

        private static Position Read()
        {
            var settings = CrossSettings.Current;
            return double.TryParse(settings.GetValueOrDefault("Geolocator.Latitude", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(settings.GetValueOrDefault("Geolocator.Longitude", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                ? new Position { Latitude = latitude, Longitude = longitude }
                : null;
        }
    }
}
