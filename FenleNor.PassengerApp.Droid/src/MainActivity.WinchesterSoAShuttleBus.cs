/*
 * Starts the campus shuttle passenger app on Android, both from the launcher and from web links or
 * a custom app action. On create it initialises the base activity and Xamarin.Forms, limits the
 * mothership service to one company and region, loads the Forms app, then passes the launch
 * intent's extras to NewIntent.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Dralenix.AppConfiguration.Droid;
using Dralenix.Companies;
using Dralenix.Companies.Models;
using FenleNor.PassengerApp.Constants;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Droid
{
    /// <summary>
    /// Handling ScreenSize and Orientation changes itself keeps the activity from being recreated
    /// on rotation.
    /// </summary>
    [Activity(Label = "Campus Shuttle Bus", Icon = "@mipmap/ic_launcher", Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { "android.intent.action.VIEW" },
           Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
           DataHosts = new[] { "dev-portal.ticketing.example", "portal.ticketing.example" },
           DataSchemes = new[] { "http","https" },
           DataPathPrefixes = new[] { "/Tickets", "/tickets", "/App", "/app" },
           AutoVerify = true)]
    [IntentFilter(new[] { "ACTION_XE_APP_ACTION" },
           Categories = new[] { "android.intent.category.DEFAULT" })]
    public class MainActivity : MainActivityBase
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            Forms.Init(this, bundle);
            this.Init(bundle);

            // The cast throws InvalidCastException if the registered IMothership is another type.
            var ms = (LocalMothershipImplementation)DependencyService.Get<IMothership>();
            ms.Init(this, AppSettings.IsProduction, new CompanyEnum[]
            {
                CompanyEnum.WinchesterSoAShuttleBus
            });
            // FirstOrDefault passes null when no configured company has this Id.
            ms.OnlyShowRegions(ms.AppConfiguration.Companys.FirstOrDefault(x => x.Id == CompanyEnum.WinchesterSoAShuttleBus), new string[] { "WinchesterSoA" });
            LoadApplication(new App());
            NewIntent(Intent.Extras);
        }
    }
}
