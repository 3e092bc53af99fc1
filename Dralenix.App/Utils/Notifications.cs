using System;
using Xamarin.Essentials;

namespace Dralenix.App.Utils
{
    /// <summary>
    /// The rider's alert settings on this device.
    /// </summary>
    public static class Notifications
    {
        const string AudioAnnouncementKey = "notifications_audio_announcement";
        const string TelraVoAlertKey = "notifications_telravo_alert";

        /// <summary>
        /// Spoken announcements of the stops.
        /// </summary>
        public static bool AudioAnnouncementEnabled
        {
            get => Preferences.Get(AudioAnnouncementKey, false);
            set => Preferences.Set(AudioAnnouncementKey, value);
        }

        /// <summary>
        /// An alert when the chosen stop is reached.
        /// </summary>
        public static bool TelraVoAlertEnabled
        {
            get => Preferences.Get(TelraVoAlertKey, false);
            set => Preferences.Set(TelraVoAlertKey, value);
        }
    }

    /// <summary>
    /// The alert settings before and after the rider changed them.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public bool HasAudioNotificationsOld { get; set; }
        public bool HasTelraVoNotificationsOld { get; set; }
        public bool HasAudioNotificationsNew { get; set; }
        public bool HasTelraVoNotificationsNew { get; set; }
    }
}
