/*
 * Negates the shared IsEmpty rule for a bound list. ProvideValue lets XAML use the converter
 * inline without declaring a resource.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// True when the list has at least one item.
    /// </summary>
    public class NotEmptyListToBoolConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or an empty sequence gives false. A non-empty string, or a single object that
            // is not a sequence, gives true.
            return !EmptyListToBoolConverter.IsEmpty(value);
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
