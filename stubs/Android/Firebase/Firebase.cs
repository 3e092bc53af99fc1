// Stands in for Firebase Cloud Messaging on Android (Firebase.Messaging, and the legacy Firebase.Iid): the phone's
// push token and the services that receive pushes.
using System;
using System.Collections.Generic;
using Android.App;

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }

    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token => Firebase.Messaging.FirebaseMessaging.Instance.Token;
    }
}

namespace Firebase.Messaging
{
    /// <summary>
    /// The phone's Firebase messaging: one push token per app install.
    /// </summary>
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        internal string Token { get; } = "device-" + Guid.NewGuid().ToString("N");

        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.CompletedTask(new TokenString(Token));

        sealed class TokenString : Java.Lang.Object
        {
            readonly string value;

            public TokenString(string value)
            {
                this.value = value;
            }

            public override string ToString() => value;
        }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    /// <summary>
    /// A push message: its notification part (may be null) and its data pairs.
    /// </summary>
    public sealed class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        public RemoteMessage(Notification notification, IDictionary<string, string> data)
        {
            this.notification = notification;
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public sealed class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }
}
