// Stands in for Xamarin.Forms.Platform.Android's start-up: Forms.Init (the platform services Xamarin.Forms needs:
// main thread, timers, assemblies, system styles, registration of [assembly: ExportRenderer/ExportEffect/Dependency]),
// Forms.SetTitleBarVisibility and ExportRendererAttribute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public enum AndroidTitleBarVisibility
    {
        Default = 0,
        Never = 1,
    }

    /// <summary>
    /// Registers a native renderer for a Xamarin.Forms view type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    /// <summary>
    /// Starts Xamarin.Forms on the device.
    /// </summary>
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static AndroidTitleBarVisibility TitleBarVisibility { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            LoadAppAssemblies(activity.GetType().Assembly);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone in this stub, whereas Xamarin.Forms picks Phone or Tablet
            // from the screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            // Only ExportRendererAttribute is scanned here, whereas Xamarin.Forms also registers
            // cell, image source handler and font exports.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        public static void SetTitleBarVisibility(AndroidTitleBarVisibility visibility)
        {
            TitleBarVisibility = visibility;
        }

        /// <summary>
        /// Loads the app's assemblies (the head and what it references), as the Android package has them all loaded.
        /// </summary>
        static void LoadAppAssemblies(Assembly head)
        {
            var seen = new HashSet<string>();
            var todo = new Stack<Assembly>(new[] { head });
            while (todo.Count > 0)
            {
                foreach (var name in todo.Pop().GetReferencedAssemblies())
                {
                    if (IsFramework(name.Name) || !seen.Add(name.Name))
                        continue;
                    try
                    {
                        todo.Push(Assembly.Load(name));
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        internal static bool IsFramework(string name) =>
            name.StartsWith("System") || name.StartsWith("Microsoft") || name == "mscorlib" || name == "netstandard";
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Xamarin.Forms' view of the device: its main thread, timers, assemblies and sizes.
    /// </summary>
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        readonly HashSet<Timer> timers = new HashSet<Timer>();

        public bool IsInvokeRequired => !MainLooper.Instance.IsMainThread;

        /// <summary>
        /// The theme is always Light in this stub, whereas Xamarin.Forms reads the night mode from
        /// the device's configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainLooper.Instance.Post(_ => action(), null);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !Forms.IsFramework(a.GetName().Name)).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The text screen shows no pictures, so image downloads get an empty stream.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// Opens the phone's browser: shown on the device's screen.
        /// </summary>
        public void OpenUriAction(Uri uri) => DeviceScreen.OpenBrowser(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainLooper.Instance.Post(__ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (timers)
                        timers.Remove(timer);
                    timer.Dispose();
                }
            }, null));
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// The view is not measured in this stub: the size is the constraints capped at 100 by 40,
        /// so a 300 by 500 constraint gives 100 by 40, whereas Xamarin.Forms measures the view's
        /// native renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
    }

    /// <summary>
    /// Animation frames, sent on the main thread every 16 ms while an animation runs.
    /// </summary>
    internal sealed class AndroidTicker : Ticker
    {
        Timer timer;

        /// <summary>
        /// True while an animation runs (the screen is still changing).
        /// </summary>
        public static bool Running { get; private set; }

        protected override void EnableTimer()
        {
            timer = new Timer(_ => MainLooper.Instance.Post(__ => SendSignals(), null), null, 16, 16);
            Running = true;
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
            Running = false;
        }
    }

    /// <summary>
    /// A phone screen of 1080 x 2340 pixels at 3x.
    /// </summary>
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These sizes are fixed and do not change on rotation, whereas Xamarin.Forms reads them
        /// from the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(360, 780);

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// The device's built-in text styles (Device.Styles).
    /// </summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, double size) => resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return resources;
        }
    }

    /// <summary>
    /// The app's private files (image cache) in a folder of the device.
    /// </summary>
    internal sealed class AppStorage : IIsolatedStorageFile
    {
        static string Root => Path.Combine(Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") ?? Path.GetTempPath(), "files");

        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(Full(path)));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
