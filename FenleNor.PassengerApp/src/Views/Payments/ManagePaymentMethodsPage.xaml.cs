/*
 * Shows a web page for managing the user's saved payment methods. Each time the page appears, it
 * asks the API for a management URL using the stored access token, adds success and cancel return
 * addresses to it, and binds it through the view model. When the web view heads to either return
 * address, the page pops itself. The loading flag starts true and is cleared when the request ends
 * or a web page finishes loading.
 */
using System;
using System.Threading.Tasks;
using Dralenix.App;
using Dralenix.App.CustomControls;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.ViewModels.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagePaymentMethodsPage : ContentPage
    {
        private UserModel user;

        PaymentsViewModel ViewModel => (PaymentsViewModel)BindingContext;
        public PaymentOptionModel PaymentOptions { get; private set; }

        public ManagePaymentMethodsPage()
        {
            // The view model is set before InitializeComponent, so the XAML bindings see IsLoading
            // as true from the first layout.
            BindingContext = new PaymentsViewModel { IsLoading = true };
            InitializeComponent();
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Prefix matching means any query or path after the return address still matches.
            if (e.Url.StartsWith("https://success.payments.example"))
            {
                await Navigation.PopAsync();
            }
            if (e.Url.StartsWith("https://cancel.payments.example"))
            {
                await Navigation.PopAsync();
            }
        }

        protected override void OnAppearing()
        {
            // The request is not awaited, so base.OnAppearing runs before the URL arrives.
            GetManageToken();
            base.OnAppearing();
        }

        private async Task GetManageToken()
        {
            user = App.Current.SettingsService.User;
            try
            {
                var result = await App.Current.TelraVoApiService.ManagePaymentMethods(App.Current.SettingsService.AuthAccessToken);
                // For PaymentUrl "P" this gives "P?success_url=…&cancel_url=…", which the
                // navigation handler watches for.
                ViewModel.URL = $"{result.PaymentOptions.PaymentUrl}?success_url=https://success.payments.example&cancel_url=https://cancel.payments.example";
            }
            catch (Exception e)
            {
                // The error handler is queued on the main thread because it shows UI.
                Device.BeginInvokeOnMainThread(async () => { await App.Current.HandleWebException(e, ErrorResources.CannotManagePaymentMethods, ErrorResources.CannotManagePaymentMethodsTitle); });
            }
            finally
            {
                // Runs on success and on failure, so the spinner is never left on.
                ViewModel.IsLoading = false;
            }
        }

        private async void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            ViewModel.IsLoading = false;
        }
    }
}
