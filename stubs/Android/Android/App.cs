// Stands in for Mono.Android's Android.App: the manifest attributes, Activity, Application, Service, pending
// intents and notifications.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string[] DataHosts { get; set; }
        public string[] DataSchemes { get; set; }
        public string[] DataPathPrefixes { get; set; }
        public bool AutoVerify { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    /// <summary>
    /// The application object: its context lives as long as the app's process.
    /// </summary>
    public class Application : Context
    {
        readonly string packageName;

        internal Application(string packageName)
        {
            this.packageName = packageName;
        }

        /// <summary>
        /// The application context the device created when it started the app.
        /// </summary>
        public static Context Context { get; internal set; }

        public override string PackageName => packageName;
    }

    /// <summary>
    /// A screen of the app. The device creates it and calls OnCreate.
    /// </summary>
    public class Activity : Context
    {
        public Intent Intent { get; internal set; } = new Intent("android.intent.action.MAIN");

        public Window Window { get; } = new Window();

        /// <summary>
        /// The stand-in phone has no other apps: the screen shows which one (e.g. the app's settings) was opened.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            Android.Util.Log.Debug("ActivityManager", "START " + (intent.Action ?? intent.Component?.Name));
            Xamarin.Forms.Platform.Android.DeviceScreen.StartActivity(intent);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformNewIntent(Intent intent)
        {
            Intent = intent;
            OnNewIntent(intent);
        }
    }

    public class Service : Context
    {
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        Immutable = 0x4000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        internal Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }
    }

    /// <summary>
    /// A built notification: what the status bar shows.
    /// </summary>
    public class Notification : Java.Lang.Object
    {
        internal string Title;
        internal string Text;
        internal PendingIntent ContentIntent;
    }

    /// <summary>
    /// Posts notifications to the device's screen (its status bar).
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification)
        {
            Xamarin.Forms.Platform.Android.DeviceScreen.PostNotification(id, notification.Title, notification.Text);
        }
    }
}
