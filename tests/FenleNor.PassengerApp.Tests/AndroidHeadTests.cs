/*
 * Checks the Android head of the passenger app on a freshly launched Phone. It covers three
 * things: native views behind shared Xamarin.Forms controls carry the head's effects, services
 * registered by the head answer calls from shared code, and the NFC and Bluetooth helpers are tied
 * to the current activity. Each test owns its Phone in a using block, so the server and data
 * folder go away at the end. Calls that touch the UI are posted with
 * Device.BeginInvokeOnMainThread, and DeviceScreen.Show is called before asserting on their
 * outcome.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using FenleNor.PassengerApp.Droid;
using FenleNor.PassengerApp.Droid.Helpers.CrossPlatform;
using GalroZo.Connectivity;
using GalroZo.Native;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using AndroidResource = Android.Resource;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace FenleNor.PassengerApp.Tests
{
    public class AndroidHeadTests
    {
        /// <summary>
        /// Depth-first search with an explicit stack that returns the first element of type T,
        /// testing the root itself first, and null when none matches. Children are pushed in order,
        /// so the last logical child is visited first; the IElementController cast is what exposes
        /// LogicalChildren.
        /// </summary>
        static T Find<T>(Element root) where T : Element
        {
            var todo = new Stack<Element>(new[] { root });
            while (todo.Count > 0)
            {
                var element = todo.Pop();
                if (element is T found)
                    return found;
                foreach (var child in ((IElementController)element).LogicalChildren)
                    todo.Push(child);
            }
            return null;
        }

        [Fact]
        public void Effects_TheRegionListSearchBarGetsTheHeadsSearchBarEffects()
        {
            using var phone = new Phone();
            phone.Tap("Skip");

            // Find reaches the shared SearchBar in the region list, and GetNativeView gives the
            // Android view the effects were applied to.
            var native = Platform.GetNativeView(Find<SearchBar>(DeviceScreen.CurrentPage));

            // The magnifier is hidden by a zero layout width and the close button by having no
            // drawable, while the text field is white and the plate's colour 0 is a fully
            // transparent ARGB value.
            Assert.Equal(0, native.FindViewById<ImageView>(AndroidResource.Id.search_mag_icon).LayoutParameters.Width);
            Assert.Null(native.FindViewById<ImageView>(AndroidResource.Id.search_close_btn).Drawable);
            Assert.Equal((int)Color.White.ToAndroid(), native.FindViewById<EditText>(AndroidResource.Id.search_src_text).BackgroundColor);
            Assert.Equal(0, native.FindViewById(AndroidResource.Id.search_plate).BackgroundColor);
        }

        [Fact]
        public void Effects_ScreenshotSecureSecuresTheWindowUntilItsPageIsGone()
        {
            using var phone = new Phone();
            phone.Tap("Skip");
            var page = (ContentPage)DeviceScreen.CurrentPage;

            // The effect is resolved by its registered name and added after the page is already
            // shown, and Show lets it apply before the Secure window flag is read.
            Device.BeginInvokeOnMainThread(() => page.Content.Effects.Add(Effect.Resolve("Xamarin.ScreenshotSecureEffect")));
            DeviceScreen.Show();
            Assert.True(DeviceScreen.Activity.Window.Flags.HasFlag(WindowManagerFlags.Secure));

            // Going back removes the page, and the Secure flag must be cleared with it.
            DeviceScreen.Back();
            Assert.False(DeviceScreen.Activity.Window.Flags.HasFlag(WindowManagerFlags.Secure));
        }

        [Fact]
        public void ListCells_EveryViewCellOfTheRegionListIsTransparent()
        {
            using var phone = new Phone();
            phone.Tap("Skip");

            var cells = Find<ListView>(DeviceScreen.CurrentPage).TemplatedItems.ToList();

            // Without this check, Assert.All would pass on an empty list of cells.
            Assert.NotEmpty(cells);
            Assert.All(cells, cell => Assert.Equal(0, Platform.GetNativeView(cell).BackgroundColor));
        }

        [Fact]
        public void PlatformSpecific_TheStandInPhoneIsNoSimulatorSoTheLoginNumberIsNotPrefilled()
        {
            using var phone = new Phone();

            var screen = phone.Tap("Login");

            // Tapping Login with nothing typed must leave the number field blank, with the head's
            // own PlatformSpecific as the registered implementation.
            Assert.IsType<PlatformSpecific>(App.PlatformSpecific);
            Assert.Contains("Mobile number: [____]", screen);
        }

        [Fact]
        public void PlatformServices_AnswerTheSharedCodeFromTheHead()
        {
            using var phone = new Phone();
            var version = DependencyService.Get<IAppVersion>();

            // The version and build are joined with a dot before comparing.
            Assert.Equal("1.0.1", $"{version.GetVersion()}.{version.GetBuild()}");
            Device.BeginInvokeOnMainThread(() => App.Current.NativeServices.LaunchSettingsApp(AppInfo.PackageName));
            // The settings launcher must open the application-details activity for this package.
            Assert.Contains("activity: android.settings.APPLICATION_DETAILS_SETTINGS " + AppInfo.PackageName, DeviceScreen.Show());
        }

        [Fact]
        public void BluetoothAndNfc_AreInitialisedWithTheActivity()
        {
            using var phone = new Phone();
            var adapter = Android.Nfc.NfcAdapter.GetDefaultAdapter(null);

            // BlockPayment must put the adapter into reader mode against the current activity, and
            // UnblockPayment must clear it again.
            App.Current.NfcService.BlockPayment();
            Assert.Same(DeviceScreen.Activity, adapter.ReaderModeActivity);
            App.Current.NfcService.UnblockPayment();
            Assert.Null(adapter.ReaderModeActivity);

            Device.BeginInvokeOnMainThread(() => DependencyService.Get<IBlueooth>().OpenSettings());
            Assert.Contains("activity: android.settings.BLUETOOTH_SETTINGS", DeviceScreen.Show());
        }
    }
}
