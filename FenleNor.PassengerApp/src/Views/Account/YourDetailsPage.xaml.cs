/*
 * Lets a signed-in user change their profile photo, name and email. A photo comes from the gallery
 * or the camera after the permissions that source needs are requested. It is previewed behind a
 * confirm step, then shrunk, JPEG-encoded, Base64-encoded and sent through the authentication
 * manager. The text details are checked by the view model and sent the same way. After each
 * successful update the returned user replaces the stored settings user and a fresh
 * RegisterViewModel becomes the binding context; the two photo streams are state shared by
 * picking, preview and upload.
 */
using Dralenix.App;
using Dralenix.App.ViewModels.Account;
using Dralenix.App.Resources;
using FFImageLoading;
using Dralenix.App.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using System.Net.Sockets;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.Services.Models.ApiV2.Request;
using Plugin.Connectivity.Abstractions;
using GalroZo.Native;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YourDetailsPage : ContentPage
    {

        /// <summary>
        /// Casts whatever BindingContext currently holds, so after a successful update it reads the
        /// newly assigned view model.
        /// </summary>
        RegisterViewModel ViewModel => (RegisterViewModel)BindingContext;
        /// <summary>
        /// Both streams are opened from the same picked file so that preview and upload each read
        /// it from its start.
        /// </summary>
        public Stream StreamToPreview { get; set; }
        public Stream StreamToUpload { get; set; }
        /// <summary>
        /// Captured from settings when the page is built, and replaced by the user each update
        /// returns.
        /// </summary>
        UserModel user = App.Current.SettingsService.User;

        public YourDetailsPage()
        {
            InitializeComponent();
            if (App.Current.SettingsService.User != null)
            {
                // The binding context is only created when a user is stored; the false argument
                // here becomes true after a saved text update in Register_Clicked.
                BindingContext = new RegisterViewModel(App.Current.SettingsService.User, false, App.Current.NexStopAppSettings.AppHasProfileImage);
            }
            Title = AppResources.MenuYourDetails;
        }

        private async void Update_photo_Tapped(object sender, EventArgs e)
        {
            await DisplayActionSheet();
        }

        /// <summary>
        /// Asks for a source, requests that source's permissions for the current platform, then
        /// picks or captures a photo and hands it to the confirm step. Cancelling the sheet, or any
        /// other result, ends the method before any permission is requested.
        /// </summary>
        private async Task DisplayActionSheet()
        {
            var choose = AppResources.PhotoChoose;
            var takePhoto = AppResources.PhotoTake;

            var action = await DisplayActionSheet(AppResources.PhotoUpload, AppResources.Cancel, null, 
                                                new string[] { choose, takePhoto });
            // Permission requests start as tasks in this list and are awaited together inside the
            // try, so their exceptions reach the catch blocks below.
            var permissions = new List<Task<Xamarin.Essentials.PermissionStatus>>();

            if (action == choose)
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    permissions.Add(CheckAndRequestPermission(new Permissions.Photos()));
                }
                else if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // Android 13 and later use PickPhotoPermission; older versions ask for storage
                    // read instead.
                    if (DeviceInfo.Version.Major >= 13)
                        permissions.Add(CheckAndRequestPermission(new PickPhotoPermission()));
                    else
                        permissions.Add(CheckAndRequestPermission(new Permissions.StorageRead()));
                }
            }
            else if (action == takePhoto)
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    permissions.Add(CheckAndRequestPermission(new Permissions.Camera()));
                }
                else if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // Storage write is only requested below Android 13, while the camera is
                    // requested on every Android version.
                    if (DeviceInfo.Version.Major < 13)
                        permissions.Add(CheckAndRequestPermission(new Permissions.StorageWrite()));

                    permissions.Add(CheckAndRequestPermission(new Permissions.Camera()));
                }
            }
            else
            {
                return;
            }

            try
            {
                // The returned statuses are not inspected here; the picker call runs next whatever
                // they are.
                await Task.WhenAll(permissions);
                FileResult file = null;
                if (action == choose)
                {
                    file = await MediaPicker.PickPhotoAsync();
                }
                else if (action == takePhoto)
                {
                    file = await MediaPicker.CapturePhotoAsync();
                }

                // A null result is turned into a cancellation so that it exits quietly, the same
                // as a dismissed picker.
                if (file == null)
                    throw new OperationCanceledException();

                StreamToPreview = await file.OpenReadAsync();
                StreamToUpload = await file.OpenReadAsync();
                DisplayConfirmModal();

            }
            catch (FeatureNotSupportedException)
            {
                // FeatureNotSupportedException means the requested media feature is unavailable on
                // this device.
                await DisplayAlert(ErrorResources.NoCameraTitle, ErrorResources.NoCamera, "OK");
            }
            catch (PermissionException pEx)
            {
                await App.Current.DisplayErrorMessage(ErrorResources.PermissionsNotGranted, pEx.Message + ". " + ErrorResources.PleaseEnablePermissions);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception ex)
            {
                await App.Current.DisplayErrorMessage(ErrorResources.Error, ex.Message);
            }
        }

        /// <summary>
        /// Shows the confirm panel and previews the picked photo, and does nothing when no preview
        /// stream exists. The image source is set through the main-thread dispatcher.
        /// </summary>
        private async void DisplayConfirmModal()
        {
            if (StreamToPreview == null)
                return;

            ViewModel.ShowConfirmImage = true;

            Device.BeginInvokeOnMainThread(() =>
            {
                Image.Source = ImageSource.FromStream(() => StreamToPreview);
            });
        }

        /// <summary>
        /// Wraps the stored upload stream in a task so that it fits the stream factory LoadStream
        /// expects.
        /// </summary>
        private async Task<Stream> UploadStream()
        {
            return await Task.FromResult(StreamToUpload);
        }

        /// <summary>
        /// Shrinks the photo to 200 pixels wide, re-encodes it as JPEG at quality 80,
        /// Base64-encodes it and sends an update carrying only the image. Returns at once when no
        /// upload stream is set.
        /// </summary>
        private async Task UploadImage()
        {
            if (StreamToUpload == null)
                return;

            try
            {
                ViewModel.IsLoading = true;

                var upload = ImageService.Instance.LoadStream(cancel => UploadStream())
                    .DownSample(width: 200)
                    .AsJPGStreamAsync(80);

                var model = new UpdateUserModel()
                {
                    Image = StreamExtensions.ConvertToBase64(await upload)
                };

                var updatedUser = await App.Current.AuthenticationManager.UpdateUser(model);

                // The returned user replaces both the field and the stored settings user.
                user = updatedUser;
                App.Current.SettingsService.User = user;

                Device.BeginInvokeOnMainThread(() =>
                {
                    BindingContext = new RegisterViewModel(user, false, App.Current.NexStopAppSettings.AppHasProfileImage);
                });
            }
            catch (Exception ex)
            {
                // Failures go to the shared web-exception handler with the update-details title
                // and message.
                await App.Current.HandleWebException(ex, ErrorResources.CannotUpdateDetailsLogIn, ErrorResources.UpdateDetailsTitle);
            }
            finally
            {
                ViewModel.IsLoading = false;
            }
        }

        /// <summary>
        /// Hides the confirm panel, then uploads the photo already held in StreamToUpload.
        /// </summary>
        private async void ConfirmPhoto_Button_Clicked(object sender, EventArgs e)
        {
            ViewModel.ShowConfirmImage = false;
            await UploadImage();
        }

        /// <summary>
        /// Hides the confirm panel and restarts the source choice; a new pick replaces both
        /// streams.
        /// </summary>
        private async void RetakePhoto_Button_Clicked(object sender, EventArgs e)
        {
            ViewModel.ShowConfirmImage = false;
            await DisplayActionSheet();
        }

        /// <summary>
        /// Saves first name, last name and email. It does nothing while offline, and invalid input
        /// shows the message filled in by CanUpdateV2 instead of calling the server.
        /// </summary>
        private async void Register_Clicked(object sender, EventArgs e)
        {
            if (!await App.IsOnline())
            {
                return;
            }

            try
            {
                ViewModel.IsLoading = true;

                string message = "";
                // When the details are invalid, CanUpdateV2 writes its reason into message through
                // the ref argument.
                if (ViewModel.CanUpdateV2(ref message))
                {
                    try
                    {
                        var updatedUser = await App.Current.AuthenticationManager.UpdateUser(new UpdateUserModel
                        {
                            FirstName = ViewModel.Firstname,
                            LastName = ViewModel.Lastname,
                            Email = ViewModel.EmailAddress
                        });

                        user = updatedUser;
                        App.Current.SettingsService.User = user;
                        // Rebuilt with true after a save; a success modal is then shown before the
                        // page returns to the navigation root.
                        BindingContext = new RegisterViewModel(user, true, App.Current.NexStopAppSettings.AppHasProfileImage);
                        await Modal.Success(ErrorResources.Saved, ErrorResources.YourDetailsSaved);
                        await Navigation.PopToRootAsync();
                    }
                    catch (Exception ex)
                    {
                        await App.Current.HandleWebException(ex, ErrorResources.CannotUpdateDetailsLogIn, ErrorResources.UpdateDetailsTitle);
                    }
                    finally
                    {
                        ViewModel.IsLoading = false;
                    }
                }
                else
                {
                    ViewModel.IsLoading = false;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await App.Current.DisplayErrorMessage(ErrorResources.InvalidDetails, message);
                    });
                }
            }
            catch (Exception)
            {
                // Any other failure only clears the loading flag, with no message shown.
                ViewModel.IsLoading = false;
                return;
            }
        }

        /// <summary>
        /// Checks the current status and only prompts the user when it is not already granted,
        /// returning whichever status results. For example, a Denied status leads to RequestAsync,
        /// and the answer from that request is what is returned.
        /// </summary>
        internal static async Task<PermissionStatus> CheckAndRequestPermission<T>(T permission)
            where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != Xamarin.Essentials.PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }
            return status;
        }
    }
}
