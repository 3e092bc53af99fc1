// Stands in for the Android-only part of Xamarin.Essentials (Xamarin.Essentials.Platform): the current activity.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// The activity in front; set by the app's main activity when it starts.
        /// </summary>
        public static Android.App.Activity CurrentActivity { get; set; }
    }
}
