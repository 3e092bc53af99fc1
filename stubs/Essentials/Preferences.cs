// Stands in for Xamarin.Essentials.Preferences: the app's plain key-value settings, kept in the device's
// preferences.json (section "preferences").
using System;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        public static bool ContainsKey(string key) => DeviceStore.ContainsKey(DeviceStore.PreferencesSection, key);

        public static void Remove(string key) => DeviceStore.Remove(DeviceStore.PreferencesSection, key);

        /// <summary>
        /// Empties the device's preferences.json: the preferences and the secure storage it holds.
        /// </summary>
        public static void Clear() => DeviceStore.Clear(null);

        public static string Get(string key, string defaultValue)
        {
            var value = DeviceStore.Get(DeviceStore.PreferencesSection, key);
            return value == null || value.Type == JTokenType.Null ? defaultValue : value.ToString();
        }

        public static bool Get(string key, bool defaultValue)
        {
            var value = DeviceStore.Get(DeviceStore.PreferencesSection, key);
            return value == null || value.Type != JTokenType.Boolean ? defaultValue : value.Value<bool>();
        }

        /// <summary>
        /// Dates are kept as DateTime.ToBinary, as Essentials does, so the kind survives.
        /// </summary>
        public static DateTime Get(string key, DateTime defaultValue)
        {
            var value = DeviceStore.Get(DeviceStore.PreferencesSection, key);
            return value == null || value.Type != JTokenType.Integer ? defaultValue : DateTime.FromBinary(value.Value<long>());
        }

        /// <summary>
        /// A null value removes the key, as Essentials does.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (value == null)
                Remove(key);
            else
                DeviceStore.Set(DeviceStore.PreferencesSection, key, new JValue(value));
        }

        public static void Set(string key, bool value) => DeviceStore.Set(DeviceStore.PreferencesSection, key, new JValue(value));

        public static void Set(string key, DateTime value) => DeviceStore.Set(DeviceStore.PreferencesSection, key, new JValue(value.ToBinary()));
    }
}
