// Stands in for Xamarin.Essentials.SecureStorage: the app's secret values (tokens), kept in the device's
// preferences.json (section "secure"), apart from the plain preferences.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        /// <summary>
        /// Null when the key is not stored.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            var value = DeviceStore.Get(DeviceStore.SecureSection, key);
            return Task.FromResult(value == null || value.Type == JTokenType.Null ? null : value.ToString());
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            DeviceStore.Set(DeviceStore.SecureSection, key, new JValue(value));
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => DeviceStore.Remove(DeviceStore.SecureSection, key);

        public static void RemoveAll() => DeviceStore.Clear(DeviceStore.SecureSection);
    }
}
