/*
 * Receives Firebase Cloud Messaging events in an unexported service. Refreshed tokens are passed
 * to App.Current. Messages with a notification payload become a local notification that opens
 * MainActivity, with the body and the data pairs as intent extras. GetToken adapts the Play
 * Services token task to a .NET Task through FirebaseListener, and the dependency class exposes it
 * to shared code.
 */
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Messaging;
using FenleNor.PassengerApp.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenleNor.PassengerApp.Droid.Services
{
    public class FirebaseMessagingBackgroundDependency_Android : Java.Lang.Object, IFirebaseMessagingBackgroundDependency
    {
        public Task<string> GetTokenCommand()
        {
            return FirebaseMsgService.GetToken();
        }
    }

    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMsgService : FirebaseMessagingService
    {
        // On Android 8 and later, a notification appears only if a channel with this id has been
        // created.
        internal static readonly string CHANNEL_ID = "notification_channel";
        const string TAG = "FirebaseMsgService";

        // Called by FCM when a new registration token is issued.
        public override void OnNewToken(string refreshedToken)
        {
            base.OnNewToken(refreshedToken);

            Log.Debug(TAG, $"Refreshed token: {refreshedToken}");
            SendRegistrationToServer(refreshedToken);
        }

        void SendRegistrationToServer(string token)
        {
            App.Current.FirebaseTokenNotification(token);
        }

        // GetNotification returns only the notification payload; data-only messages carry none,
        // so they are logged and no local notification is posted.
        public override void OnMessageReceived(RemoteMessage message)
        {
            var notification = message.GetNotification();
            var data = message.Data;
            Log.Debug(TAG, $"Notification Message Body: {notification?.Body}");
            if (notification == null)
                return;
            SendLocalNotification(notification, data);
        }

        void SendLocalNotification(RemoteMessage.Notification notification, IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // Data pairs are added after this, so a data key named "message" overwrites the body.
            intent.PutExtra("message", notification.Body);

            foreach (var key in data)
            {
                intent.PutExtra(key.Key, key.Value);
            }

            // OneShot lets the pending intent fire only once; Immutable is the mutability flag
            // that Android 12 and later require.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable | PendingIntentFlags.OneShot);
            var notificationBuilder = new NotificationCompat.Builder(this, CHANNEL_ID)
                .SetContentTitle(notification.Title)
                .SetContentText(notification.Body)
                .SetSmallIcon(Resource.Mipmap.ic_launcher_round)
                .SetAutoCancel(true)
                .SetShowWhen(false)
                .SetContentIntent(pendingIntent);

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            // The fixed id 0 means each new notification replaces the one shown before it.
            notificationManager.Notify(0, notificationBuilder.Build());
        }

        class FirebaseListener : Java.Lang.Object, IOnCompleteListener
        {
            /// <summary>
            /// RunContinuationsAsynchronously keeps code awaiting the token from running inline
            /// inside the Java callback.
            /// </summary>
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            public Task<string> GetToken() => tcs.Task;

            public void OnComplete(Android.Gms.Tasks.Task task)
            {
                // A failed task completes with null rather than an exception, so callers must
                // check for a null token.
                if (task.IsSuccessful)
                {
                    var token = task.Result.ToString();
                    tcs.SetResult(token);
                }
                else
                    tcs.SetResult(null);
            }
        }

        internal static async Task<string> GetToken()
        {
            var firebaseListener = new FirebaseListener();
            // Awaits the Play Services task itself, then reads the token that the listener stored.
            await FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(firebaseListener);
            var token = await firebaseListener.GetToken();
            Log.Debug(TAG, $"FCM push token:'{token}'");
            return token;
        }
    }
}
