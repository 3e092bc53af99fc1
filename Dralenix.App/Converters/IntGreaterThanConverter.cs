/*
 * Compares a bound number with the number in the converter parameter, reading both with the
 * invariant culture. It is used to show views only above a count.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// Whether a number is greater than the converter parameter ("1": more than one).
    /// </summary>
    public class IntGreaterThanConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            // Value 2 with parameter "1" gives true. A null parameter counts as 0, and text that
            // is not a whole number throws FormatException.
            return System.Convert.ToInt32(value, CultureInfo.InvariantCulture) > System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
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
