/*
 * Android implementation of IPlatformSpecific: an emulator check based on the build fingerprint,
 * and a switch for the Forms title bar.
 */
using System;
using Android_OS = Android.OS;
using AndroidX.AppCompat.App;
using Dralenix.App;
using FenleNor.PassengerApp.Helpers;

namespace FenleNor.PassengerApp.Droid.Helpers.CrossPlatform
{
    public class PlatformSpecific : IPlatformSpecific
    {
        public bool IsSimulator
        {
            get
            {
                var fingerprint = Android_OS.Build.Fingerprint;

                // A case-sensitive substring test: a fingerprint containing "generic" or "vbox"
                // counts as an emulator, and a null fingerprint gives false.
                return false || (fingerprint != null && (
                                 fingerprint.Contains("vbox") ||
                                 fingerprint.Contains("generic")));
            }
        }

        public void SetMenuVisibility(bool visible)
        {
            // Never hides the Forms title bar, and Default restores it.
            var state = visible ? Xamarin.Forms.AndroidTitleBarVisibility.Default : Xamarin.Forms.AndroidTitleBarVisibility.Never;
            Xamarin.Forms.Forms.SetTitleBarVisibility(state);
        }
    }
}
