using System;
using System.IO;
using System.Linq;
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
        /// Signs in from the landing page with the mobile NUMBER and the code the server texted to it; returns the
        /// screen that follows (the regions).
        /// </summary>
        public string SignInWithCode(string number = "07700900001")
        {
            Tap("Login");
            Type("Mobile number", number);
            DeviceScreen.Toggle("Phone number");
            Tap("Next");
            Type("Code", Server.Log.Last(l => l.StartsWith($"SMS to {number}: ")).Split(": ")[1]);
            return Tap("Next");
        }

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
