/*
 * A terms-acceptance page: the agree button records acceptance through TermsService and then
 * closes the modal, and the terms button opens the terms URL in a browser. A plain view model
 * holds the IsLoading flag for the XAML.
 */
using Dralenix.App.ViewModels;
using FenleNor.PassengerApp.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmTermsPage : ContentPage
    {
        private BaseViewModelExtendable ViewModel => (BaseViewModelExtendable)BindingContext;
        public ConfirmTermsPage()
        {
            // The binding context is set before InitializeComponent, so the XAML bindings find it,
            // and the ViewModel cast depends on it.
            BindingContext = new BaseViewModelExtendable
            {
                IsLoading = false
            };
            InitializeComponent();
        }

        private async void Agreed_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsLoading = true;
                await TermsService.AgreeToTermsAsync();
                // This is reached only if the agreement call succeeds, so on failure the modal
                // stays open.
                await App.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                await App.Current.HandleWebException(ex, ex.Message, Dralenix.App.Resources.ErrorResources.GenericIssueWithRequest);
            }
            finally
            {
                // This runs on both success and failure, so the loading state is always cleared.
                ViewModel.IsLoading = false;
            }
        }

        private void Terms_Clicked(object sender, EventArgs e)
        {
            // The app's package name is added to the configured terms URL as a query parameter.
            Xamarin.Essentials.Browser.OpenAsync($"{App.Current.CompanyConfiguration.Urls.Terms}?packageName={Xamarin.Essentials.AppInfo.PackageName}");
        }
    }
}
