/*
 * Tells whether a bound value has no items, for empty-state views. IsEmpty is shared with the
 * separator and not-empty converters, and ProvideValue lets XAML use the converter inline without
 * a resource.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// True when the list is null or has no items (empty-state views).
    /// </summary>
    public class EmptyListToBoolConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsEmpty(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// A counted collection is checked by Count. Any other sequence, strings included, is tried
        /// for one item, so "" is empty. Null is empty, and any other object, such as 5, is not.
        /// </summary>
        internal static bool IsEmpty(object value)
        {
            if (value is ICollection collection)
            {
                return collection.Count == 0;
            }
            if (value is IEnumerable items)
            {
                return !items.GetEnumerator().MoveNext();
            }
            return value == null;
        }
    }
}
