/*
 * Shows the payment page for a given payment option in a web view, with success and cancel return
 * addresses added to its URL. When the web view reaches the success address, the page clears the
 * cached tickets, goes from the root to the tickets tab, and closes the open modal. The cancel
 * address only closes the modal. Each time the page appears, it first asks the navigation service
 * to go from the root to the cart page.
 */
using System;
using Dralenix.App;
using Dralenix.App.CustomControls;
using Dralenix.App.Events;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.ViewModels.Payment;
using FenleNor.PassengerApp.Views.Tickets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayPage : ContentPage
    {
        private PaymentsViewModel ViewModel => (PaymentsViewModel)BindingContext;
        public PaymentOptionModel PaymentOptions { get; private set; }
        /// <summary>
        /// This constructor sets no binding context of its own, so ViewModel and the URL come only
        /// from whatever context the page gets elsewhere.
        /// </summary>
        public PayPage()
        {
            InitializeComponent();
        }

        public PayPage(PaymentOptionModel paymentOptions)
        {
            PaymentOptions = paymentOptions;

            PaymentOptions.PaymentUrl = $"{PaymentOptions.PaymentUrl}?success_url=https://success.payments.example&cancel_url=https://cancel.payments.example";
            // IsLoading starts true and is cleared by WebView_Navigated after the first page load.
            BindingContext = new PaymentsViewModel { IsLoading = true, URL = PaymentOptions.PaymentUrl };
            InitializeComponent();
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("https://success.payments.example"))
            {
                // The ticket cache is cleared before the tickets tab is shown.
                App.Current.DataManagementService.ClearMyTicketsCache();
                await App.Current.NavigationService.ChangePage(new PageChangeEvent()
                {
                    NavigateAfterGoingToRoot = true,
                    TabbedPage = new MyTicketsTabbedPage()
                });
                // The modal is popped only when the modal stack is not empty.
                if (Navigation.ModalStack.Count > 0)
                {
                    await Navigation.PopModalAsync();
                }
            }
            if (e.Url.StartsWith("https://cancel.payments.example"))
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    await Navigation.PopModalAsync();
                }
            }
        }

        protected override async void OnAppearing()
        {
            // This is awaited before base.OnAppearing, on every appearance of the page.
            await App.Current.NavigationService.ChangePage(new PageChangeEvent()
            {
               NavigateAfterGoingToRoot = true,
               Page = new CartPage()
            });

            base.OnAppearing();
        }

        private async void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            ViewModel.IsLoading = false;
        }
    }
}
