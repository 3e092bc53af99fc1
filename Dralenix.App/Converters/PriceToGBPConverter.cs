/*
 * Formats a bound price as pounds and pence with invariant formatting, so the output does not
 * change with the device culture. Null gives null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// A price in pounds as "£0.00".
    /// </summary>
    public class PriceToGBPConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            decimal price;
            if (value is string text)
            {
                // NumberStyles.Any with the invariant culture accepts "1,234.5" as 1234.5. Text
                // that still fails to parse is shown unchanged instead of throwing.
                if (!decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out price))
                {
                    return text;
                }
            }
            else
            {
                price = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }

            // The sign is moved in front of the pound sign, so -1234.5 becomes "-£1,234.50" and 3
            // becomes "£3.00".
            var amount = "£" + Math.Abs(price).ToString("#,0.00", CultureInfo.InvariantCulture);
            return price < 0 ? "-" + amount : amount;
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
