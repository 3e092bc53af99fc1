/*
 * Android platform effects, registered under the "Xamarin" resolution group, that restyle native
 * views. The two search bar effects find framework child views of a SearchView by resource name
 * and change them once on attach. Any exception is ignored, so a missing view or a control that is
 * not a SearchView leaves the bar unchanged. ScreenshotSecureEffect marks the current activity
 * window secure while attached and clears the flag on detach.
 */
using Android.Content.Res;
using System;
using System.ComponentModel;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Resource = Android.Resource;
using Android.Graphics.Drawables;
using Android;
using AndroidX.AppCompat.Widget;
using Xamarin.Essentials;
using Android.Views;
using Xamarin.Forms.Internals;

[assembly: ResolutionGroupName("Xamarin")]
namespace FenleNor.PassengerApp.Droid.Effects
{
    class SearchBarRemoveIconEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                var context = global::Android.App.Application.Context; // Context!
                var control = Control as global::Android.Widget.SearchView;

                // The full "package:type/name" form lets GetIdentifier work with null type and
                // package arguments; it returns 0 if the name is unknown.
                var searchplate = context.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
                var searchPlateView = control.FindViewById<global::Android.Widget.ImageView>(searchplate);
                searchPlateView.SetImageDrawable(null);
                // A 0 by 0 layout also removes the space the icon took up, not just its image.
                searchPlateView.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(0, 0);
            }
            catch (Exception)
            {
            }
        }
        protected override void OnDetached()
        {
        }
    }

    class ScreenshotSecureEffect : PlatformEffect
    {
        /// <summary>
        /// Kept so that OnDetached clears the flag on the same window that was secured, even if
        /// another activity is current by then.
        /// </summary>
        Android.Views.Window window;

        protected override void OnAttached()
        {
            var container = Container; // Android ViewGroup 
            var control = Control; // Android View 
            var element = Element; // Xamarin.Forms VisualElement 
            var cntx = global::Android.App.Application.Context;

            var myActivity = Xamarin.Essentials.Platform.CurrentActivity;
            window = myActivity.Window;
            // FLAG_SECURE blocks screenshots and screen recording and hides the window content in
            // the recent apps view.
            window.SetFlags(Android.Views.WindowManagerFlags.Secure, WindowManagerFlags.Secure);
        }

        protected override void OnDetached()
        {
            window.ClearFlags(Android.Views.WindowManagerFlags.Secure);
        }
    }

    class SelectTransparentEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var control = Control; // Android View 

            Android.Views.View view = control;

        }

        protected override void OnDetached()
        {
        }
    }

    class SearchBarWhiteBarEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                var context = global::Android.App.Application.Context; // Context!
                var control = Control as global::Android.Widget.SearchView;

                var iconView = context.Resources.GetIdentifier("android:id/search_src_text", null, null);
                var iconPlatView = control.FindViewById<global::Android.Widget.EditText>(iconView);
                // The text field gets a white background, and the plate around it is made
                // transparent so that its default background no longer shows.
                iconPlatView.SetBackgroundColor(Xamarin.Forms.Color.White.ToAndroid());

                var searchplate = context.Resources.GetIdentifier("android:id/search_plate", null, null);
                var searchPlateView = control.FindViewById(searchplate);
                searchPlateView.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            }
            catch (Exception)
            {
            }
        }
        protected override void OnDetached()
        {
        }
    }
}
