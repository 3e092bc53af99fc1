/*
 * Tells whether a bound date is today on the device's local calendar. Anything that is not a date
 * gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// True when the date falls on today's date.
    /// </summary>
    public class IsTodayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case DateTime date:
                    // A DateTime is compared as stored, whatever its Kind. A DateTimeOffset is
                    // first moved to local time, so its local day can differ from its own.
                    return date.Date == DateTime.Today;
                case DateTimeOffset dateOffset:
                    return dateOffset.LocalDateTime.Date == DateTime.Today;
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
