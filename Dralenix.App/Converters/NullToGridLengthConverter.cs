using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// Collapses a grid row whose value is null or empty; otherwise the row sizes to its content.
    /// </summary>
    public class NullToGridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hasValue = (bool)new NullToBoolConverter().Convert(value, targetType, parameter, culture);
            return hasValue ? GridLength.Auto : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
