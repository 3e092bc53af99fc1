// Stands in for Xamarin.Essentials.AppInfo: what the device knows of the installed app.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The values are settable so the device can install the app under its package name; until then
    /// they are read from the assembly of the running Xamarin.Forms application.
    /// </summary>
    public static class AppInfo
    {
        static string packageName, name, versionString, buildString;

        public static string PackageName
        {
            get => packageName ?? AppAssembly.GetName().Name.ToLowerInvariant();
            set => packageName = value;
        }

        /// <summary>
        /// The app's label: the assembly title, or the assembly name when it has none.
        /// </summary>
        public static string Name
        {
            get => name ?? AppAssembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? AppAssembly.GetName().Name;
            set => name = value;
        }

        /// <summary>
        /// android:versionName of the installed app's manifest.
        /// </summary>
        public static string VersionString
        {
            get => versionString ?? Manifest("versionName");
            set => versionString = value;
        }

        /// <summary>
        /// android:versionCode of the installed app's manifest.
        /// </summary>
        public static string BuildString
        {
            get => buildString ?? Manifest("versionCode");
            set => buildString = value;
        }

        /// <summary>
        /// The stand-in phone has no settings screen: the request is written to the console.
        /// </summary>
        public static void ShowSettingsUI()
        {
            Console.WriteLine("Settings: " + PackageName);
        }

        /// <summary>
        /// An attribute of the AndroidManifest.xml installed with the app (in AppContext.BaseDirectory), as Android reads it.
        /// </summary>
        static string Manifest(string attribute) =>
            (string)XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root.Attribute(XName.Get(attribute, "http://schemas.android.com/apk/res/android"));

        static Assembly AppAssembly => Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly;
    }
}
