// Stands in for Mono.Android's Android.Content: Context (the app's handle on the phone), Intent, and the package,
// resource and asset managers.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// The app's handle on the phone: its package, resources, assets and system services.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public virtual string PackageName => Android.App.Application.Context?.PackageName;

        public PackageManager PackageManager => new PackageManager();

        public Resources Resources => new Resources();

        public AssetManager Assets => new AssetManager();

        public object GetSystemService(string name)
        {
            return name == NotificationService ? new Android.App.NotificationManager() : null;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
    }

    /// <summary>
    /// A request to start an activity or service, with its extras.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; }

        public Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// The extras, or null when none were put.
        /// </summary>
        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras ??= new Bundle();
            Extras.PutString(name, value);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    /// <summary>
    /// The installed app's version, as its manifest gives it.
    /// </summary>
    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The installed app's version: android:versionName and android:versionCode of the AndroidManifest.xml
        /// installed with it (in &lt;AppContext.BaseDirectory&gt;).
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
            return new PackageInfo { VersionName = (string)manifest.Attribute(android + "versionName"), VersionCode = (int)manifest.Attribute(android + "versionCode") };
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Resource lookup by name ("package:type/entry", or the entry with its default type): the ids aapt gave the
    /// framework's resources (Android.Resource) and the app's (the application's resource designer class).
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// The id, or 0 when there is no such resource.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var colon = name.IndexOf(':');
            var package = colon >= 0 ? name.Substring(0, colon) : defPackage;
            var slash = name.IndexOf('/');
            var type = slash >= 0 ? name.Substring(colon + 1, slash - colon - 1) : defType;
            var entry = name.Substring(Math.Max(colon, slash) + 1);
            var designer = package == "android" ? typeof(Android.Resource) : AppDesigner();
            var typeClass = designer?.GetNestedType(type == "attr" ? "Attribute" : char.ToUpperInvariant(type[0]) + type.Substring(1));
            return typeClass?.GetField(entry, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as int? ?? 0;
        }

        /// <summary>
        /// The entry name of a resource id (e.g. "bus_marker_90"); null when there is none.
        /// </summary>
        public string GetResourceEntryName(int resid) => new[] { typeof(Android.Resource), AppDesigner() }.Where(t => t != null)
            .SelectMany(t => t.GetNestedTypes()).SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
            .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == resid)?.Name;

        static Type AppDesigner() => AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => (Assembly: a, Designer: a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>()))
            .Where(x => x.Designer != null && x.Designer.IsApplication)
            .Select(x => x.Assembly.GetType(x.Designer.FullName))
            .FirstOrDefault();
    }

    /// <summary>
    /// The app's assets: files shipped in &lt;AppContext.BaseDirectory&gt;/Assets/.
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }
}
