/*
 * Runs the e-mail and password sign-in screen. The page creates its own LoginUserPassViewModel as
 * binding context before InitializeComponent. Login_Clicked checks the form, signs in through the
 * authentication manager and stores the signed-in user in settings. It then continues to the
 * region flow or home.
 */
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.ApiV2.Request;
using FenleNor.PassengerApp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPageUserPass : ContentPage
    {
        LoginUserPassViewModel ViewModel => (LoginUserPassViewModel)this.BindingContext;

        public LoginPageUserPass()
        {
            this.BindingContext = new LoginUserPassViewModel();

            InitializeComponent();
        }

        async void Back_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }

        /// <summary>
        /// Signs in with e-mail and password, stores the user and continues to the region flow.
        /// A refused sign-in shows the server's reason and leaves the form as it is.
        /// </summary>
        async void Login_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(ViewModel.Email) || string.IsNullOrEmpty(ViewModel.Password))
            {
                await App.Current.DisplayErrorMessage(ErrorResources.LoginErrorTitle, ErrorResources.PleaseFillOutForm);
                return;
            }

            // The empty-field check runs first, so it still answers during a sign-in. IsBusy then
            // stops a second tap from starting another sign-in while one is running.
            if (ViewModel.IsBusy || !await App.IsOnline())
            {
                return;
            }

            ViewModel.IsBusy = true;
            try
            {
                await App.Current.AuthenticationManager.Login(new LoginUserPassInputModel
                {
                    Username = ViewModel.Email,
                    Password = ViewModel.Password
                });
                // Only reached when Login did not throw. The user fetched after sign-in is what
                // the rest of the app reads from settings.
                App.Current.SettingsService.User = await App.Current.AuthenticationManager.GetAsync();
            }
            catch (Exception ex)
            {
                await App.Current.HandleWebException(ex, ErrorResources.InvalidDetails, ErrorResources.LoginErrorTitle);
                // Clearing the busy flag lets the user correct the form and try again.
                ViewModel.IsBusy = false;
                return;
            }

            try
            {
                // A failure here comes after sign-in succeeded, so the user stays signed in and
                // only the region error is shown.
                await App.Current.NavigationService.RegionsOrHome();
            }
            catch (Exception ex)
            {
                await App.Current.HandleWebException(ex, ErrorResources.CannotFindRegion, ErrorResources.RegionTitle);
            }
            ViewModel.IsBusy = false;
        }

        async void ForgotPassword_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ForgotPasswordPage());
        }
    }
}
