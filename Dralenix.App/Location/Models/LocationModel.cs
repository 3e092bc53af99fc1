using System.Globalization;

namespace Dralenix.App.Location.Models
{
    /// <summary>
    /// A coordinate in degrees.
    /// </summary>
    public class LocationModel
    {
        public LocationModel()
        {
        }

        public LocationModel(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// From the API's strings (a decimal point or comma).
        /// </summary>
        public LocationModel(string latitude, string longitude)
            : this(Parse(latitude), Parse(longitude))
        {
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        static double Parse(string value)
        {
            return double.Parse((value ?? "0").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
