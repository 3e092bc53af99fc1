/*
 * Maps a bound service value to an image name for XAML: null yields the ic_bus_24_primary default,
 * and otherwise the value's string form goes to BusServiceUtil.ServiceImage. Each markup-extension
 * use creates a new instance. ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Linq;
using FenleNor.PassengerApp.Utils;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Converters
{
    public class ServiceImageConverter : IValueConverter, Xamarin.Forms.Xaml.IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return new ServiceImageConverter();
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "ic_bus_24_primary";
            }
            return BusServiceUtil.ServiceImage(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("Cannot convert back from color");
        }
    }
}
