// Stands in for Firebase Cloud Messaging on Android (Firebase.Messaging, and the legacy Firebase.Iid): the phone's
// push token and the services that receive pushes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
    /// The phone's Firebase messaging: one push token per app install, kept in the app's data folder
    /// ($DEVICE_DATA_DIR, as Xamarin.Essentials keeps it).
    /// </summary>
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        static string TokenFile
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("DEVICE_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.GetTempPath(), "fenlenor-device");
                Directory.CreateDirectory(dir);
                return Path.Combine(dir, "firebase-token");
            }
        }

        /// <summary>
        /// This install's token, or null before Firebase has issued one.
        /// </summary>
        internal string Token => File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;

        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.CompletedTask(new TokenString(Token ?? IssueToken()));

        string IssueToken()
        {
            var token = "device-" + Guid.NewGuid().ToString("N");
            File.WriteAllText(TokenFile, token);
            return token;
        }

        /// <summary>
        /// What Firebase does as the app's process starts: on a new install it issues the token and hands it to the
        /// app's messaging service (OnNewToken), which may run before the app's activity exists.
        /// </summary>
        internal void Start(Assembly app)
        {
            if (Token == null)
            {
                var token = IssueToken();
                CreateService(app)?.OnNewToken(token);
            }
        }

        /// <summary>
        /// A push message reaching the phone: the app's messaging service receives it (OnMessageReceived).
        /// </summary>
        internal void Deliver(Assembly app, RemoteMessage message)
        {
            var service = CreateService(app) ?? throw new InvalidOperationException("The app has no Firebase messaging service.");
            service.OnMessageReceived(message);
        }

        /// <summary>
        /// The service the app's manifest registers for Firebase's messaging events, as Android creates it.
        /// </summary>
        static FirebaseMessagingService CreateService(Assembly app)
        {
            var type = app.GetTypes().FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent)));
            return type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type);
        }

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
