/*
 * Runs the account creation screen on its own RegisterUserPassViewModel. Register_Clicked checks
 * the form locally, registers through the authentication manager and stores the fetched user. It
 * then marks settings as mid-registration and shows RegisteredModal, waiting until it closes. Only
 * after that does it move on to the region flow or home. The Terms link opens the company's terms
 * page in the browser.
 */
using Dralenix.App.Resources;
using Dralenix.App.Services.Helpers;
using Dralenix.App.Services.Models.ApiV2.Request;
using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.Views.Account;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPageUserPass : ContentPage
    {
        RegisterUserPassViewModel ViewModel => (RegisterUserPassViewModel)this.BindingContext;

        public RegisterPageUserPass()
        {
            this.BindingContext = new RegisterUserPassViewModel();

            InitializeComponent();
        }

        async void Back_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }

        void Terms_Clicked(object sender, EventArgs e)
        {
            // The app's package name is appended to the company's terms URL as the packageName
            // query parameter.
            Browser.OpenAsync(App.Current.CompanyConfiguration.Urls.Terms + "?packageName=" + AppInfo.PackageName);
        }

        /// <summary>
        /// Creates the account and signs in. Registration is then marked as running, so the home
        /// page asks for the extra details the company's registration pages list; the "account
        /// created" notice comes first, then the region flow.
        /// </summary>
        async void Register_Clicked(object sender, EventArgs e)
        {
            // The checks run in order and stop at the first failure, so one message is shown:
            // missing fields, then an invalid e-mail, then mismatched passwords, then the terms
            // switch. ConfirmPassword is not in this empty check, so an empty confirmation fails
            // as a mismatch instead.
            if (string.IsNullOrEmpty(ViewModel.FirstName) || string.IsNullOrEmpty(ViewModel.LastName)
                || string.IsNullOrEmpty(ViewModel.Email) || string.IsNullOrEmpty(ViewModel.Password))
            {
                await App.Current.DisplayErrorMessage(ErrorResources.RegisterErrorTitle, ErrorResources.PleaseFillOutForm);
                return;
            }
            if (!StringHelper.IsEmailValid(ViewModel.Email))
            {
                await App.Current.DisplayErrorMessage(ErrorResources.RegisterErrorTitle, ErrorResources.InvalidEmailAddress);
                return;
            }
            if (ViewModel.Password != ViewModel.ConfirmPassword)
            {
                await App.Current.DisplayErrorMessage(ErrorResources.RegisterErrorTitle, AppResources.YourNewPasswordsNeedToMatch);
                return;
            }
            if (!ViewModel.Terms)
            {
                await App.Current.DisplayErrorMessage(AppResources.TermsAndConditions, ErrorResources.TermsMustAgreeToTheTerms);
                return;
            }

            // These come after the form checks, so bad input still gets a message while offline or
            // busy. A tap during a running request is ignored.
            if (ViewModel.IsBusy || !await App.IsOnline())
            {
                return;
            }

            ViewModel.IsBusy = true;
            try
            {
                await App.Current.AuthenticationManager.Register(new RegisterUserPassInputModel
                {
                    FirstName = ViewModel.FirstName,
                    LastName = ViewModel.LastName,
                    Email = ViewModel.Email,
                    Password = ViewModel.Password,
                    Terms = ViewModel.Terms
                });
                App.Current.SettingsService.User = await App.Current.AuthenticationManager.GetAsync();
            }
            catch (Exception ex)
            {
                await App.Current.HandleWebException(ex, ErrorResources.GenericIssueWithRequest, ErrorResources.RegisterErrorTitle);
                ViewModel.IsBusy = false;
                return;
            }

            // Set only once registration and the user fetch have both succeeded. ExtraDetails is
            // cleared so the extra-details step starts empty for the new account.
            App.Current.SettingsService.IsRegistering = true;
            App.Current.SettingsService.ExtraDetails = null;

            var registered = new RegisteredModal();
            // PushModalAsync returns once the modal is shown, not when it closes. A
            // TaskCompletionSource completed from Disappearing therefore holds the flow until the
            // user dismisses it, and TrySetResult ignores any later Disappearing.
            var closed = new TaskCompletionSource<bool>();
            registered.Disappearing += (s, a) => closed.TrySetResult(true);
            await App.Current.MainPage.Navigation.PushModalAsync(registered);
            await closed.Task;

            try
            {
                // The account exists and the user is signed in by now, so a region failure only
                // shows its message.
                await App.Current.NavigationService.RegionsOrHome();
            }
            catch (Exception ex)
            {
                await App.Current.HandleWebException(ex, ErrorResources.CannotFindRegion, ErrorResources.RegionTitle);
            }
            ViewModel.IsBusy = false;
        }
    }
}
