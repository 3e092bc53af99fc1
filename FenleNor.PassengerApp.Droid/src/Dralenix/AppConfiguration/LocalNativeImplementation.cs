/*
 * Opens the system details page for a package and wipes every web view cookie.
 */
using Android.Content;
using Dralenix.AppConfiguration.Droid;
using GalroZo.Native;

[assembly: Xamarin.Forms.Dependency(typeof(LocalNativeImplementation))]
namespace Dralenix.AppConfiguration.Droid
{
    /// <summary>
    /// Android's side of INative: the app's settings page and the web views' cookies.
    /// </summary>
    public class LocalNativeImplementation : INative
    {
        public void LaunchSettingsApp(string appBundleId)
        {
            var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
            intent.PutExtra("package", appBundleId);
            // Xamarin.Essentials holds the current activity, which MainActivityBase.Init sets.
            Xamarin.Essentials.Platform.CurrentActivity.StartActivity(intent);
        }

        public void ClearAllCookies()
        {
            Android.Webkit.CookieManager.Instance.RemoveAllCookies(null);
            // Flush writes the emptied cookie store to storage at once; the null callback means no
            // completion notice.
            Android.Webkit.CookieManager.Instance.Flush();
        }
    }
}
