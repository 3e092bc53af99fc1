using System;
using System.IO;
using FenleNor.PassengerApp.Droid;
using FenleNor.Server;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenleNor.PassengerApp.Tests
{
    /// <summary>
    /// A fresh phone for one test: the back-end stand-in on a free loopback port, an empty device data folder,
    /// and the app started as the host starts it (MainActivity.OnCreate through the device).
    /// </summary>
    public sealed class Phone : IDisposable
    {
        readonly string _DataDir = Path.Combine(Path.GetTempPath(), "fenlenor-test-" + Guid.NewGuid().ToString("N"));

        public StandInServer Server { get; } = StandInServer.Start();

        public string Screen { get; private set; }

        public Phone()
        {
            Directory.CreateDirectory(_DataDir);
            Environment.SetEnvironmentVariable("DEVICE_DATA_DIR", _DataDir);
            Environment.SetEnvironmentVariable("DRALENIX_BASE_URL", Server.BaseUrl);
            Screen = DeviceScreen.Launch<MainActivity>();
        }

        public string Tap(string text) => Screen = DeviceScreen.Tap(text);

        public string Type(string field, string text) => Screen = DeviceScreen.Type(field, text);

        public string WaitFor(string text) => Screen = DeviceScreen.WaitFor(text);

        /// <summary>
        /// Opens a page that no route of the app reaches, as the test's own step.
        /// </summary>
        public string Open(Func<Xamarin.Forms.Page> page)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.Current.MainPage.Navigation.PushAsync(page()));
            return Screen = DeviceScreen.Show();
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(_DataDir, true);
        }
    }
}
