/*
 * Turns a bound image string into an image source, whether it is a web address or inline base64
 * data. Addresses are handed to EnsureHttpConverter, blank input gives null, and ProvideValue
 * allows inline use in XAML.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// A ticket image given as an address or as base64 data (optionally a "data:" URI) as an ImageSource.
    /// </summary>
    public class WebImageConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var image = value as string;
            if (string.IsNullOrWhiteSpace(image))
            {
                return null;
            }

            image = image.Trim();
            // For a data URI such as "data:image/png;base64,<data>", only the text after the first
            // comma is kept and then decoded as base64 below.
            if (image.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
            {
                image = image.Substring(image.IndexOf(',') + 1);
            }
            else if (image.StartsWith("//") || image.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                // Strings starting with "//" or "http", in any letter case, are treated as
                // addresses without trying base64.
                return new EnsureHttpConverter().Convert(image, targetType, parameter, culture);
            }

            byte[] bytes;
            try
            {
                bytes = System.Convert.FromBase64String(image);
            }
            catch (FormatException)
            {
                // Not base64: an address without a scheme.
                return new EnsureHttpConverter().Convert(image, targetType, parameter, culture);
            }
            // The factory opens a fresh MemoryStream over the same decoded bytes on each call, so
            // the image can be loaded again after an earlier stream is disposed.
            return ImageSource.FromStream(() => new MemoryStream(bytes));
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
