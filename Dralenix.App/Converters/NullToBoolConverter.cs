/*
 * Tells whether a bound value is present, so views show only when there is something to show.
 * NullToBoolConverterRevert and NullToGridLengthConverter build on its result.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// False for null or an empty string, true for anything else.
    /// </summary>
    public class NullToBoolConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A string of only spaces counts as absent, so " " gives false. Other values, even 0
            // or false, give true just for being non-null.
            if (value is string text)
            {
                return !string.IsNullOrWhiteSpace(text);
            }
            return value != null;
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
