/*
 * Shows a modal page for turning the audio announcement and TelraVo alert settings on or off, with
 * both switches starting from the values stored in Notifications. Before the page's base appearing
 * logic runs, it checks for location permission and asks for it if needed. The TelraVo switch is
 * accepted only when geolocation is both available and enabled. The closing handler writes both
 * choices to Notifications, sends old and new values under "Notification_Change" through
 * MessagingCenter, and then pops the modal.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dralenix.App.Resources;

using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Dralenix.App.Utils;
using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.Views.Company
{
	using Notifications = Dralenix.App.Utils.Notifications;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationModal : ContentPage
	{
        /// <summary>
        /// This cast works only after the constructor has set BindingContext, so no handler may run
        /// before that.
        /// </summary>
        private NotificationModalViewModel ViewModel => (NotificationModalViewModel)BindingContext;
        /// <summary>
        /// These hold the stored values from construction and never change, so the message can
        /// still report them as old values after Audio_Toggled has overwritten the store.
        /// </summary>
        private bool HasAudioNotificationsOriginal { get; set; }
        private bool HasTelraVoNotificationsOriginal { get; set; }

		public NotificationModal ()
		{
            InitializeComponent();

            HasAudioNotificationsOriginal = Notifications.AudioAnnouncementEnabled;
            HasTelraVoNotificationsOriginal = Notifications.TelraVoAlertEnabled;

            BindingContext = new NotificationModalViewModel()
            {
                HasAudioAlertNotifications = HasAudioNotificationsOriginal,
                HasTelraVoNotifications = HasTelraVoNotificationsOriginal,
            };
		}

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            // The IsBusy guard keeps a second tap, made while PopModalAsync is still being
            // awaited, from sending the message twice or popping twice.
            if (!ViewModel.IsBusy)
            {
                ViewModel.IsBusy = true;

                Notifications.TelraVoAlertEnabled = ViewModel.HasTelraVoNotifications;
                Notifications.AudioAnnouncementEnabled = ViewModel.HasAudioAlertNotifications;

                // For example, if audio was on at construction and the user switched it off,
                // subscribers get HasAudioNotificationsOld true and HasAudioNotificationsNew
                // false.
                MessagingCenter.Send(this, "Notification_Change",new NotificationEventArgs()
                {
                    HasAudioNotificationsOld = HasAudioNotificationsOriginal,
                    HasTelraVoNotificationsOld = HasTelraVoNotificationsOriginal,
                    HasAudioNotificationsNew = ViewModel.HasAudioAlertNotifications,
                    HasTelraVoNotificationsNew = ViewModel.HasTelraVoNotifications,
                });

                // Popping is skipped when the modal stack is empty, for example when the page is
                // not shown modally.
                if (Navigation.ModalStack.Count > 0)
                {
                    await Navigation.PopModalAsync();
                }

                ViewModel.IsBusy = false;
            }
        }

        protected async override void OnAppearing()
        {
            // When permission is refused, base.OnAppearing is never called, but the page stays
            // open.
            var allowed = await CheckPermissions();

            //Can't continue, back out
            if (!allowed)
            {
                return;
            }
            base.OnAppearing();
        }

        async Task<bool> CheckPermissions()
        {
            try
            {
                // A missing permission is requested, with an explanation shown first when the
                // platform asks for one, and the request result replaces the status.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await App.Current.DisplayErrorMessage(ErrorResources.LocationNeededTitle, ErrorResources.LocationNeeded);
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    // If the result has no Location entry, the earlier status that is not Granted
                    // is kept.
                    if (results.ContainsKey(Permission.Location))
                    {
                        status = results[Permission.Location];
                    }
                }

                // Granted returns true, Unknown returns false without a message, and any other
                // status shows the denied message; any exception is caught and gives false.
                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await App.Current.DisplayErrorMessage(ErrorResources.LocationDeniedTitle, ErrorResources.LocationDenied);
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        void Alert_Toggled(object sender, ToggledEventArgs e)
        {
            var isListening = CrossGeolocator.Current.IsGeolocationAvailable && CrossGeolocator.Current.IsGeolocationEnabled;

            // Turning the switch on succeeds only when geolocation is both available and enabled,
            // and turning it off always stores false.
            if (e.Value && isListening)
            {
                ViewModel.HasTelraVoNotifications = e.Value;
            }
            else if (e.Value && !CrossGeolocator.Current.IsGeolocationAvailable)
            {
                // The message is not awaited, so the flag is reset to false right away.
                App.Current.DisplayErrorMessage(ErrorResources.LocationNeededTitle, ErrorResources.LocationCannotBeShared);
                ViewModel.HasTelraVoNotifications = false;
            }
            else if (e.Value && !CrossGeolocator.Current.IsGeolocationEnabled)
            {
                App.Current.DisplayErrorMessage(ErrorResources.LocationNeedAccessTitle, ErrorResources.LocationNeedAccess);
                ViewModel.HasTelraVoNotifications = false;
            }
            else
            {
                ViewModel.HasTelraVoNotifications = false;
            }
        }

        void Audio_Toggled(object sender, ToggledEventArgs e)
        {
            ViewModel.HasAudioAlertNotifications = e.Value;
            // The audio choice is saved at once, while the telravo choice is saved only on Done.
            Notifications.AudioAnnouncementEnabled = e.Value;
        }
	}
}
