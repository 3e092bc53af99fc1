/*
 * Formats dates and durations as readable text in the binding's culture, using Humanizer. Any
 * other value is shown through its ToString, and null gives null.
 */
using System;
using System.Globalization;
using Humanizer;
using Xamarin.Forms;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// A date as relative text ("3 hours ago") and a time span as words ("2 hours").
    /// </summary>
    public class HumanizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case DateTime date:
                    // A UTC DateTime is compared with the current UTC time, and any other Kind
                    // with local time, so "3 hours ago" comes out right for both.
                    return date.Humanize(date.Kind == DateTimeKind.Utc, culture: culture);
                case DateTimeOffset dateOffset:
                    return dateOffset.Humanize(culture: culture);
                case TimeSpan span:
                    return span.Humanize(culture: culture);
                default:
                    return value?.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
