using System;
using Android.Content;
using Android.OS;
using GalroZo.Connectivity;
using Xamarin.Forms;

namespace Dralenix.AppConfiguration.Droid
{
    /// <summary>
    /// Base of the company's main activity: hooks the device services up before the app is
    /// loaded, and hands launch links to the app.
    /// </summary>
    public class MainActivityBase : FormsAppCompatActivity
    {
        /// <summary>
        /// Makes this the current activity and gives it to the services that need one. Call after
        /// Forms.Init and before LoadApplication.
        /// </summary>
        protected void Init(Bundle bundle)
        {
            Xamarin.Essentials.Platform.CurrentActivity = this;
            DependencyService.Get<INfc>()?.Init(this);
            DependencyService.Get<IBlueooth>()?.Init(this);
        }

        /// <summary>
        /// Hands the first web link in the extras (a ticket or app link) to the app; no extras,
        /// nothing to do.
        /// </summary>
        protected void NewIntent(Bundle extras)
        {
            if (extras == null)
                return;

            foreach (var key in extras.KeySet())
            {
                if (Uri.TryCreate(extras.GetString(key), UriKind.Absolute, out var link) && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                {
                    Xamarin.Forms.Application.Current?.SendOnAppLinkRequestReceived(link);
                    return;
                }
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            NewIntent(intent.Extras);
        }
    }
}
