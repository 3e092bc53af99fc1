/*
 * Android service that handles Firebase instance ID token refreshes: it reads the current token,
 * logs it and passes it to the running app's FirebaseTokenNotification.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Droid.Services
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : FirebaseInstanceIdService
    {

        private const string TAG = "FirebaseIIDService";

        public override void OnTokenRefresh()
        {
            string token = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token: " + token);
            SendRegistrationToServer(token);
        }

        private void SendRegistrationToServer(string token)
        {
            App.Current.FirebaseTokenNotification(token);
        }
    }
}
