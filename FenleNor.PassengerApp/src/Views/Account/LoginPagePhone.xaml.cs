/*
 * Runs the phone-number login screen. The constructor sets up a LoginMobileViewModel as the
 * binding context. Login_Clicked checks the terms flag and the number, then calls
 * AuthenticationManager for step one of phone login. On success it pushes LoginCodePage; on
 * failure it passes the exception to HandleWebException. IsBusy is set during the request and
 * cleared on both paths, and the other handlers go back, open the terms URL, or push the
 * username/password page.
 */
using Dralenix.App;
using Dralenix.App.Extensions;
using Dralenix.App.ViewModels;
using FenleNor.PassengerApp.Services;
using FenleNor.PassengerApp.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPagePhone : ContentPage
    {
        /// <summary>
        /// Casts BindingContext on every access, so it only works while the context is still the
        /// LoginMobileViewModel set in the constructor.
        /// </summary>
        LoginMobileViewModel ViewModel => (LoginMobileViewModel)this.BindingContext;

        public LoginPagePhone()
        {
            // The view model is assigned before InitializeComponent so XAML bindings resolve
            // against it; HasOtherlLogin is true only when the company login type is UserPassword
            // or PhoneUserPassword.
            this.BindingContext = new LoginMobileViewModel()
            {
                HasOtherlLogin = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Login.Type == Dralenix.Companies.LoginType.UserPassword || App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Login.Type == Dralenix.Companies.LoginType.PhoneUserPassword
            };

            InitializeComponent();

            // Prefills a fixed number only when running on a simulator in a non-production build.
            if (App.PlatformSpecific.IsSimulator && Constants.AppSettings.IsProduction == false)
            {
                ViewModel.Number = "07700900123";
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        async void Back_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }

        async void Login_Clicked(object sender, EventArgs e)
        {
            // Checks run in order: terms, empty, length, then format. Each stops at the first
            // failing rule after showing its message.
            if (!ViewModel.Terms)
            {
                await App.Current.DisplayErrorMessage(Dralenix.App.Resources.AppResources.TermsAndConditions, Dralenix.App.Resources.ErrorResources.TermsMustAgreeToTheTerms, "");
                return;
            }

            // A value like 1234 (four characters) passes the empty check but fails the under-five
            // length check; length counts raw characters, before ToNumbers.
            if (string.IsNullOrEmpty(ViewModel.Number))
            {
                await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.PhoneNumberTitle, Dralenix.App.Resources.ErrorResources.PhoneNumberEmpty, "");
                return;
            }
            else if (ViewModel.Number.Length < 5)
            {
                await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.PhoneNumberTitle, Dralenix.App.Resources.ErrorResources.PhoneNumberNotComplete, "");
                return;
            }
            else if (ulong.TryParse(ViewModel.Number.ToNumbers(), out ulong result) == false)
            {
                // Reached when the ToNumbers form of the number does not parse as a ulong, for
                // example when it is empty or too large.
                await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.PhoneNumberTitle, Dralenix.App.Resources.ErrorResources.PhoneNumberInvalidFormat, "");
                return;
            }

            // When App.IsOnline returns false, the tap ends here without any message.
            if (string.IsNullOrEmpty(ViewModel.Number) == false && await App.IsOnline())
            {
                this.BindingContext.Cast<BaseViewModelExtendable>().IsBusy = true;

                try
                {
                    // A null SelectedCountry throws inside the try and is reported through
                    // HandleWebException.
                    var username_input = new Dralenix.App.Services.Models.ApiV2.Request.LoginPhoneInputModel
                    {
                        Number = ViewModel.Number,
                        ISOAlpha2 = ViewModel.SelectedCountry.Code,
                        Terms = ViewModel.Terms
                    };
                    var username = await App.Current.AuthenticationManager.LoginPhoneStepOneAsync(username_input);

                    // LoginCodePage receives the username returned by step one along with the
                    // typed number and country code; IsBusy clears only after the push completes.
                    await this.Navigation.PushAsync(new LoginCodePage(username.Username, ViewModel.Number, ViewModel.SelectedCountry.Code));
                    this.BindingContext.Cast<BaseViewModelExtendable>().IsBusy = false;
                }
                catch (Exception ex)
                {
                    // Any exception from the request or the navigation lands here, and IsBusy is
                    // reset so the button responds again.
                    await App.Current.HandleWebException(ex, Dralenix.App.Resources.ErrorResources.LoginPhoneNumberInvalid, Dralenix.App.Resources.ErrorResources.LoginErrorTitle);

                    this.BindingContext.Cast<BaseViewModelExtendable>().IsBusy = false;
                }
            }
        }

        void Terms_Clicked(object sender, EventArgs e)
        {
            // Appends the app's package name to the company terms URL as a query parameter.
            Browser.OpenAsync(App.Current.CompanyConfiguration.Urls.Terms + "?packageName=" + AppInfo.PackageName);
        }

        async void OtherLogin_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new LoginPageUserPass());
        }
    }
}
