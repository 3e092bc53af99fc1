/*
 * Computes the great-circle distance in km between two points whose coordinates arrive as text.
 * Each value is parsed culture-independently and converted to radians before the haversine formula
 * is applied.
 */
using System;
using System.Globalization;

namespace Dralenix.TelraVo.Utils
{
    public static class DistanceUtil
    {
        const double EarthRadiusKm = 6371.0;

        /// <summary>
        /// The great-circle (haversine) distance in km between two coordinates given as strings
        /// (a decimal point or comma).
        /// </summary>
        public static double calculateDistance(string latitude1, string longitude1, string latitude2, string longitude2)
        {
            var lat1 = ToRadians(Parse(latitude1));
            var lat2 = ToRadians(Parse(latitude2));
            var dLat = lat2 - lat1;
            var dLng = ToRadians(Parse(longitude2) - Parse(longitude1));

            // This is the haversine term a: one degree of latitude at the same longitude gives a ≈
            // 7.6e-5 and about 111.19 km.
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static double ToRadians(double degrees) => degrees * Math.PI / 180.0;

        static double Parse(string value)
        {
            // Null is read as 0, and "51,5" becomes "51.5". Text that still cannot be parsed makes
            // double.Parse throw.
            return double.Parse((value ?? "0").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
