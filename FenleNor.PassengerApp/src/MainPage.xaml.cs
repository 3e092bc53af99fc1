/*
 * Start screen that builds its own view model from the app's current configuration, then wires its
 * buttons to login, registration, company change and skip. Login and skip set IsLoading to true
 * before the awaited navigation call and back to false after it. Company change clears the stored
 * company before calling Authorize again.
 */
using Dralenix.App.ViewModels;
using FenleNor.PassengerApp.Views.Registration;
using System;
using Xamarin.Forms;

namespace FenleNor.PassengerApp
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// This cast only works once the constructor has set BindingContext to a MainPageViewModel.
        /// </summary>
        MainPageViewModel ViewModel => (MainPageViewModel)BindingContext;

        public MainPage()
        {
            // The view model is assigned before InitializeComponent, so the XAML's bindings
            // already have a source when they are created.
            BindingContext = new MainPageViewModel()
            {
                HasMultipleCompanies = App.Current.AppConfiguration.Companys.Count > 1,
                Company = new CompanyViewModel(App.Current.CompanyConfiguration?.Company),
                HasRegister = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Registration != null,
            };

            InitializeComponent();
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {
            ViewModel.IsLoading = true;

            await App.Current.NavigationService.GoToLoginPage();

            ViewModel.IsLoading = false;
        }

        private async void Register_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RegisterPageUserPass());
        }

        private void ChangeCompany_Clicked(object sender, EventArgs e)
        {
            // The stored company is cleared before Authorize runs, so Authorize sees no company
            // set.
            App.Current.SettingsService.Company = null;
            App.Current.Authorize();
        }

        private async void Skip_Clicked(object sender, EventArgs e)
        {
            ViewModel.IsLoading = true;

            await App.Current.NavigationService.RegionsOrHome();

            ViewModel.IsLoading = false;
        }
    }
}
