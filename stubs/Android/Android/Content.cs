// Stands in for Mono.Android's Android.Content: Context (the app's handle on the phone), Intent, and the package,
// resource and asset managers.
using System;
using System.IO;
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
        /// The stand-in phone has the app installed as version 1.0 (build 1).
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return new PackageInfo { VersionName = "1.0", VersionCode = 1 };
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Resource lookup by name. No compiled resources are on the stand-in phone, so every name gives 0 (not found).
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        public int GetIdentifier(string name, string defType, string defPackage) => 0;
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
