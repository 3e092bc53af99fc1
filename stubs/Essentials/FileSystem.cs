// Stands in for Xamarin.Essentials.FileSystem: the app's data and cache folders on the device.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// The app's private data folder: $DEVICE_DATA_DIR when set, else &lt;temp&gt;/fenlenor-device.
        /// The variable is read on every access, so a test can switch devices. The folder is created
        /// when missing.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("DEVICE_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.GetTempPath(), "fenlenor-device");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// The app's cache folder, inside the data folder.
        /// </summary>
        public static string CacheDirectory
        {
            get
            {
                var dir = Path.Combine(AppDataDirectory, "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
