// Stands in for AndroidX: AppCompatActivity (AndroidX.AppCompat.App), the AppCompat widgets namespace and
// NotificationCompat.Builder (AndroidX.Core.App).
using Android.App;
using Android.Content;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatImageView : Android.Widget.ImageView
    {
        public AppCompatImageView(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        /// <summary>
        /// Builds a notification for a channel.
        /// </summary>
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            /// <summary>
            /// This stub drops the icon, the auto-cancel and show-when flags and the constructor's
            /// channel id, whereas AndroidX puts each of them on the built notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetShowWhen(bool show) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Notification Build() => notification;
        }
    }
}
