// Stands in for Plugin.Geolocator (CrossGeolocator) and Plugin.Geolocator.Abstractions: the stand-in
// phone has a location service, switched on.
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }
    }

    /// <summary>
    /// A position the location service reports.
    /// </summary>
    public class Position
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    /// <summary>
    /// How location updates are delivered while listening; the app passes none of its settings.
    /// </summary>
    public class ListenerSettings
    {
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new DeviceGeolocator();

        class DeviceGeolocator : IGeolocator
        {
            public bool IsGeolocationAvailable => true;

            public bool IsGeolocationEnabled => true;
        }
    }
}
