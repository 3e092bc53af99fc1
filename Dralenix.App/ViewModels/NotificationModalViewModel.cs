/*
 * Exposes two alert switches for a modal to bind to, each raising PropertyChanged when it is
 * toggled.
 */
namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// The stop-reached and audio alert switches.
    /// </summary>
    public class NotificationModalViewModel : BaseViewModelExtendable
    {
        #region Data Context

        /// <summary>
        /// Both switches start off until they are set.
        /// </summary>
        private bool _HasAudioAlertNotifications;
        private bool _HasTelraVoNotifications;

        public bool HasAudioAlertNotifications
        {
            get => _HasAudioAlertNotifications;
            set
            {
                _HasAudioAlertNotifications = value;
                RaisePropertyChanged(() => HasAudioAlertNotifications);
            }
        }

        /// <summary>
        /// Set from outside; this class only stores the value and notifies.
        /// </summary>
        public bool HasTelraVoNotifications
        {
            get => _HasTelraVoNotifications;
            set
            {
                _HasTelraVoNotifications = value;
                RaisePropertyChanged(() => HasTelraVoNotifications);
            }
        }

        #endregion Data Context
    }
}
