// Stands in for the device's key-value stores behind Xamarin.Essentials Preferences and SecureStorage:
// both are kept in one JSON file, <FileSystem.AppDataDirectory>/preferences.json, as two sections.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Reads the file on every call and writes it back after every change, so several app starts
    /// (or a test reading the device) see the same values.
    /// </summary>
    internal static class DeviceStore
    {
        internal const string PreferencesSection = "preferences";
        internal const string SecureSection = "secure";

        static readonly object gate = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        internal static JToken Get(string section, string key)
        {
            lock (gate)
            {
                var values = Load()[section] as JObject;
                return values?[key];
            }
        }

        internal static bool ContainsKey(string section, string key) => Get(section, key) != null;

        internal static void Set(string section, string key, JToken value)
        {
            lock (gate)
            {
                var root = Load();
                var values = root[section] as JObject;
                if (values == null)
                {
                    values = new JObject();
                    root[section] = values;
                }
                values[key] = value;
                Save(root);
            }
        }

        internal static bool Remove(string section, string key)
        {
            lock (gate)
            {
                var root = Load();
                var values = root[section] as JObject;
                if (values == null || !values.Remove(key))
                    return false;
                Save(root);
                return true;
            }
        }

        internal static void Clear(string section)
        {
            lock (gate)
            {
                var root = Load();
                if (section == null)
                    root = new JObject();
                else
                    root.Remove(section);
                Save(root);
            }
        }

        static JObject Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new JObject();
            var text = File.ReadAllText(path);
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        static void Save(JObject root)
        {
            File.WriteAllText(FilePath, root.ToString(Formatting.Indented));
        }
    }
}
