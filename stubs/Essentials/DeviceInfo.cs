// Stands in for Xamarin.Essentials.DeviceInfo and DevicePlatform: the stand-in phone is an Android device.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// Stand-in only: the Android release the device reports ("13" unless a test sets another).
        /// </summary>
        public static string VersionString { get; set; } = "13";

        /// <summary>
        /// VersionString read as a version; a bare major number such as "13" reads as 13.0.
        /// </summary>
        public static Version Version
        {
            get
            {
                var text = VersionString ?? "0";
                if (!text.Contains("."))
                    text += ".0";
                return Version.TryParse(text, out var version) ? version : new Version(0, 0);
            }
        }

        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string devicePlatform;

        DevicePlatform(string devicePlatform)
        {
            this.devicePlatform = devicePlatform;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => string.Equals(devicePlatform, other.devicePlatform);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => devicePlatform == null ? 0 : devicePlatform.GetHashCode();

        public override string ToString() => devicePlatform ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }
}
