/*
 * Handles the password-change form: when the button is clicked it checks that all three fields are
 * filled, confirms a user is signed in and the app is online, then calls the authentication
 * service on a background task. The result is reported by a dialog on the main thread. Only a
 * successful change pops back to the root page.
 */
using Dralenix.App;
using Dralenix.App.Resources;
using Dralenix.App.Services;
using Dralenix.App.Services.Models.ApiV2;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        Dralenix.App.ViewModels.Account.ChangePasswordViewModel ViewModel => (Dralenix.App.ViewModels.Account.ChangePasswordViewModel)BindingContext;

        AuthenticationService AuthenticationService = new AuthenticationService(App.Current.ApiService);

        public ChangePasswordPage()
        {
            // The view model is assigned before InitializeComponent, so the XAML bindings resolve
            // against it when the page loads.
            BindingContext = new Dralenix.App.ViewModels.Account.ChangePasswordViewModel();

            InitializeComponent();
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            var user = App.Current.SettingsService.User;

            // The confirmation is read straight from the PasswordConfirm control rather than from
            // the view model, and this check only rejects empty values.
            if (string.IsNullOrEmpty(ViewModel.OldPassword) || string.IsNullOrEmpty(ViewModel.NewPassword) || string.IsNullOrEmpty(PasswordConfirm.Text))
            {
                ViewModel.IsBusy = false;

                Device.BeginInvokeOnMainThread(async () => await App.Current.DisplayErrorMessage(ErrorResources.PasswordTitle, ErrorResources.PleaseCompleteForm,
                    AppResources.OK)
                );

                return;
            }

            // Returns without any message, leaving IsBusy as it was.
            if (user is null || !await App.IsOnline())
            {
                return;
            }

            ViewModel.IsBusy = true;

            try
            {
                // ChangePassword is called synchronously, so it runs on a worker thread to keep
                // the UI responsive, and the dialogs are marshalled back to the main thread.
                await Task.Run(async () =>
                {
                    var response = AuthenticationService.ChangePassword(user.Id, ViewModel.NewPassword, ViewModel.OldPassword);

                    if(response.Success)
                    {
                        ViewModel.IsBusy = false;

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Current.DisplayErrorMessage(ErrorResources.PasswordTitle,
                            ErrorResources.PasswordChangeSuccessMessage,
                            AppResources.OK);

                            // Runs only after the success dialog is dismissed.
                            await Navigation.PopToRootAsync();
                        });
                    }
                    else
                    {
                        ViewModel.IsBusy = false;

                        Device.BeginInvokeOnMainThread(async () => await App.Current.DisplayErrorMessage(ErrorResources.PasswordTitle,
                            ErrorResources.PasswordNotChangedMessage,
                            AppResources.OK)
                        );
                    }
                });
            }
            catch (Exception)
            {
                // An exception from the task clears the busy state but shows no message.
                ViewModel.IsBusy = false;
            }
        }
    }
}
