using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// Hands the tapped item of a ListView to a command (EventToCommandBehavior's EventArgsConverter).
    /// </summary>
    public class ItemTappedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
