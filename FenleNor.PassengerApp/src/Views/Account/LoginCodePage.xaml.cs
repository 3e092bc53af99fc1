/*
 * Second step of phone login: the page takes the SMS verification code for a username, exchanges
 * it for tokens, stores them and the fetched user in the settings service, then passes control to
 * region selection or home. The view model in BindingContext carries Username, Code, IsBusy and
 * HasResent, and IsBusy blocks repeat taps while requests run. The number and country code kept by
 * the three-argument constructor let the resend handler repeat the first login step. The two
 * navigation helpers work on the application's MainPage as a NavigationPage, not on this page's
 * own Navigation.
 */
using Dralenix.App.Services.Models.ApiV2.Request;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginCodePage : ContentPage
    {
        /// <summary>
        /// Casts on every access, so replacing BindingContext with another type makes each handler
        /// throw InvalidCastException.
        /// </summary>
        private ViewModels.LoginCodeViewModel ViewModel => (ViewModels.LoginCodeViewModel)BindingContext;

        /// <summary>
        /// These three stay empty when the parameterless constructor is used; only
        /// LoginRetry_Clicked reads number and countryCode.
        /// </summary>
        private string username = "";
        private string number = "";
        private string countryCode = "";

        public LoginCodePage()
        {
            // BindingContext is assigned before InitializeComponent so the XAML bindings resolve
            // against this view model when the page loads.
            BindingContext = new ViewModels.LoginCodeViewModel();
            InitializeComponent();
        }

        public LoginCodePage(string username, string number, string countryCode)
        {
            this.username = username;
            this.number = number;
            this.countryCode = countryCode;

            // If the build is for simulator, prepopulate the code. Entering sms code on a simulator is painful!
            if (App.PlatformSpecific.IsSimulator && !FenleNor.PassengerApp.Constants.AppSettings.IsProduction)
            {
                // Only on a simulator outside production is the code field filled in; every other
                // build leaves Code unset for the user to type.
                BindingContext = new ViewModels.LoginCodeViewModel()
                {
                    Code = FenleNor.PassengerApp.Constants.AppSettings.IsProduction ? "" : "12345",
                    Username = username,
                };
            }
            else
            {
                BindingContext = new ViewModels.LoginCodeViewModel()
                {
                    Username = username,
                };
            }

            InitializeComponent();
        }

        private async void Back_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {
            // Ignores the tap when no code is entered or a request is already running, which
            // prevents a second concurrent login.
            if (!string.IsNullOrEmpty(ViewModel.Code) && !ViewModel.IsBusy)
            {
                // When offline nothing is sent and only the IsBusy reset after this block runs.
                if (await App.IsOnline())
                {
                    ((ViewModels.LoginCodeViewModel)BindingContext).IsBusy = true;

                    try
                    {
                        // Separates a failed code exchange from a failed region lookup, so each
                        // gets its own error message and navigation runs only after a successful
                        // login.
                        var login = false;

                        try
                        {
                            var response = await App.Current.AuthenticationManager.LoginPhoneStepTwoAsync(new Dralenix.App.Services.Models.ApiV2.Request.LoginPhoneAndCodeInputModel
                            {
                                Username = ViewModel.Username,
                                VerificationCode = ViewModel.Code
                            });

                            // Tokens are saved before the user profile is requested, and login is
                            // only marked true once both calls return.
                            App.Current.SettingsService.UpdateAuthDetails(response.access_token, response.refresh_token, response.expires);
                            App.Current.SettingsService.User =  await App.Current.AuthenticationManager.GetAsync();
                           
                            login = true;
                        }
                        catch (Exception ex)
                        {
                            // A wrong code lands here with the invalid-code message; login stays
                            // false, so no navigation follows.
                            await App.Current.HandleWebException(ex, Dralenix.App.Resources.ErrorResources.LoginCodeInvalid, Dralenix.App.Resources.ErrorResources.LoginErrorTitle);
                        }

                        try
                        {
                            if (login)
                            {
                                // We need to check what regions this user is registered for
                                // If more then 1 region, then prompt for selection. Otherwise, select region and go home
                                await App.Current.NavigationService.RegionsOrHome();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached only after a successful login, so the user is signed in but
                            // region selection failed.
                            await App.Current.HandleWebException(ex, Dralenix.App.Resources.ErrorResources.CannotFindRegion, Dralenix.App.Resources.ErrorResources.RegionTitle);
                            ((ViewModels.LoginCodeViewModel)BindingContext).IsBusy = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches anything thrown by the inner handlers themselves, such as a
                        // failure while showing an error.
                        await App.Current.HandleWebException(ex, Dralenix.App.Resources.ErrorResources.LoginGeneralMessage, Dralenix.App.Resources.ErrorResources.LoginErrorTitle);
                        ((ViewModels.LoginCodeViewModel)BindingContext).IsBusy = false;
                    }
                }

                ((ViewModels.LoginCodeViewModel)BindingContext).IsBusy = false;
            }
        }

        private async void LoginRetry_Clicked(object sender, EventArgs e)
        {
            if (await App.IsOnline())
            {
                ((ViewModels.LoginCodeViewModel)BindingContext).IsBusy = true;

                try
                {
                    // Repeats step one with the stored number and country code; the response is
                    // not read, and HasResent is set only when the call succeeds.
                    var response = await App.Current.AuthenticationManager.LoginPhoneStepOneAsync(new LoginPhoneInputModel()
                    { 
                        Number = number, 
                        ISOAlpha2 = countryCode
                    });

                    ((ViewModels.LoginCodeViewModel)BindingContext).HasResent = true;
                    ((ViewModels.LoginCodeViewModel)BindingContext).IsBusy = false;
                }
                catch (Exception ex)
                {
                    await App.Current.HandleWebException(ex, "Cannot retry to log in. Please try again", "Not logged in");
                    ((ViewModels.LoginCodeViewModel)BindingContext).IsBusy = false;
                }
            }
        }

        public async Task NavigateToRoot(Page page)
        {
            // Inserts the page beneath the current root and then pops everything above it, so the
            // old root goes too: a stack of R, A, B becomes P, R, A, B and ends as just P.
            var rootPage = _currentNavigationPage.Navigation.NavigationStack[0];
            _currentNavigationPage.Navigation.InsertPageBefore(page, rootPage);
            await PopToRootAsync();
        }

        public async Task PopToRootAsync()
        {
            // Modal pages are closed first, without animation, so the later loop pops the
            // underlying navigation stack.
            while (_currentNavigationPage.Navigation.ModalStack.Count > 0)
            {
                await _currentNavigationPage.Navigation.PopModalAsync(false);
            }
            // Pops until the visible page is the bottom of the stack; each pop skips animation.
            while (_currentNavigationPage.CurrentPage != _currentNavigationPage.Navigation.NavigationStack[0])
            {
                await _currentNavigationPage.PopAsync(false);
            }
        }

        /// <summary>
        /// Yields null when MainPage is not a NavigationPage, and the helpers above then throw; the
        /// setter replaces the application's whole main page.
        /// </summary>
        NavigationPage _currentNavigationPage
        {
            get { return (Xamarin.Forms.Application.Current as App).MainPage as NavigationPage; }
            set { (Xamarin.Forms.Application.Current as App).MainPage = value; }
        }

        private async void ForgotPassword_Clicked(object sender, EventArgs e)
        {
            // Pushes onto this page's own navigation stack, leaving the login code page underneath
            // for Back.
            await this.Navigation.PushAsync(new ForgotPasswordPage());
        }
    }
}
