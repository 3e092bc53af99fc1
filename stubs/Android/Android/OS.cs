// Stands in for Mono.Android's Android.OS: Bundle (a key/value bag) and Build (facts about the phone).
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// Key/value bag passed between activities (saved state, intent extras).
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public ICollection<string> KeySet() => values.Keys;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;
    }

    /// <summary>
    /// Facts about the phone's build. The stand-in device is a release build of a real phone, not an emulator.
    /// </summary>
    public static class Build
    {
        public static string Fingerprint => "standin/phone/phone:13/TQ3A/1:user/release-keys";
    }
}
