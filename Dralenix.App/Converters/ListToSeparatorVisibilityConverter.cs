/*
 * Picks the ListView separator style using the shared IsEmpty rule. Null, an empty collection or
 * an empty sequence hides the separators, and anything else keeps the default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// Hides list separators while the list is empty.
    /// </summary>
    public class ListToSeparatorVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return EmptyListToBoolConverter.IsEmpty(value) ? SeparatorVisibility.None : SeparatorVisibility.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
