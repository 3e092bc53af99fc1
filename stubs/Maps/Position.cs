// Stands in for Xamarin.Forms.Maps Position, Distance and MapSpan: a point on the earth, a length, and the
// region a map shows.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override bool Equals(object obj) => obj is Position other && Latitude == other.Latitude && Longitude == other.Longitude;

        public override int GetHashCode() => (Latitude.GetHashCode() * 397) ^ Longitude.GetHashCode();

        public static bool operator ==(Position left, Position right) => left.Equals(right);

        public static bool operator !=(Position left, Position right) => !left.Equals(right);

        public override string ToString() => $"{Latitude},{Longitude}";
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;
        const double MetersPerKilometer = 1000.0;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Miles => Meters / MetersPerMile;

        public double Kilometers => Meters / MetersPerKilometer;

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);

        public static Distance FromMeters(double meters) => new Distance(meters);

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * MetersPerKilometer);
    }

    public sealed class MapSpan
    {
        const double EarthRadiusKilometers = 6371;
        const double EarthCircumferenceKilometers = EarthRadiusKilometers * 2 * Math.PI;
        const double MinimumRangeDegrees = 0.001 / EarthCircumferenceKilometers * 360;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, MinimumRangeDegrees), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, MinimumRangeDegrees), 180.0);
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>
        /// Half the smaller of the span's height and width.
        /// </summary>
        public Distance Radius
        {
            get
            {
                var latKm = LatitudeDegrees / 360 * EarthCircumferenceKilometers;
                var lngKm = LongitudeDegrees / 360 * EarthCircumferenceKilometers * Math.Cos(Center.Latitude * Math.PI / 180);
                return Distance.FromKilometers(Math.Min(latKm, lngKm) / 2);
            }
        }

        /// <summary>
        /// The square region centred on center whose sides are twice radius.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latDegrees = 2 * radius.Kilometers / EarthCircumferenceKilometers * 360;
            var lngDegrees = latDegrees / Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 1e-9);
            return new MapSpan(center, latDegrees, lngDegrees);
        }
    }
}
