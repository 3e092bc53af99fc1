/*
 * Starts the Android passenger app by initialising Xamarin.Forms and the base activity, setting up
 * the shared mothership service for one company with only commuter regions, loading the Forms
 * application and passing on the launching intent's extras. The intent filter also routes http and
 * https links for the listed hosts and path prefixes here.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using System.Linq;
using Dralenix.AppConfiguration.Droid;
using Dralenix.Companies;
using Dralenix.Companies.Models;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Droid
{
    /// <summary>
    /// Android's main activity
    /// </summary>
    [IntentFilter(new[] { "android.intent.action.VIEW" },
              DataSchemes = new[] { "http", "https" },
              DataHosts = new[] { "dev-passenger.example", "passenger.example", },
              DataPathPrefixes = new[] { "/Tickets", "/tickets", "/App", "/app", },
              AutoVerify = true,
              Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" })]
    [Activity(Label = "IxveRa Solutions", Icon = "@mipmap/ic_launcher", Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : MainActivityBase
    {
        protected override void OnCreate(Bundle? bundle)
        {
            Forms.Init(this, bundle);

            base.OnCreate(bundle);

            base.Init(bundle);
            // The cast throws InvalidCastException unless the registered IMothership is this local
            // implementation.
            var mothership = (LocalMothershipImplementation)DependencyService.Get<IMothership>();
            mothership.Init(this, FenleNor.PassengerApp.Constants.AppSettings.IsProduction, new[]
            {
                CompanyEnum.NewForestNMTEnum
            });
            // FirstOrDefault yields null when that company is absent from the configuration.
            mothership.OnlyShowRegionTypes(mothership.AppConfiguration.Companys.FirstOrDefault(x => x.Id == CompanyEnum.NewForestNMTEnum), new[] { "Commuter" });
            this.LoadApplication(new App());
            // Extras is null when the launching intent carries none.
            base.NewIntent(this.Intent.Extras);
        }
    }
}
