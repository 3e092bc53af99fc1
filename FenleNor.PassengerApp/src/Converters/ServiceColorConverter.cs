/*
 * Turns a bound service value into a color for XAML: null gives black, and anything else is passed
 * in its string form to BusServiceUtil.ServiceColor. As a markup extension, each use in XAML
 * creates its own instance. ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Linq;
using FenleNor.PassengerApp.Utils;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Converters
{
    public class ServiceColorConverter : IValueConverter, Xamarin.Forms.Xaml.IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return new ServiceColorConverter();
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Color.Black;
            }
            return BusServiceUtil.ServiceColor(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("Cannot convert back from color");
        }
    }
}
