using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// True for null or an empty string, false for anything else.
    /// </summary>
    public class NullToBoolConverterRevert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)new NullToBoolConverter().Convert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
