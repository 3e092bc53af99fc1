// Stands in for Xamarin.Essentials.Geolocation, GeolocationRequest and Location: the stand-in phone's
// position is whatever its screen (or a test) last set.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>
        /// Stand-in only: where the device is; null while it has no fix.
        /// </summary>
        public static Location DeviceLocation { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current());

        public static Task<Location> GetLocationAsync() => Task.FromResult(Current());

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Current());

        /// <summary>
        /// A fresh copy stamped now, so the caller cannot move the device.
        /// </summary>
        static Location Current()
        {
            var location = DeviceLocation;
            return location == null ? null : new Location(location.Latitude, location.Longitude) { Timestamp = DateTimeOffset.UtcNow };
        }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Medium = 3,
        Best = 5,
    }

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }
}
