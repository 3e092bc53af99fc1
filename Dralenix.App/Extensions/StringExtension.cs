using System.Globalization;
using Xamarin.Forms.Maps;

namespace Dralenix.App.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// The map position of a coordinate given as two strings (a decimal point or comma).
        /// </summary>
        public static Position GetPosition(this string latitude, string longitude)
        {
            return new Position(ParseCoordinate(latitude), ParseCoordinate(longitude));
        }

        internal static double ParseCoordinate(string value)
        {
            return double.Parse((value ?? "0").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
