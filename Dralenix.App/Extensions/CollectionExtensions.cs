using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Dralenix.App.Location;
using Dralenix.App.Services.Models.ApiV2;

namespace Dralenix.App.Extensions
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// The object as T (a plain cast).
        /// </summary>
        public static T Cast<T>(this object value)
        {
            return (T)value;
        }
    }

    public static class DateTimeExtensions
    {
        public static DateTime ToStartOfDay(this DateTime value)
        {
            return value.Date;
        }

        public static DateTime ToEndOfDay(this DateTime value)
        {
            return value.Date.AddDays(1).AddTicks(-1);
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Only the digits of the text ("07700 900-123" gives "07700900123").
        /// </summary>
        public static string ToNumbers(this string value)
        {
            return value == null ? string.Empty : new string(value.Where(char.IsDigit).ToArray());
        }
    }

    public static class StreamExtensions
    {
        /// <summary>
        /// The stream's bytes, from where it is, as base64.
        /// </summary>
        public static string ConvertToBase64(this Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return Convert.ToBase64String(memory.ToArray());
            }
        }
    }

    public static class LocationExtensions
    {
        public static LatLng ToLatLng(this Xamarin.Essentials.Location location)
        {
            return new LatLng(location.Latitude, location.Longitude);
        }
    }

    public static class UserModelExtensions
    {
        /// <summary>
        /// The rider has given a first and last name (and a photo, when the app asks for one).
        /// </summary>
        public static bool HasBasicInfo(this UserModel user, bool appHasProfileImage)
        {
            return user != null
                && !string.IsNullOrWhiteSpace(user.FirstName)
                && !string.IsNullOrWhiteSpace(user.LastName)
                && (!appHasProfileImage || !string.IsNullOrWhiteSpace(user.Image));
        }
    }
}
