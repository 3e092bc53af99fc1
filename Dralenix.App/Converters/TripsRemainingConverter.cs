/*
 * Words the number of trips left on a ticket in English. Null gives null, so the label stays
 * empty.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// The number of trips left on a ticket as text ("1 trip remaining", "5 trips remaining").
    /// </summary>
    public class TripsRemainingConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A numeric string such as "3" is also accepted, while text that is not a whole number
            // throws. Only exactly 1 takes the singular, so 0 gives "0 trips remaining".
            var trips = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
            return trips == 1 ? "1 trip remaining" : $"{trips} trips remaining";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
