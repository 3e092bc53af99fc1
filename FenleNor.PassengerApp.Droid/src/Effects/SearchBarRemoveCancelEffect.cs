using System;
using Xamarin.Forms.Platform.Android;

namespace FenleNor.PassengerApp.Droid.Effects
{
    /// <summary>
    /// Hides the close (clear) button of a native SearchView and collapses it to zero size so it takes no
    /// space.
    /// </summary>
    class SearchBarRemoveCancelEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // Any failure, such as the control not being a SearchView or the button id not found, is
            // swallowed and leaves the search bar unchanged.
            try
            {
                var context = global::Android.App.Application.Context;
                var control = Control as global::Android.Widget.SearchView;

                var closeButton = context.Resources.GetIdentifier("android:id/search_close_btn", null, null);
                var closeButtonView = control.FindViewById<global::Android.Widget.ImageView>(closeButton);
                closeButtonView.SetImageDrawable(null);
                closeButtonView.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(0, 0);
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
