/*
 * Keeps the caller waiting until the signed-in user's profile has the basic info the app requires,
 * shown as a modal over a fading backdrop. Test returns at once if the stored user already
 * qualifies; otherwise it fades in the account modal and awaits a TaskCompletionSource that a
 * successful details save or photo upload completes and Cancel faults. The photo path runs an
 * action sheet, asks for platform permissions, picks or captures a file, shows a preview to
 * confirm, then downsamples and uploads it as a base64 JPEG. After each successful update the
 * stored user and the binding context are replaced with a fresh view model built from the returned
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dralenix.App.Extensions;
using Dralenix.App.ViewModels.Journey;
using Dralenix.App.Services.Models.ApiV2.Request;
using Dralenix.App.Resources;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using FFImageLoading;
using Dralenix.App.ViewModels;
using System.IO;
using GalroZo.Native;
using Dralenix.App.Services.Models.ApiV2;

namespace FenleNor.PassengerApp.Views.Components
{
    public partial class EnsureProfileComponent : Grid
    {
        /// <summary>
        /// Cached user; replaced by each UpdateUser result and used for every HasBasicInfo check.
        /// </summary>
        UserModel user;
        /// <summary>
        /// Created by Test; the save, upload and cancel handlers finish or fault it, ending Test's
        /// await.
        /// </summary>
        TaskCompletionSource<bool> SuccessTask;
        /// <summary>
        /// Reads BindingContext each time, so it always points to the newest view model after the
        /// handlers replace it.
        /// </summary>
        EnsureProfileComponentViewModel ViewModel => (EnsureProfileComponentViewModel)BindingContext;

        public EnsureProfileComponent()
        {
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

            user = App.Current.SettingsService.User;
            // Set before InitializeComponent so the XAML content's bindings find this view model
            // when they are created.
            BindingContext = new EnsureProfileComponentViewModel(user, false, App.Current.NexStopAppSettings.AppHasProfileImage);
            this.InitializeComponent();

            // Not awaited; fades the backdrop out, hides it and zeroes the account modal, so the
            // component starts hidden.
            Backdrop(false);
        }

        Easing easing = Easing.CubicInOut;
        /// <summary>
        /// Duration in milliseconds used for every fade here.
        /// </summary>
        uint t = 250;
        /// <summary>
        /// When hiding, IsVisible turns off only after the fade ends, so the fade can be seen; the
        /// modal is then reset to transparent.
        /// </summary>
        async Task Backdrop(bool show)
        {
            await ModalBackdrop.FadeTo(show ? 1 : 0, t);
            ModalBackdrop.IsVisible = show;

            // Hide all other modals
            if (!show)
                HideAllModals();
        }

        void HideAllModals()
        {
            AccountModal.Opacity = 0;
        }

        public async Task Test()
        {
            // An already complete profile returns without creating SuccessTask or showing
            // anything.
            if (user.HasBasicInfo(App.Current.NexStopAppSettings.AppHasProfileImage))
                return;

            // A new source per call, so each Test waits for its own outcome.
            SuccessTask = new TaskCompletionSource<bool>();

            // Reset to 0 so the fade below always starts from transparent.
            AccountModal.Opacity = 0;
            // Not awaited, so the backdrop and the modal fade in together.
            Backdrop(true);
            await AccountModal.FadeTo(1, t);

            await SuccessTask.Task;
        }

        #region photo

        public Stream StreamToPreview { get; set; }

        public DisplayInfo mainDisplayInfo { get; set; }

        async void Update_photo_Tapped(object sender, EventArgs e)
        {
            // We can't just take a selfie because we can't control the lighting, plus this way you must put it on file.
            // Give them the choice
            await DisplayActionSheet();
        }

        async Task DisplayActionSheet()
        {
            // The first page of the navigation stack hosts the action sheet.
            var page = System.Linq.Enumerable.First<Page>(App.Current.MainPage.Navigation.NavigationStack);

            string choose = AppResources.PhotoChoose;
            string takePhoto = AppResources.PhotoTake;

            string[] options = { choose, takePhoto };
            // Dismissing the sheet yields the cancel text or null; neither matches an option, so
            // the method returns below.
            string action = await page.DisplayActionSheet(AppResources.PhotoUpload, AppResources.Cancel, null, options); ;

            List<Task<PermissionStatus>> requests = new List<Task<PermissionStatus>>();
            if (action == choose)
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    requests.Add(CheckAndRequestPermissionAsync(new Permissions.Photos()));
                }
                else if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // Android 13 and above uses PickPhotoPermission for the gallery; earlier
                    // versions ask for storage read access.
                    if (DeviceInfo.Version.Major >= 13)
                    {
                        requests.Add(CheckAndRequestPermissionAsync(new PickPhotoPermission()));
                    }
                    else
                    {
                        requests.Add(CheckAndRequestPermissionAsync(new Permissions.StorageRead()));
                    }
                }
            }
            else if (action == takePhoto)
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    requests.Add(CheckAndRequestPermissionAsync(new Permissions.Camera()));
                }
                else if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // Before Android 13, capturing also asks for storage write access, then camera
                    // access in all cases.
                    if (DeviceInfo.Version.Major < 13)
                    {
                        requests.Add(CheckAndRequestPermissionAsync(new Permissions.StorageWrite()));
                    }
                    requests.Add(CheckAndRequestPermissionAsync(new Permissions.Camera()));
                }
            }
            else
            {
                return;
            }

            try
            {
                // Awaited so every prompt is answered before the picker opens; the statuses are
                // not checked, so a refusal shows up as a PermissionException from MediaPicker,
                // handled below.
                var results = await Task.WhenAll(requests);

                FileResult file = null;
                if (action == choose)
                {
                    file = await MediaPicker.PickPhotoAsync();
                }
                else if (action == takePhoto)
                {
                    file = await MediaPicker.CapturePhotoAsync();
                }

                // A null file means the user backed out; it is turned into
                // OperationCanceledException so the catch below exits quietly.
                if (file == null)
                    throw new OperationCanceledException();

                // Two streams are opened because the preview and the upload each read the file
                // from its start.
                StreamToPreview = await file.OpenReadAsync();
                StreamToUpload = await file.OpenReadAsync(); 
                DisplayConfirmModal();
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Raised when the device lacks the feature, such as a camera.
                await App.Current.DisplayErrorMessage(ErrorResources.NoCameraTitle, ErrorResources.NoCamera, "OK");
            }
            catch (PermissionException pEx)
            {
                await App.Current.DisplayErrorMessage(ErrorResources.PermissionsNotGranted, pEx.Message + ". " + ErrorResources.PleaseEnablePermissions);
            }
            catch (OperationCanceledException canceledEx)
            {
                return;
            }
            catch (Exception f)
            {
                await App.Current.DisplayErrorMessage(ErrorResources.Error, f.Message);
            }
        }

        async void DisplayConfirmModal()
        {
            // Nothing was picked, so no preview is shown.
            if (StreamToPreview == null)
                return;

            ViewModel.ShowConfirmImage = true;

            // Set on the main thread; the factory hands the preview stream to the Image control.
            Device.BeginInvokeOnMainThread(() => Image.Source = ImageSource.FromStream(() => StreamToPreview));
        }
        #endregion

        #region Upload Image

        public Stream StreamToUpload { get; set; }
        /// <summary>
        /// Wraps the stored stream in a task to fit the factory signature LoadStream expects.
        /// </summary>
        async Task<Stream> UploadStream()
        {
            return await Task.FromResult(StreamToUpload);
        }

        async Task UploadImage()
        {
            if (StreamToUpload == null)
                return;

            try
            {
                ViewModel.IsLoading = true;

                // Load image and resize
                Stream streamToUpload = await ImageService.Instance
                            .LoadStream(token => UploadStream())
                            .DownSample(200)
                            .AsJPGStreamAsync();

                // The downsampled JPEG is sent base64-encoded as the only field of the update.
                user = await App.Current.AuthenticationManager.UpdateUser(new UpdateUserModel() { Image = streamToUpload.ConvertToBase64() });

                App.Current.SettingsService.User = user;
                BindingContext = new EnsureProfileComponentViewModel(user, false, App.Current.NexStopAppSettings.AppHasProfileImage);

                await Modal.Success(AppResources.Success, AppResources.YourPhotoUpdated);

                // Finishes only once the returned user has all basic info; otherwise the modal
                // stays open for the remaining fields.
                if (user.HasBasicInfo(App.Current.NexStopAppSettings.AppHasProfileImage))
                {
                    await Backdrop(false);
                    SuccessTask.SetResult(true);
                }
            }
            catch (Exception e)
            {
                // Errors go to the shared web-error handler; finally still clears the loading
                // flag.
                await App.Current.HandleWebException(e, ErrorResources.CannotUpdatePhotoLogIn, AppResources.PhotoUpload);
                return;
            }
            finally
            {
                ViewModel.IsLoading = false;
            }
        }

        private async void ConfirmPhoto_Button_Clicked(object sender, EventArgs e)
        {
            ViewModel.ShowConfirmImage = false;

            // Upload image
            await UploadImage();
        }

        private async void RetakePhoto_Button_Clicked(object sender, EventArgs e)
        {
            ViewModel.ShowConfirmImage = false;
            // Reopens the action sheet; a new pick overwrites both streams.
            await DisplayActionSheet();
        }

        #endregion

        async void Register_Clicked(object sender, EventArgs e)
        {
            // When offline the click does nothing.
            if (await App.IsOnline())
            {
                try
                {
                    ViewModel.IsLoading = true;

                    string message = "";
                    // Validates the entered details and, on failure, fills message through ref
                    // with the reason shown below.
                    if (ViewModel.CanUpdateV2(ref message))
                    {
                        try
                        {
                            user = await App.Current.AuthenticationManager.UpdateUser(new UpdateUserModel()
                            {
                                FirstName = ViewModel.Firstname,
                                LastName = ViewModel.Lastname,
                                Email = ViewModel.EmailAddress
                            });

                            App.Current.SettingsService.User = user;
                            BindingContext = new EnsureProfileComponentViewModel(user, true, App.Current.NexStopAppSettings.AppHasProfileImage);

                            // Take me back
                            await Modal.Success(AppResources.Success, ErrorResources.YourDetailsSaved);

                            if (user.HasBasicInfo(App.Current.NexStopAppSettings.AppHasProfileImage))
                            {
                                await Backdrop(false);
                                SuccessTask.SetResult(true);
                            }

                            // Returning inside try still runs the finally, so IsLoading is cleared
                            // on success too.
                            return;
                        }
                        catch (Exception ex)
                        {
                            await App.Current.HandleWebException(ex, ErrorResources.CannotUpdateDetailsLogIn, ErrorResources.UpdateDetailsTitle);
                            return;
                        }
                        finally
                        {
                            ViewModel.IsLoading = false;
                        }
                    }

                    // Reached only when validation fails; the error is shown on the main thread.
                    ViewModel.IsLoading = false;
                    Device.BeginInvokeOnMainThread(async () => await App.Current.DisplayErrorMessage(ErrorResources.InvalidDetails, message));
                }
                catch (Exception )
                {
                    ViewModel.IsLoading = false;
                }
                
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Backdrop(false);
            // Faults Test's await with a "Cancelled" exception; TrySetException does not throw if
            // the source already finished.
            SuccessTask.TrySetException(new Exception("Cancelled"));
        }

        /// <summary>
        /// Asks the user only when the permission is not already granted, and returns whatever
        /// status results.
        /// </summary>
        internal static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
            where T : Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
                status = await permission.RequestAsync();

            return status;
        }
    }
}
