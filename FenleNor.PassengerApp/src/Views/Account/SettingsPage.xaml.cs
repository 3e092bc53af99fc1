/*
 * Builds the account settings screen and routes taps on its menu. The constructor builds a list of
 * menu items from the region, the company login type, feature flags and whether a user is signed
 * in, drops login-only items for guests, and binds the result to a SettingsViewModel. OnAppearing
 * reloads the signed-in user's profile image when needed, using the view model's IsBusy and
 * IsLoading flags as guards. Item_Selected signs out, shows the contact tracing question in place,
 * or creates and pushes the target page.
 */
using Dralenix.App.Models;
using Dralenix.App.Resources;
using Dralenix.App.Services.Helpers;
using Dralenix.App.ViewModels.Account;
using Dralenix.Companies;
using FenleNor.PassengerApp.Views.Components;
using System;
using System.Linq;
using Xamarin;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// The cast returns null until the constructor assigns BindingContext, so members must not
        /// be read before that.
        /// </summary>
        private SettingsViewModel ViewModel => (SettingsViewModel)BindingContext;
        /// <summary>
        /// Starts true so the first appearance loads the user. OnAppearing sets it back to true
        /// whenever the shown image no longer matches the stored user's image.
        /// </summary>
        private bool firstLoad = true;
        /// <summary>
        /// Starts as the stored settings user and is replaced by the freshly fetched user in
        /// OnAppearing.
        /// </summary>
        private Dralenix.App.Services.Models.ApiV2.UserModel user;

        public SettingsPage()
        {
            // Determine if we're a BP (Fenrotor) customer because we have a slightly different design/layout
            bool isFenrotor = App.Current.SettingsService.Region?.Name == "BP";

            user = App.Current.SettingsService.User;
            // Guests get an empty string here, which the view model setup below turns into the
            // "avatar" fallback.
            var image = App.Current.AuthenticationManager.HasUser ? ImagePathHelper.WebImage(user.Image) : string.Empty;

            var menu = new System.Collections.Generic.List<MasterDetailPageMenuItem>();
            // Account items are added only when the region is not BP and the login type is not
            // None.
            if (!isFenrotor &&
                App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Login.Type != LoginType.None) // If we don't have a slim install then we have accounts and they may have different features
            {
                var readOnlyAccount = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.ReadonlyAccount;
                if (readOnlyAccount)
                {
                    // Inserting at index 0 keeps the details entry first. The read-only flag picks
                    // which details page opens.
                    menu.Insert(0, new MasterDetailPageMenuItem { Id = 0, Title = AppResources.MenuYourDetails, Icon = "fa user-circle", TargetType = typeof(YourDetailsPageReadonly), MenuScreen = false, RequiresLogin = true });
                }
                else
                {
                    menu.Insert(0, new MasterDetailPageMenuItem { Id = 0, Title = AppResources.MenuYourDetails, Icon = "fas user-circle", TargetType = typeof(YourDetailsPage), MenuScreen = false, RequiresLogin = true });
                }

                if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Contains(AppPage.IManageFavouriteFriends))
                {
                    menu.Add(new MasterDetailPageMenuItem { Id = 0, Title = "Friends and family", Icon = "fas user-friends", TargetType = typeof(FriendsPage), MenuScreen = false, RequiresLogin = true });
                }

                // Payments and orders go in at indexes 1 and 2, right after details. Friends was
                // appended earlier, so it moves back: with both features on, the order is Details,
                // Payments, Orders, Friends.
                if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Pages.Contains(AppPage.ManagePaymentMethods) && !App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.HasOnlyFrequameNoDefault)
                {
                    menu.Insert(1, new MasterDetailPageMenuItem { Id = 0, Title = AppResources.MenuManagePaymentCards, Icon = "fa credit-card", TargetType = typeof(Payments.ManagePaymentMethodsPage), MenuScreen = false, RequiresLogin = true });
                    menu.Insert(2, new MasterDetailPageMenuItem { Id = 0, Title = AppResources.MenuOrders, Icon = "fas receipt", TargetType = typeof(Orders.OrdersPage), MenuScreen = false, RequiresLogin = true });
                }

                if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Contains(AppPage.ContactTracing))
                {
                    menu.Add(new MasterDetailPageMenuItem { Id = 3, Title = AppResources.MenuFeelingUnwell, Icon = "fas heart", TargetType = typeof(ContactTracingComponent), MenuScreen = false, RequiresLogin = true });
                }
            }

            // Always add the select your region option
            menu.Add(new MasterDetailPageMenuItem { Id = 4, Title = AppResources.MenuRegion, Icon = "fas map-marked", TargetType = typeof(FenleNor.PassengerApp.Views.Company.YourRegionPage), MenuScreen = false, RequiresLogin = false });

            // Always add the settings & info menu option
            menu.Add(new MasterDetailPageMenuItem { Id = 1, Title = AppResources.SettingsAndInfo, Icon = "fas cogs", TargetType = typeof(SettingsAndInfoPage), MenuScreen = false, RequiresLogin = false });

            // Add the select your destination option where needed (depends on settings)
            if (App.Current.SettingsService.Destination != null)
            {
                menu.Add(new MasterDetailPageMenuItem { Id = 4, Title = AppResources.MenuEmployee, Icon = "fas suitcase", TargetType = typeof(FenleNor.PassengerApp.Views.Company.YourDestinationPage), MenuScreen = false, RequiresLogin = false });
            }

            // And finally if we're not a slim/guest install then add sign in/out options to the account or allow them to delete their data
            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Login.Type != LoginType.None)
            {
                // These items depend on the sign-in state when the page is built. A later sign-in
                // or sign-out does not rebuild this list.
                if (App.Current.AuthenticationManager.HasUser)
                {
                    menu.Add(new MasterDetailPageMenuItem { Id = 3, Title = AppResources.MenuRequestAccountDeletion, Icon = "fas user-slash", TargetType = typeof(DeleteAccount), Logout = false, MenuScreen = false, RequiresLogin = true });
                    // Sign-out is handled through the Logout flag in Item_Selected, not through
                    // TargetType.
                    menu.Add(new MasterDetailPageMenuItem { Id = 3, Title = AppResources.MenuSignout, Icon = "fas sign-out-alt", TargetType = typeof(MainPage), Logout = true, MenuScreen = false });
                }
                else
                {
                    // Sign-in also sets Logout to true, so tapping it runs the same sign-out and
                    // Authorize path as sign-out.
                    menu.Add(new MasterDetailPageMenuItem { Id = 3, Title = AppResources.MenuSignin, Icon = "fas sign-in-alt", TargetType = typeof(MainPage), Logout = true, MenuScreen = false });
                }
            }

            // An item is kept if it does not require login, or if a user is signed in. For
            // example, a guest with login enabled and a destination set sees Region, Settings &
            // info, Employee and Sign in.
            BindingContext = new SettingsViewModel(menu.Where(x => (App.Current.AuthenticationManager.HasUser && x.RequiresLogin) || !x.RequiresLogin).ToList())
            {
                // Fenrotor don't show their customers an image even if they are logged in, so here we hide it for them even if an image exists for that user (this hides the icon in the designs)
                Image = !string.IsNullOrEmpty(image) ? image : "avatar",
                ShowProfileImage = !isFenrotor && App.Current.NexStopAppSettings.AppHasProfileImage
            };

            // Guests never see a profile image, whatever the initializer above computed.
            if (App.Current.AuthenticationManager.HasUser == false)
            {
                ViewModel.ShowProfileImage = false;
            }

            // Runs after BindingContext is set, so the XAML elements are created against the
            // populated view model.
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Marks the "account" entry in the shared menu component.
            Menu.HighlightMenu("account");

            try
            {
                ViewModel.IsLoading = true;
                // If the stored user's image differs from the one shown, the page reloads, even
                // after the first appearance.
                if (this.ViewModel.Image != ImagePathHelper.WebImage(App.Current.SettingsService.User?.Image))
                {
                    this.firstLoad = true;
                }

                if (this.firstLoad)
                {
                    // OnAppearing is async void and can run again before an earlier call finishes.
                    // The IsBusy check stops two loads from overlapping.
                    if (!this.ViewModel.IsBusy)
                    {
                        this.firstLoad = false;
                        ViewModel.IsBusy = true;
                        if (App.Current.AuthenticationManager.HasUser && App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Login.Type != LoginType.None)
                        {
                            // The profile is fetched only if this call reports the user is
                            // authenticated.
                            var userLoggedIn = await App.Current.AuthenticationManager.EnsureAuthenticated(required: true);

                            if (userLoggedIn)
                            {
                                // Quick load of user information
                                this.user = await App.Current.AuthenticationManager.GetAsync();
                                // Writes the fresh user back to the settings service, so the image
                                // check at the top of the next appearance compares against current
                                // data.
                                App.Current.SettingsService.User = this.user;

                                if (this.ViewModel.Image != ImagePathHelper.WebImage(this.user.Image))
                                {
                                    // An empty web image path falls back to "avatar", the same as
                                    // in the constructor.
                                    var image = ImagePathHelper.WebImage(this.user.Image);
                                    ViewModel.Image = !string.IsNullOrEmpty(image) ? image : "avatar";
                                }

                                if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Pages.Contains(AppPage.ContactTracing))
                                {
                                    this.ContactTracingComponent.ShowQuestion();
                                }
                            }
                        }
                        // Runs whether or not the user was loaded. If an exception is thrown
                        // first, the catch block clears the flag instead.
                        ViewModel.IsBusy = false;
                    }
                }
                else
                {
                    ViewModel.IsBusy = false;
                }

            }
            catch (Exception)
            {
                // Exceptions are swallowed. firstLoad is already false by now, so a retry happens
                // only if the image check at the top finds a mismatch.
                ViewModel.IsBusy = false;
            }
            finally
            {
                // Always clears the loading state, whether the load succeeded or failed.
                ViewModel.IsLoading = false;
            }
        }

        private async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            // The cast gives null for anything that is not a menu item. This includes the event
            // raised when the selection is cleared at the end of this handler, so that second call
            // stops here.
            var _selectedItem = e.SelectedItem as MasterDetailPageMenuItem;

            if (_selectedItem == null)
            {
                return;
            }

            // Sign-in and sign-out skip the busy and loading guard. Authorize runs after the
            // sign-out completes.
            if (_selectedItem.Logout)
            {
                await App.Current.AuthenticationManager.SignoutAsync();
                App.Current.Authorize();
            }
            else if (!ViewModel.IsBusy && !ViewModel.IsLoading)
            {
                // Blocks further taps while navigation is in progress.
                ViewModel.IsLoading = true;

                if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Login.Type != LoginType.None)
                {
                    // The contact tracing entry shows its question on this page instead of
                    // navigating. That entry is only ever added when login is enabled.
                    if (_selectedItem.TargetType == typeof(ContactTracingComponent))
                    {
                        this.ContactTracingComponent.ShowQuestion();
                    }
                    else
                    {
                        // The target type needs a public parameterless constructor and must be a
                        // Page.
                        Page _page = (Page)Activator.CreateInstance(_selectedItem.TargetType);
                        await Navigation.PushAsync(_page);
                    }
                }
                else
                {
                    // Slim installs never add the contact tracing entry, so every target here is a
                    // page.
                    Page _page = (Page)Activator.CreateInstance(_selectedItem.TargetType);
                    await Navigation.PushAsync(_page);
                }
                ViewModel.IsLoading = false;
            }

            ((ListView)sender).SelectedItem = null;
        }

        private void PrivacyPolicy_Clicked(object sender, System.EventArgs e)
        {
            // Adds the app's package name as a query parameter to the company privacy policy URL.
            // The browser call is not awaited.
            Browser.OpenAsync(App.Current.CompanyConfiguration.Urls.PrivacyPolicy + "?packageName=" + AppInfo.PackageName);
        }
    }

}
